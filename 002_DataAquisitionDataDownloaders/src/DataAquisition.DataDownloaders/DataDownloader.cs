/*
 * Defines an abstract market-data source whose subclasses supply every lookup: sectors,
 * industries, stock and index symbols, end-of-day bars, dividends, fundamentals, ratings and
 * symbol changes. The base class adds only non-abstract helpers on top of those calls. They chain
 * short overloads down to the full date-range abstract methods, build a sector's symbol list from
 * the industry calls, and cache the index symbol-to-name map after its first fetch.
 */
using DataAquisition.Common.Utilities;
using QuantFramework.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAquisition.DataDownloaders
{
    public abstract class DataDownloader
    {
        #region abstract methods
        public abstract string[] GetAllSectorNames();
        public abstract string[] GetAllIndustryNamesBySector(string sectorName);
        public abstract string[] GetAllStockSymbolsByIndustry(string industryName);
        public abstract string[] GetAllStockSymbolsByIndex(string indexSymbol);
        public abstract Bar[] GetStockHistoricalEndOfDayQuotes(string symbol, DateTime startDate, DateTime endDate);
        public abstract StockDividendData[] GetStockDividendData(string symbol);
        public abstract StockFundamentalData GetStockFundamentalData(string symbol);
        public abstract StockRealTimeData GetStockRealTimeData(string symbol);
        public abstract string GetCompanyNameByStockSymbol(string symbol);
        public abstract string[] GetStockSymbolsByCompanyName(string companyName);
        public abstract Dictionary<string, string> GetAllIndexSymbolsAndNames();
        public abstract string[] GetAllIndexSymbols();
        public abstract string GetIndexNameBySymbol(string symbol);
        public abstract string GetIndexSymbolByName(string indexName);
        public abstract Bar[] GetIndexHistoricalEndOfDayQuotes(string symbol, DateTime startDate, DateTime endDate);
        public abstract StockRatingData GetStockRatingData(string symbol);
        public abstract SymbolChangeHistory[] GetAllSymbolChangeHistory(DateTime startDate);
        public abstract SectorOrIndustryValue GetSectorValue(string sectorName);
        public abstract SectorOrIndustryValue GetIndustryValue(string industryName);
        public abstract IndexValue GetIndexValue(string indexSymbol);
        public abstract IList<string[]> GetSectorMetadata();
        public abstract IList<string[]> GetIndexMetadata();
        #endregion

        #region potentially virtual method
        /// <summary>
        /// Gets the sector's industries, then appends each industry's symbols in the order
        /// returned; a symbol listed under two industries appears twice, and a sector with no
        /// industries yields an empty array.
        /// </summary>
        public string[] GetAllStockSymbolsBySector(string sectorName)
        {
            List<string> stockList = new List<string>();
            string[] indsutryList = GetAllIndustryNamesBySector(sectorName);
            foreach (string indsury in indsutryList)
                stockList.AddRange(GetAllStockSymbolsByIndustry(indsury));

            return stockList.ToArray();
        }
        /// <summary>
        /// Starts the history at 1 January 1900 and passes through the two-argument overload, which
        /// supplies DateTime.Now as the end date.
        /// </summary>
        public Bar[] GetStockHistoricalEndOfDayQuotes(string symbol)
        {
            return GetStockHistoricalEndOfDayQuotes(symbol, new DateTime(1900, 1, 1));
        }
        public Bar[] GetStockHistoricalEndOfDayQuotes(string symbol, DateTime startDate)
        {
            return GetStockHistoricalEndOfDayQuotes(symbol, startDate, DateTime.Now);
        }
        #endregion

        #region extension methods
        // we only need to get the index mapping once and then it can be reused, that's why we add this function
        private Dictionary<string, string> keyMapForIndex = null;
        /// <summary>
        /// The first get calls the abstract GetAllIndexSymbolsAndNames and stores the result; later
        /// gets return that same dictionary. If the call returns null, the next get tries again.
        /// </summary>
        public Dictionary<string, string> KeyMapForIndex
        {
            get
            {
                if (keyMapForIndex == null)
                {
                    keyMapForIndex = GetAllIndexSymbolsAndNames();
                }
                return keyMapForIndex;
            }
        }

        /// <summary>
        /// Uses the same defaults as the stock overloads: start 1 January 1900, end DateTime.Now at
        /// the moment of the call.
        /// </summary>
        public Bar[] GetIndexHistoricalEndOfDayQuotes(string symbol)
        {
            return GetIndexHistoricalEndOfDayQuotes(symbol, new DateTime(1900, 1, 1));
        }
        public Bar[] GetIndexHistoricalEndOfDayQuotes(string symbol, DateTime startDate)
        {
            return GetIndexHistoricalEndOfDayQuotes(symbol, startDate, DateTime.Now);
        }

        /// <summary>
        /// Passes DateTime.MinValue so the base sets no lower bound on the change history.
        /// </summary>
        public SymbolChangeHistory[] GetAllSymbolChangeHistory()
        {
            return GetAllSymbolChangeHistory(DateTime.MinValue);
        }
        #endregion
    }
}
