using QuantFramework.Common;
using System;
using System.Collections.Generic;

namespace DataAquisition.DataDownloaders
{
    public abstract class DataPersistenceLayer
    {
        /// <summary>
        /// Initialize the file structure for persistence backend.
        /// </summary>
        public virtual void Initialize()
        {

        }

        #region Meta data Persistence
        /// <summary>
        /// Persist data for an array of sector symbols.
        /// </summary>
        /// <param name="sectorNames">Array type of sector symbols.</param>
        public abstract void PersistSectors(string[] sectorNames);
        /// <summary>
        /// Persist data for the specified sector symbol.
        /// </summary>
        /// <param name="sectorName">Name of the sector.</param>
        public abstract void PersistSectors(string sectorName);
        /// <summary>
        /// Persist data for an array of industry symbols and the sector s specified.
        /// </summary>
        /// <param name="sectorName">Belonging sector.</param>
        /// <param name="industryNames">Array of Industry symbols.</param>
        public abstract void PersistSectorIndustries(string sectorName, string[] industryNames);
        /// <summary>
        /// Persist data for the specified industry symbol and the sector specified.
        /// </summary>
        /// <param name="sectorName">Belonging sector.</param>
        /// <param name="industryName">Industry symbol.</param>
        public abstract void PersistSectorIndustries(string sectorName, string industryName);
        /// <summary>
        /// Persist a collection of company list.
        /// </summary>
        /// <param name="companySymbols">Company symbol list.</param>
        public virtual void PersistCompanies(String[] companySymbols)
        {
            for (int i = 0; i < companySymbols.GetLength(0); i++)
            {
                PersistCompanies(companySymbols[i], null);
            }
        }
        /// <summary>
        /// Persist data for the specified company.
        /// </summary>
        /// <param name="companySymbol">Symbol for the company.</param>
        /// <param name="companyName">Name of the company.</param>
        public abstract void PersistCompanies(string companySymbol, string companyName);
        /// <summary>
        /// Persist stock history data.
        /// </summary>
        /// <param name="stockChangeHistories">stock change history</param>
        public abstract void PersistStockChangeHistories(SymbolChangeHistory[] stockChangeHistories);
        /// <summary>
        /// Persist data for the specified stock symbol, the industry symbol and sector provided.
        /// </summary>
        /// <param name="sectorName">Belonging sector.</param>
        /// <param name="industryName">Belonging Industry.</param>
        /// <param name="stockSymbols">Array type of the stock symbols.</param>
        public abstract void PersistIndustryStocks(string sectorName, string industryName, string[] stockSymbols);
        /// <summary>
        /// Persist index membership data.
        /// </summary>
        /// <param name="indexSymbol">Index symbol.</param>
        /// <param name="stockSymbol">Stock symbol constituting the index.</param>
        public abstract void PersistIndexStocks(string indexSymbol, string[] stockSymbol);
        /// <summary>
        /// Persist a collection of index list.
        /// </summary>
        /// <param name="indexSymbols">Index symbol list.</param>
        public virtual void PersistIndices(string[] indexSymbols)
        {
            for (int i = 0; i < indexSymbols.GetLength(0); i++)
            {
                PersistIndices(indexSymbols[i], null);
            }
        }
        /// <summary>
        /// Persist data for the specified index.
        /// </summary>
        /// <param name="indexSymbol">Symbol for the index.</param>
        /// <param name="indexName">Name of the index.</param>
        public abstract void PersistIndices(string indexSymbol, string indexName);
        #endregion
        #region Timeseries object persistence


