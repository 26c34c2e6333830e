/*
 * Stores downloaded market data and metadata as csv files on disk. Each file is placed through
 * FolderStructureMapper, and for stocks through the sector and industry that the time series
 * manager reports for the symbol. Quote bars are appended past the last stored date, snapshot
 * records are appended one line per call, and lists such as companies, dividends, memberships and
 * change histories are rewritten in full. One lock, fileLock, serialises this instance's file
 * access and the manager lookups across calling threads. The constructor must run before any
 * folder lookup because it sets the mapper's root folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Managers;
using QuantFramework.Common;

namespace DataAquisition.DataDownloaders
{
    /// <summary>
    /// Persists the downloaded data as csv files in the folder layout of FolderStructureMapper,
    /// and the metadata as the mapping files that FileSystemTimeSeriesManager reads.
    /// </summary>
    public class FileSystemDataPersistenceLayer : DataPersistenceLayer
    {
        /// <summary>
        /// Column order must match the format string in appendBars.
        /// </summary>
        private const string historicalDataHeader = "Symbol,Date,Open,High,Low,Close,Volume,Adj Close";
        /// <summary>
        /// The lock belongs to the instance, so it serialises only work done through this object.
        /// </summary>
        private readonly object fileLock = new object();
        private ITimeSeriesManager timeSeriesManager;

        /// <summary>
        /// Constructs a persistence layer over the given data root folder.
        /// </summary>
        /// <param name="dataRootFolder">Root folder of the stock data.</param>
        /// <param name="timeSeriesManager">Gives the sector and industry of each stock symbol.</param>
        public FileSystemDataPersistenceLayer(string dataRootFolder, ITimeSeriesManager timeSeriesManager)
        {
            // Sets the mapper's root folder before any call through folders resolves a path.
            FolderStructureMapper.InitRootFolder(dataRootFolder);
            this.timeSeriesManager = timeSeriesManager;
        }

        private static FolderStructureMapper folders
        {
            get { return FolderStructureMapper.Instance; }
        }

        /// <summary>
        /// The folder of a stock symbol: under its sector and industry, or uncategorized.
        /// </summary>
        private string getStockFolder(string symbol)
        {
            Sector sector;
            Industry industry;
            // the time series manager fills its lookup on first use and is not safe for the services' worker threads
            lock (fileLock)
            {
                timeSeriesManager.GetSectorIndustryForSymbol(symbol, out sector, out industry);
            }
            // A symbol the manager cannot place gets null sector and industry names, and the
            // mapper chooses the folder for that case.
            return folders.GetStockSymbolFolder(sector == null ? null : sector.Name, industry == null ? null : industry.Name, symbol);
        }

        #region csv writing
        private static string format(object value)
        {
            if (value == null)
                return string.Empty;
            // Dates use a fixed invariant layout, so a record's time is written the same way under
            // any locale.
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            // A value holding a comma, quote or line break is quoted with its quotes doubled: He
            // said "hi", ok becomes "He said ""hi"", ok".
            return text.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }

        private static string csvLine(IEnumerable<object> values)
        {
            return string.Join(",", values.Select(format));
        }

        /// <summary>
        /// Writes the file anew: the header, then the lines.
        /// </summary>
        private void writeLines(string fileName, string header, IEnumerable<string> lines)
        {
            lock (fileLock)
            {
                // WriteAllLines replaces any existing file, so the header and the given lines are
                // the whole content afterwards.
                File.WriteAllLines(fileName, new string[] { header }.Concat(lines));
            }
        }

        /// <summary>
        /// Appends one line holding the name and every property of the record; a new file gets a header first.
        /// </summary>
        private void appendRecord(string fileName, string name, object record)
        {
            // Every public property of the record becomes a column. The header is written only
            // when the file is new, so if the record type gains or loses properties, an existing
            // file keeps its old header.
            PropertyInfo[] properties = record.GetType().GetProperties();
            lock (fileLock)
            {
                // The existence check happens inside the lock, so two threads cannot both see a
                // new file and both write a header.
                bool isNewFile = !File.Exists(fileName);
                using (StreamWriter writer = new StreamWriter(fileName, true))
                {
                    if (isNewFile)
                        writer.WriteLine(csvLine(new object[] { "Name" }.Concat(properties.Select(p => p.Name))));
                    writer.WriteLine(csvLine(new object[] { name }.Concat(properties.Select(p => p.GetValue(record, null)))));
                }
            }
        }

        /// <summary>
        /// Appends the bars later than the last one stored, oldest first.
        /// </summary>
        private void appendBars(string fileName, string symbol, Bar[] bars)
        {
            lock (fileLock)
            {
                // The stored range is read inside the lock so that another append cannot change
                // the file between the read and the write.
                DateTime? firstStoredDay = null;
                DateTime? lastStoredDay = null;
                if (File.Exists(fileName))
                    HistoricalCSVHelper.GetStartEndDates(fileName, out firstStoredDay, out lastStoredDay);

                using (StreamWriter writer = new StreamWriter(fileName, true))
                {
                    // Checking the stream length rather than file existence also adds the header
                    // to a file that exists but is empty.
                    if (writer.BaseStream.Length == 0)
                        writer.WriteLine(historicalDataHeader);
                    // Only bars strictly later than the last stored time are kept. For example, if
                    // the last stored day is day 10 and the bars are for days 9, 10 and 11, only
                    // day 11 is appended. Sorting keeps the file in ascending order.
                    foreach (Bar bar in bars.Where(b => lastStoredDay == null || b.Time > lastStoredDay.Value).OrderBy(b => b.Time))
                    {
                        // The date is written quoted and the numbers are formatted with the
                        // invariant culture, so the decimal separator is always a point.
                        writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0},\"{1:yyyy-MM-dd}\",{2},{3},{4},{5},{6},{7}",
                            symbol, bar.Time, bar.Open, bar.High, bar.Low, bar.Close, bar.Volume, bar.Adj_Close));
                    }
                }
            }
        }
        #endregion

        #region Meta data Persistence
        public override void PersistSectors(string[] sectorNames)
        {
            foreach (string sectorName in sectorNames)
                PersistSectors(sectorName);
        }

        public override void PersistSectors(string sectorName)
        {
            // Nothing is written here; only the mapper's folder lookup for the sector takes place.
            folders.GetSectorFolder(sectorName);
        }

        public override void PersistSectorIndustries(string sectorName, string[] industryNames)
        {
            foreach (string industryName in industryNames)
                PersistSectorIndustries(sectorName, industryName);
        }

        public override void PersistSectorIndustries(string sectorName, string industryName)
        {
            folders.GetIndustryFolder(sectorName, industryName);
        }

        public override void PersistCompanies(string companySymbol, string companyName)
        {
            // The company file holds a single line and is rewritten on every call.
            writeLines(FolderStructureMapper.GetStockCompanyFilePathName(getStockFolder(companySymbol), companySymbol),
                "StockSymbol,CompanyName", new string[] { csvLine(new object[] { companySymbol, companyName }) });
        }

        public override void PersistStockChangeHistories(SymbolChangeHistory[] stockChangeHistories)
        {
            writeLines(folders.StockSymbolChangeHistoryFilePathName, "OldSymbol,NewSymbol,EffectiveDate",
                stockChangeHistories.Select(h => csvLine(new object[] { h.OldSymbol, h.NewSymbol, h.EffectiveDate })));
        }

        public override void PersistIndustryStocks(string sectorName, string industryName, string[] stockSymbols)
        {
            foreach (string stockSymbol in stockSymbols)
                folders.GetStockSymbolFolder(sectorName, industryName, stockSymbol);
        }

        public override void PersistIndexStocks(string indexSymbol, string[] stockSymbol)
        {
            // The membership file is replaced entirely by the given stocks.
            writeLines(folders.GetIndexMembershipFilePathName(indexSymbol), "IndexSymbol,StockSymbol",
                stockSymbol.Select(s => csvLine(new object[] { indexSymbol, s })));
        }

        public override void PersistIndices(string indexSymbol, string indexName)
        {
            // The lock spans the read and the rewrite. Monitor locks are re-entrant, so the nested
            // lock in writeLines does not block.
            lock (fileLock)
            {
                string fileName = folders.IndexSymbolFilePathName;
                // Skip(1) drops the header so it is not carried over as a data line.
                List<string> lines = File.Exists(fileName) ? File.ReadAllLines(fileName).Skip(1).ToList() : new List<string>();
                // An index that is already listed has its line replaced, which moves it to the end
                // of the file.
                lines.RemoveAll(l => l.Split(',')[0] == indexSymbol);
                lines.Add(csvLine(new object[] { indexSymbol, indexName }));
                writeLines(fileName, "IndexSymbol,IndexName", lines);
            }
        }
        #endregion

        #region Timeseries object persistence
        public override void PersistStockHistoricalEndOfDayQuotes(string symbol, Bar[] data)
        {
            appendBars(FolderStructureMapper.GetStockSymbolHistoricalFilePathName(getStockFolder(symbol), symbol), symbol, data);
        }

        public override void PersistStockDividendData(string symbol, StockDividendData[] dividend)
        {
            // Dividends are sorted by date and the file is rewritten, so the file always mirrors
            // the latest download.
            writeLines(FolderStructureMapper.GetDividendDataFilePathName(getStockFolder(symbol), symbol), "Date,Dividend",
                dividend.OrderBy(d => d.Date).Select(d => csvLine(new object[] { d.Date, d.DividendValue })));
        }

        public override void PersistStockRealTimeData(string symbol, StockRealTimeData data)
        {
            appendRecord(FolderStructureMapper.GetRealTimeDataFilePathName(getStockFolder(symbol), symbol), symbol, data);
        }

        public override void PersistStockFundamentalData(string symbol, StockFundamentalData data)
        {
            appendRecord(FolderStructureMapper.GetSymbolFundamentalDataFilePathName(getStockFolder(symbol), symbol), symbol, data);
        }

        public override void PersistStockRatingData(string symbol, StockRatingData data)
        {
            appendRecord(FolderStructureMapper.GetSymbolStockRatingDataFilePathName(getStockFolder(symbol), symbol), symbol, data);
        }

        public override void PersistSectorValueData(string sectorName, SectorOrIndustryValue data)
        {
            appendRecord(folders.SectorValueFilePathName, sectorName, data);
        }

        public override void PersistIndustryValueData(string industryName, SectorOrIndustryValue data)
        {
            appendRecord(folders.IndustryValueFilePathName, industryName, data);
        }

        public override void PersistIndexValueData(string indexSymbol, IndexValue data)
        {
            appendRecord(folders.GetIndexValueFilePathName(indexSymbol), indexSymbol, data);
        }

        public override void PersistIndexHistoricalEndOfDayQuotes(string symbol, Bar[] data)
        {
            // Index bars use the same file naming as stock bars, but inside the index's own
            // folder.
            appendBars(FolderStructureMapper.GetStockSymbolHistoricalFilePathName(folders.GetIndexSymbolFolder(symbol), symbol), symbol, data);
        }
        #endregion

        /// <summary>
        /// Last write time of the file that holds the object ("HistoricalData", "Dividend", "FundamentalData",
        /// "StockRating", "RealTimeData", "Company", and for an index "Value" or "Membership") of the symbol;
        /// DateTime.MinValue when nothing is persisted.
        /// </summary>
        public override DateTime GetLastPersistenceTime(string objectName, string symbol)
        {
            // A leading "^" marks an index symbol. Any other symbol is resolved through its sector
            // and industry.
            string folder = symbol.StartsWith("^") ? folders.GetIndexSymbolFolder(symbol) : getStockFolder(symbol);
            string fileName;
            switch (objectName)
            {
                case "HistoricalData": fileName = FolderStructureMapper.GetStockSymbolHistoricalFilePathName(folder, symbol); break;
                case "Dividend": fileName = FolderStructureMapper.GetDividendDataFilePathName(folder, symbol); break;
                case "FundamentalData": fileName = FolderStructureMapper.GetSymbolFundamentalDataFilePathName(folder, symbol); break;
                case "StockRating": fileName = FolderStructureMapper.GetSymbolStockRatingDataFilePathName(folder, symbol); break;
                case "RealTimeData": fileName = FolderStructureMapper.GetRealTimeDataFilePathName(folder, symbol); break;
                case "Company": fileName = FolderStructureMapper.GetStockCompanyFilePathName(folder, symbol); break;
                case "Value": fileName = folders.GetIndexValueFilePathName(symbol); break;
                case "Membership": fileName = folders.GetIndexMembershipFilePathName(symbol); break;
                default: throw new ArgumentException("Unknown persisted object: " + objectName, "objectName");
            }
            // A missing file yields DateTime.MinValue, which compares earlier than any real write
            // time.
            return File.Exists(fileName) ? File.GetLastWriteTime(fileName) : DateTime.MinValue;
        }

        /// <summary>
        /// Writes the sector, industry and company mapping file that FileSystemTimeSeriesManager reads from the current folder.
        /// </summary>
        public override void PersistSectorMetadata(IList<string[]> sectorIndustryCompany)
        {
            // The mapping file path comes from FileSystemTimeSeriesManager, so this file is
            // written where that manager reads it.
            writeLines(FileSystemTimeSeriesManager.SectorIndustryCompanyMapping, "StockSymbol,CompanyName,Industry,Sector", sectorIndustryCompany.Select(csvLine));
        }

        /// <summary>
        /// Writes the index membership mapping file that FileSystemTimeSeriesManager reads from the current folder.
        /// </summary>
        public override void PersistIndexMetadata(IList<string[]> indexMembership)
        {
            writeLines(FileSystemTimeSeriesManager.IndexCompanyMapping, "IndexSymbol,IndexName,StockSymbol", indexMembership.Select(csvLine));
        }

        public override void PersistDownloadStatus(IList<DownloadStatus> downloadStatus)
        {
            // All statuses are merged into one DownloadStatusData object and persisted once, after
            // every Update.
            DownloadStatusData statusData = new DownloadStatusData();
            statusData.StatusFileName = folders.DownloadStatusFolderFileName;
            foreach (DownloadStatus status in downloadStatus)
                statusData.Update(status);
            statusData.Persist();
        }

        public override void CleanMetaData()
        {
            string[] fileNames = { FileSystemTimeSeriesManager.SectorIndustryCompanyMapping, FileSystemTimeSeriesManager.IndexCompanyMapping,
                folders.SectorValueFilePathName, folders.IndustryValueFilePathName, folders.IndexSymbolFilePathName, folders.StockSymbolChangeHistoryFilePathName };
            // File.Delete does not throw for a file that does not exist, so cleaning when some
            // files are absent still goes on.
            foreach (string fileName in fileNames)
                File.Delete(fileName);
        }

        public override void CleanStockSymbolFolderData(string symbol)
        {
            // The deletion is recursive, and Directory.Delete throws if the folder does not exist.
            Directory.Delete(getStockFolder(symbol), true);
        }

        public override void CleanUnCategorizedSymbolFolderData(string symbol)
        {
            Directory.Delete(folders.GetUncategorizedSymbolDirectory(symbol), true);
        }

        public override void CleanIndexSymbolFolderData(string indexSymbol)
        {
            Directory.Delete(folders.GetIndexSymbolFolder(indexSymbol), true);
        }
    }
}
