/*
 * Finds the historical CSV file for each symbol under a data folder and answers sector, industry
 * and index queries from two mapping CSVs in a metadata folder. The constructor only checks that
 * the folders and mapping files exist. The mappings are read through CSVUtil on first use and then
 * cached, together with a lookup keyed by symbol, for the life of the instance. GetSymbolFile
 * builds every path: an ordinary symbol sits under its mapped sector and industry folders, and a
 * symbol starting with "^" sits under Indices or a watch-list folder. Returned Symbol and Index
 * objects get their dates and availability flags from the DownloadStatusData given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuantFramework.Common;
using System.IO;
using System.Diagnostics;
using DataAquisition.Common.Utilities;
using System.Data;

namespace Managers
{
    public class FileSystemTimeSeriesManager : ITimeSeriesManager
    {
        /// <summary>
        /// These file names are joined to the metadata folder in the constructor and must exist
        /// there.
        /// </summary>
        public static string IndexCompanyMapping = "IndexCompanyMapping.csv";
        public static string SectorIndustryCompanyMapping = "SectorIndustryCompanyMapping.csv";

        /// <summary>
        /// Subfolder of the data folder that holds index symbols, laid out as
        /// Indices/&lt;symbol&gt;/&lt;symbol&gt;_HistoricalData.csv.
        /// </summary>
        private const string indicesFolderName = "Indices";

        private string _metaDataFolder;
        private string _IndexCompanyMappingFile;
        private string _SectorIndustryCompanyMappingFile;
        /// <summary>
        /// The two mapping lists and the symbol lookup stay null until first requested, are built
        /// once, and are never reloaded, so edits to the CSVs after the first read are not seen.
        /// </summary>
        private List<SectorIndustryCompanyMapping> _sectorIndustryCompanyMappings;
        private List<IndexCompanyMapping> _indexCompanyMappings;
        private DownloadStatusData _statusData;
        private Dictionary<string, SectorIndustryCompanyMapping> _sectorIndustryCompanyMappingLookupBySymbol;
        /// <summary>
        /// Subfolder of the data folder used for symbols with no row in the sector mapping.
        /// </summary>
        private string _UncategorizedSymbolsFolder = "UncategorizedSymbols";

        /// <summary>
        /// Fails fast with FileNotFoundException (also used for missing folders) if either folder
        /// or either mapping file is absent, but reads no mapping content yet; the status data is
        /// stored as given.
        /// </summary>
        public FileSystemTimeSeriesManager(string dataFolder, string metaDataFolder, DownloadStatusData downloadStatusDao)
        {
            if (!Directory.Exists(dataFolder))
            {
                throw new FileNotFoundException(dataFolder);
            }
            _dataFolder = dataFolder;

            if (!Directory.Exists(metaDataFolder))
            {
                throw new FileNotFoundException(metaDataFolder);
            }
            _metaDataFolder = metaDataFolder;

            _IndexCompanyMappingFile = Path.Combine(_metaDataFolder, IndexCompanyMapping);
            if (!File.Exists(_IndexCompanyMappingFile))
            {
                throw new FileNotFoundException(_IndexCompanyMappingFile);
            }

            _SectorIndustryCompanyMappingFile = Path.Combine(_metaDataFolder, SectorIndustryCompanyMapping);
            if (!File.Exists(_SectorIndustryCompanyMappingFile))
            {
                throw new FileNotFoundException(_SectorIndustryCompanyMappingFile);
            }

            _statusData = downloadStatusDao;
        }

        public string GetSymbolFile(string symbol)
        {
            // Fallback for unmapped symbols; for symbol "ABC" this is
            // <data>/UncategorizedSymbols/ABC/ABC_HistoricalData.csv.
            string defaultFileName = Path.Combine(_dataFolder, _UncategorizedSymbolsFolder, symbol, symbol + "_HistoricalData.csv");
            try
            {
                // Symbols with a leading "^" are treated as indices and never use the sector
                // mapping or the fallback path.
                if (symbol.StartsWith("^"))
                {
                    string IndicesFile = Path.Combine(_dataFolder, indicesFolderName, symbol, symbol + "_HistoricalData.csv");

                    if (!File.Exists(IndicesFile))
                    {
                        // When the Indices file is missing, the search moves to the parent of the
                        // data folder and picks the first sibling whose name contains "WATCHLISTS"
                        // in any case; if none matches, the data folder itself is searched.
                        DirectoryInfo folderFinder = new DirectoryInfo(this._dataFolder);
                        DirectoryInfo[] allchild = folderFinder.Parent.GetDirectories();
                        foreach(DirectoryInfo dir in allchild)
                        {
                            if(dir.Name.ToUpper().Contains("WATCHLISTS"))
                            {
                                folderFinder = dir;
                                break;
                            }
                        }

                        // Only the immediate subfolders of the chosen folder are scanned, and the
                        // first file named exactly <symbol>.csv wins.
                        foreach (DirectoryInfo dir in folderFinder.GetDirectories())
                        {
                            bool isBreak = false;
                            foreach (FileInfo sif in dir.GetFiles())
                            {
                                if (sif.Name == (symbol + ".csv"))
                                {
                                    IndicesFile = sif.FullName;
                                    isBreak = true;
                                    break;
                                }
                            }
                            if (isBreak) break;
                        }
                    }
                    if (File.Exists(IndicesFile))
                    {
                        return IndicesFile;
                    }
                    else
                    {
                        // This plain Exception is not a KeyNotFoundException, so it escapes the
                        // catch below and reaches the caller.
                        throw new Exception("data file for index" + symbol + " not found.. has the download completed?");
                    }
                }
                else
                {
                    // The indexer throws KeyNotFoundException for an unmapped symbol, which the
                    // catch turns into the fallback path; a mapped "ABC" with sector "S" and
                    // industry "I" gives <data>/S/I/ABC/ABC_HistoricalData.csv.
                    SectorIndustryCompanyMapping sic = GetSectorIndustryCompanyMappingLookupBySymbol()[symbol];
                    if (sic != null)
                    {
                        return Path.Combine(_dataFolder, sic.Sector, sic.Industry, symbol, symbol + "_HistoricalData.csv");
                    }
                    else
                    {
                        return defaultFileName;
                    }
                }
            }
            catch (KeyNotFoundException)
            {
                return defaultFileName;
            }
        }

        private void ValidateIndex(Index index)
        {
            FillIndexDates(index);
        }

        /// <summary>
        /// Copies history dates from the download status. A null status leaves the dates as they
        /// were, and InvalidOperationException from the status lookup clears them.
        /// </summary>
        private void FillIndexDates(Index index)
        {
            try
            {
                DownloadStatus indexStatus = _statusData.Get(index.Name);
                if (indexStatus != null)
                {
                    index.StartDate = indexStatus.FirstDayInHistory;
                    index.EndDate = indexStatus.LastDayInHistory;
                }
            }
            catch (InvalidOperationException)
            {
                index.StartDate = null;
                index.EndDate = null;
            }
            // Availability is judged only by the Indices path, not by the watch-list fallback that
            // GetSymbolFile also tries.
            string indexHistoricalFile = GetIndexHistoricalFile(index.Name);
            if (File.Exists(indexHistoricalFile))
            {
                index.HasHistoricalData = true;
            }
            else
            {
                index.HasHistoricalData = false;
            }
        }

        private string GetIndexHistoricalFile(string indexName)
        {
            return Path.Combine(_dataFolder, indicesFolderName, indexName, indexName + "_HistoricalData.csv");
        }

        private void ValidateSymbols(List<Symbol> symbols)
        {
            // Resetting the stopwatches here makes each one add up its step's time over a single
            // batch of symbols.
            _FillCompanyNameWatch.Reset();
            _FillSymbolDatesWatch.Reset();
            _FillAvailabilityWatch.Reset();

            foreach (Symbol symbol in symbols)
            {
                ValidateSymbol(symbol);
            }
        }

        /// <summary>
        /// Each symbol goes through three independent lookups, each timed by its own stopwatch.
        /// </summary>
        private void ValidateSymbol(Symbol symbol)
        {
            _FillCompanyNameWatch.Start();
            FillCompanyName(symbol);
            _FillCompanyNameWatch.Stop();

            _FillSymbolDatesWatch.Start();
            FillSymbolDates(symbol);
            _FillSymbolDatesWatch.Stop();

            _FillAvailabilityWatch.Start();
            FillAvailability(symbol);
            _FillAvailabilityWatch.Stop();
        }

        /// <summary>
        /// An unmapped symbol gets an empty company name. A mapped entry that is null leaves the
        /// name unchanged.
        /// </summary>
        private void FillCompanyName(Symbol symbol)
        {
            try
            {
                SectorIndustryCompanyMapping sic = GetSectorIndustryCompanyMappingLookupBySymbol()[symbol.Name];
                if (sic != null)
                {
                    symbol.CompanyName = sic.CompanyName;
                }
            }
            catch (KeyNotFoundException)
            {
                symbol.CompanyName = "";
            }
        }

        /// <summary>
        /// Same pattern as FillIndexDates: dates come from the download status, are left untouched
        /// for a null status, and are cleared on InvalidOperationException.
        /// </summary>
        private void FillSymbolDates(Symbol symbol)
        {
            try
            {
                DownloadStatus status = _statusData.Get(symbol.Name);
                if (status != null)
                {
                    symbol.StartDate = status.FirstDayInHistory;
                    symbol.EndDate = status.LastDayInHistory;
                }
            }
            catch (InvalidOperationException)
            {
                symbol.StartDate = null;
                symbol.EndDate = null;
            }
        }

        /// <summary>
        /// A flag is true only when its status date is non-null; a missing status or
        /// InvalidOperationException sets both flags false.
        /// </summary>
        private void FillAvailability(Symbol symbol)
        {
            try
            {
                DownloadStatus status = _statusData.Get(symbol.Name);
                if (status != null)
                {
                    symbol.HasFundamendatalData = status.LastFundamentalDataDay != null;
                    symbol.HasDividenData = status.LastDayInDividend != null;
                }
                else
                {
                    symbol.HasFundamendatalData = false;
                    symbol.HasDividenData = false;
                }
            }
            catch (InvalidOperationException)
            {
                symbol.HasFundamendatalData = false;
                symbol.HasDividenData = false;
            }
        }

        private List<SectorIndustryCompanyMapping> GetSectorIndustryCompanyMapping()
        {
            if (_sectorIndustryCompanyMappings == null)
            {
                // The CSV is queried through CSVUtil with SQL, using the file name in brackets as
                // the table name; the true argument is passed to GetConnectionString along with
                // the file path.
                CSVUtil csvUtil = new CSVUtil(CSVUtil.GetConnectionString(_SectorIndustryCompanyMappingFile, true));
                string SQL = string.Format("SELECT * from [{0}]", Path.GetFileName(_SectorIndustryCompanyMappingFile));
                using (IDataReader reader = csvUtil.ExecSQLReader(SQL))
                {
                    // Rows are read by the column names StockSymbol, CompanyName, Industry and
                    // Sector, and each value is turned into a string.
                    _sectorIndustryCompanyMappings = new List<SectorIndustryCompanyMapping>();
                    while (reader.Read())
                    {
                        SectorIndustryCompanyMapping mapping = new SectorIndustryCompanyMapping
                        {
                            StockSymbol = reader["StockSymbol"].ToString(),
                            CompanyName = reader["CompanyName"].ToString(),
                            Industry = reader["Industry"].ToString(),
                            Sector = reader["Sector"].ToString(),
                        };
                        _sectorIndustryCompanyMappings.Add(mapping);
                    }
                }
            }
            return _sectorIndustryCompanyMappings;
        }

        private Dictionary<string, SectorIndustryCompanyMapping> GetSectorIndustryCompanyMappingLookupBySymbol()
        {
            if (_sectorIndustryCompanyMappingLookupBySymbol == null)
            {
                _sectorIndustryCompanyMappingLookupBySymbol = new Dictionary<string, SectorIndustryCompanyMapping>();
                foreach (SectorIndustryCompanyMapping sic in GetSectorIndustryCompanyMapping())
                {
                    // Assigning by key rather than with Add means a repeated StockSymbol does not
                    // throw; the last row for that symbol wins.
                    _sectorIndustryCompanyMappingLookupBySymbol[sic.StockSymbol] = sic;
                }
            }
            return _sectorIndustryCompanyMappingLookupBySymbol;
        }

        /// <summary>
        /// Lazily reads the index mapping the same way, by the columns IndexSymbol, IndexName and
        /// StockSymbol; each row pairs one index with one member stock.
        /// </summary>
        private List<IndexCompanyMapping> GetIndexCompanyMapping()
        {
            if (_indexCompanyMappings == null)
            {
                CSVUtil csvUtil = new CSVUtil(CSVUtil.GetConnectionString(_IndexCompanyMappingFile, true));
                string SQL = string.Format("SELECT * from [{0}]", Path.GetFileName(_IndexCompanyMappingFile));
                using (IDataReader reader = csvUtil.ExecSQLReader(SQL))
                {
                    _indexCompanyMappings = new List<IndexCompanyMapping>();
                    while (reader.Read())
                    {
                        IndexCompanyMapping mapping = new IndexCompanyMapping
                        {
                            IndexSymbol = reader["IndexSymbol"].ToString(),
                            IndexName = reader["IndexName"].ToString(),
                            StockSymbol = reader["StockSymbol"].ToString()
                        };
                        _indexCompanyMappings.Add(mapping);
                    }

                }
            }
            return _indexCompanyMappings;
        }

        #region ITimeSeriesManager Members

        /// <summary>
        /// Returns null when the resolved file does not exist; otherwise every data row of the file
        /// becomes a Bar in file order. Within the shown body, start, end and frequency never
        /// filter the rows.
        /// </summary>
        public TimeSeries<Bar> GetTimeSeries(DateTime start, DateTime end, TimeSeriesFrequency frequency, string symbol)
        {
            string fileName = GetSymbolFile(symbol);
            if (!File.Exists(fileName))
            {
                return null;
            }
            TimeSeries<Bar> ret = new TimeSeries<Bar>();
            using (StreamReader reader = new StreamReader(fileName))
            {
                string line = reader.ReadToEnd();
                // The whole file is read into memory and split on LF with empty entries dropped,
                // so a trailing newline adds no row; the first line is taken as the header.
                string[] lines = line.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 1; i < lines.Length; i++) //skip header
                {
                    // Splitting on CR as well strips a CRLF ending into an extra empty field. For
                    // example, the row 0,"d",10,12,9,11,1000,10.5 gives date d, open 10, high 12,
                    // low 9, close 11, volume 1000 and adjusted close 10.5; column 0 is ignored.
                    string[] bits = lines[i].Split(new char[] { ',', '\r' });
                    DateTime time = DateTime.Now;
                    double open = 0;
                    double high = 0;
                    double low = 0;
                    double close = 0;
                    double adjustedClose = 0;
                    long volume = 0;
                    // Parsing uses the current culture, and any malformed or short row throws,
                    // stopping the whole load.
                    time = DateTime.Parse(bits[1].Trim(new char[] { '"' }));
                    open = double.Parse(bits[2]);
                    high = double.Parse(bits[3]);
                    low = double.Parse(bits[4]);
                    close = double.Parse(bits[5]);
                    adjustedClose = double.Parse(bits[7]);
                    volume = long.Parse(bits[6]);

                    // Volume is parsed as long and then narrowed to uint for Bar.
                    Bar b = new Bar(open, close, adjustedClose, high, low, (uint)volume, time);
                    ret.DataArray.Add(b);
                }
            }
            return ret;
        }

        /// <summary>
        /// Fills only the start and end from the download status, with the same null and exception
        /// rules as FillSymbolDates; Frequency is not set.
        /// </summary>
        public TimeInterval GetTimeInterval(string symbol)
        {
            TimeInterval ti = new TimeInterval();
            try
            {
                DownloadStatus indexStatus = _statusData.Get(symbol);
                if (indexStatus != null)
                {
                    ti.StartTime = indexStatus.FirstDayInHistory;
                    ti.EndTime = indexStatus.LastDayInHistory;
                }
            }
            catch (InvalidOperationException)
            {
                ti.StartTime = null;
                ti.EndTime = null;
            }
            return ti;
        }

        /// <summary>
        /// Takes the dates from the file's first data row and last row through HistoricalCSVHelper,
        /// which throws InvalidOperationException if either date cannot be read; the frequency is
        /// always reported as Daily.
        /// </summary>
        private static TimeInterval GetTimeIntervalFromFile(string historyFileName)
        {
            DateTime startDate;
            DateTime endDate;
            HistoricalCSVHelper.GetStartEndDates(historyFileName, out startDate, out endDate);
            TimeInterval ret = new TimeInterval() { StartTime = startDate, EndTime = endDate, Frequency = TimeSeriesFrequency.Daily };
            return ret;
        }

        public List<Index> GetIndices()
        {
            // Distinct runs on the mapping rows before they become Index objects; each resulting
            // index then gets its dates and history availability.
            List<Index> list = GetIndexCompanyMapping().Distinct().Select(m => new Index { Name = m.IndexSymbol, IndexName = m.IndexName }).ToList();
            foreach (Index index in list)
            {
                ValidateIndex(index);
            }
            return list;
        }

        public List<Symbol> GetSymbolsForIndex(string indexSymbol)
        {
            // Matches indexSymbol exactly and with case sensitivity; an unknown index gives an
            // empty list.
            List<Symbol> ret = GetIndexCompanyMapping().Where(m => m.IndexSymbol == indexSymbol).Select(m => new Symbol { Name = m.StockSymbol }).ToList();
            ValidateSymbols(ret);
            return ret;
        }

        public string[] GetSymbolNamessForIndex(string indexSymbol)
        {
            // Same selection as GetSymbolsForIndex but returns only names, with no status lookups.
            List<Symbol> ret = GetIndexCompanyMapping().Where(m => m.IndexSymbol == indexSymbol).Select(m => new Symbol { Name = m.StockSymbol }).ToList();
            string[] symbols = new string[ret.Count];
            for (int i = 0; i < symbols.Length; i++)
            {
                symbols[i] = ret[i].Name;
            }
            return symbols;
        }

        public List<Sector> GetSectors()
        {
            // Sector names come from the distinct values of the Sector column.
            IEnumerable<string> SectorNames = GetSectorIndustryCompanyMapping().Select(m => m.Sector).Distinct();
            List<Sector> ret = SectorNames.Select(n => new Sector { Name = n }).ToList();
            return ret;
        }

        public List<Industry> GetIndustriesForSector(string sectorName)
        {
            // An unknown sector name yields an empty list.
            IEnumerable<string> industryNames = GetSectorIndustryCompanyMapping().Where(m => m.Sector == sectorName).Select(m => m.Industry).Distinct();
            List<Industry> ret = industryNames.Select(n => new Industry { Name = n }).ToList();
            return ret;
        }

        public List<Symbol> GetSymbolsForIndustry(string industryName)
        {
            // Filters by industry name alone, so an industry name shared by two sectors returns
            // the symbols of both.
            List<Symbol> symbols = GetSectorIndustryCompanyMapping()
                .Where(m => m.Industry == industryName)
                .Select(m => new Symbol { Name = m.StockSymbol })
                .ToList();
            ValidateSymbols(symbols);
            return symbols;
        }

        public string GetPathForSymbol(string symbol)
        {
            // Directory of the resolved symbol file; for "^" symbols this throws when no file is
            // found, since GetSymbolFile throws.
            return Path.GetDirectoryName(GetSymbolFile(symbol));
        }

        public List<Symbol> GetSymbolsFromDelimitedString(string delimitedString)
        {
            char[] delimiters = new char[] { ',', '\t', '\r', '\n' };
            // Only comma, tab, CR and LF separate names, and spaces are kept: "A, B" yields "A"
            // and " B", and ",,A" yields just "A".
            string[] split = delimitedString.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            List<Symbol> symbols = split.Select(s => new Symbol { Name = s }).ToList();
            ValidateSymbols(symbols);
            return symbols;
        }
        #endregion

        /// <summary>
        /// Set once by the constructor to the checked data folder; every symbol path is built from
        /// it.
        /// </summary>
        string _dataFolder = string.Empty;
        Stopwatch _FillCompanyNameWatch = new Stopwatch();
        Stopwatch _FillSymbolDatesWatch = new Stopwatch();
        Stopwatch _FillAvailabilityWatch = new Stopwatch();

        /// <summary>
        /// Both outputs are null for a symbol with no mapping row; otherwise new Sector and
        /// Industry objects carry only their names.
        /// </summary>
        public void GetSectorIndustryForSymbol(string symbol, out Sector sector, out Industry industry)
        {
            sector = null;
            industry = null;
            try
            {
                SectorIndustryCompanyMapping sic = GetSectorIndustryCompanyMappingLookupBySymbol()[symbol];
                if (sic != null)
                {
                    sector = new Sector() { Name = sic.Sector };
                    industry = new Industry() { Name = sic.Industry };
                }
            }
            catch (KeyNotFoundException)
            {
                sector = null;
                industry = null;
            }
        }
    }
}