        #region Equity related persistence methods
        /// <summary>
        /// Persist stock daily price and volumn quote / history data.
        /// </summary>
        /// <param name="symbol">Symbol for the stock.</param>
        /// <param name="data">Time series for the stock.</param>
        public abstract void PersistStockHistoricalEndOfDayQuotes(string symbol, Bar[] data);
        /// <summary>
        /// Persist stock daily dividend data.
        /// </summary>
        /// <param name="symbol">Symbol for the stock.</param>
        /// <param name="dividend">Time series for the stock.</param>
        public abstract void PersistStockDividendData(string symbol, StockDividendData[] dividend);
        /// <summary>
        /// Persist stock real time price and volume data.
        /// </summary>
        /// <param name="symbol">Symbol for the stock.</param>
        /// <param name="data">Time series for the stock.</param>
        public abstract void PersistStockRealTimeData(string symbol, StockRealTimeData data);
        /// <summary>
        /// Persist stock fundamental data.
        /// </summary>
        /// <param name="symbol">Symbol for the stock.</param>
        /// <param name="data">Static data for the stock, including fundamental values.</param>
        public abstract void PersistStockFundamentalData(string symbol, StockFundamentalData data);
        /// <summary>
        /// Persist stock rating
        /// </summary>
        /// <param name="symbol">Symbol for the stock.</param>
        /// <param name="data">Rating value.</param>
        public abstract void PersistStockRatingData(string symbol, StockRatingData data);
        #endregion


        #region sector or industry related persistence methods
        /// <summary>
        /// Persist sector quote data.
        /// </summary>
        /// <param name="sectorName">Name of the sector.</param>
        /// <param name="data">Time series of the sector.</param>
        public abstract void PersistSectorValueData(string sectorName, SectorOrIndustryValue data);
        /// <summary>
        /// Persist industry quote data.
        /// </summary>
        /// <param name="industryName">Name of the industry.</param>
        /// <param name="data">Time series of the industry.</param>
        public abstract void PersistIndustryValueData(string industryName, SectorOrIndustryValue data);
        #endregion


        #region index related persistence methods
        /// <summary>
        /// Persist index quote data.
        /// </summary>
        /// <param name="indexSymbol">Symbol for the index.</param>
        /// <param name="data">Time series of the index.</param>
        public abstract void PersistIndexValueData(string indexSymbol, IndexValue data);
        /// <summary>
        /// Persist index historical data.
        /// </summary>
        /// <param name="symbol">Symbol for the index.</param>
        /// <param name="data">Time series of the index.</param>
        public abstract void PersistIndexHistoricalEndOfDayQuotes(string symbol, Bar[] data);
        #endregion

        #endregion

        #region Utility methods
        /// <summary>
        /// Query when an object type of symbol has latest persistence.
        /// </summary>
        /// <param name="objectName">Object name of the persisted data.</param>
        /// <param name="symbol">Symbol name indicating the element name.</param>
        /// <returns>The time of the latest persistence.</returns>
        public abstract DateTime GetLastPersistenceTime(string objectName, string symbol);
        #endregion


        /// <summary>
        /// Persist metadata, include sector - industry - company association and index membership.
        /// </summary>
        /// <param name="sectorIndustryCompany">Sector industry company association data.</param>
        /// <param name="indexMembership">Index constitution association data.</param>
        public virtual void PersistMetadata(IList<string[]> sectorIndustryCompany, IList<String[]> indexMembership)
        {
            PersistSectorMetadata(sectorIndustryCompany);
            PersistIndexMetadata(indexMembership);
        }

        /// <summary>
        /// Persists sector metadata.
        /// </summary>
        /// <param name="sectorIndustryCompany">Sector data.</param>
        public abstract void PersistSectorMetadata(IList<string[]> sectorIndustryCompany);
        /// <summary>
        /// Persist index metadata.
        /// </summary>
        /// <param name="indexMembership">Index data.</param>
        public abstract void PersistIndexMetadata(IList<string[]> indexMembership);



        /// <summary>
        /// Persist download status
        /// </summary>
        /// <param name="downloadStatus">Download status data.</param>
        public abstract void PersistDownloadStatus(IList<DownloadStatus> downloadStatus);

        /// <summary>
        /// Clean local meta data.
        /// </summary>
        public abstract void CleanMetaData();
        /// <summary>
        /// Clean specific stock folder.
        /// </summary>
        /// <param name="symbol"></param>
        public abstract void CleanStockSymbolFolderData(string symbol);
        /// <summary>
        /// Clean Uncategorized symbol.
        /// </summary>
        /// <param name="symbol"></param>
        public abstract void CleanUnCategorizedSymbolFolderData(string symbol);
        /// <summary>
        /// Clean data for the given index.
        /// </summary>
        /// <param name="indexSymbol">Index symbol of which the data should be cleaned.</param>
        public abstract void CleanIndexSymbolFolderData(string indexSymbol);
    }
}
