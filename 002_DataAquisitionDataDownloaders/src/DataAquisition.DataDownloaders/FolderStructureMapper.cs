/*
 * Maps sectors, industries, stock symbols and index symbols to folders and CSV file paths under
 * one data root, creating each folder as it is requested. InitRootFolder must run before Instance
 * is read, or Instance throws. Most instance methods pass the stored root to a static overload,
 * and the static overloads also accept any root or stock folder directly. Names are sanitised by
 * replacing invalid characters with an underscore. combineInsideFolder then rejects any name whose
 * resolved path leaves its parent folder. Metadata, indices and uncategorized symbols each get a
 * fixed subfolder of the root.
 */
#region

using System;
using System.IO;

#endregion

namespace DataAquisition.DataDownloaders {
    public class FolderStructureMapper {
        /// <summary>
        /// Shared by GetSafePathName and GetSafeFileName, so both sanitisers give the same
        /// substitute for every rejected character.
        /// </summary>
        private const char replacementForInvalidCharacters = '_';

        /// <summary>
        /// Each call builds a new mapper and replaces the shared one, so paths handed out
        /// afterwards resolve against the latest root. The constructor creates the root directory
        /// if it is absent.
        /// </summary>
        public static void InitRootFolder(string rootFolder) {
            instance = new FolderStructureMapper(rootFolder);
        }

        /// <summary>
        /// Only the Instance getter locks on this object.
        /// </summary>
        private static readonly Object objLock = new Object();
        private static FolderStructureMapper instance = null;

        /// <summary>
        /// Throws ApplicationException until InitRootFolder has run; no default root is ever
        /// created here.
        /// </summary>
        public static FolderStructureMapper Instance {
            get {
                lock (objLock) {
                    if (instance == null)
                        throw new ApplicationException("Instance is not initialized yet.");
                    return instance;
                }
            }
        }

        private const string indicesFolderName = "Indices";
        private const string sectorValueFileName = "SectorValue.csv";
        private const string IndustryValueFileName = "IndustryValue.csv";
        private const string indexSymbolFileName = "IndexSymbol_Index.csv";
        private const string stockSymbolChangeHistoryFileName = "StockSymbolChangeHistory.csv";
        private const string uncategorizedSymbolMetaFileName = "UncategorizedMapping.csv";
        private const string uncategorizedFolderName = "UncategorizedSymbols";
        private const string metadataFolderName = "METADATA";
        private const string downloadStatusFileName = "downloadStatus.csv";

        /// <summary>
        /// Holds an absolute path after construction, so later working-directory changes do not
        /// move the data tree.
        /// </summary>
        private string dataRootDir = string.Empty;

        private FolderStructureMapper(string dataRootDirectory) {
            validateDataRootDirectory(dataRootDirectory);
            // A relative root is resolved once, against the current directory at construction
            // time.
            dataRootDir = Path.GetFullPath(dataRootDirectory);
        }

        private static void validateDataRootDirectory(string dataRootDirectory) {
            //if directory doesn't exist, then create it
            if (!Directory.Exists(dataRootDirectory))
                Directory.CreateDirectory(dataRootDirectory);
        }

        /// <summary>
        /// Each helper below sanitises the symbol with GetSafeFileName and appends a fixed suffix.
        /// For example, symbol "A/B" becomes "A_B_Company.csv", because '/' is an invalid file-name
        /// character on every platform.
        /// </summary>
        private static string getStockCompanyFileName(string stockSymbol) {
            return GetSafeFileName(stockSymbol) + "_Company.csv";
        }
        private static string getSymbolFundamentalDataFileName(string stockSymbol) {
            return GetSafeFileName(stockSymbol) + "_FundamentalData.csv";
        }

        private static string getSymbolStockRatingDataFileName(string stockSymbol) {
            return GetSafeFileName(stockSymbol) + "_StockRating.csv";
        }

        private static string getDividendDataFileName(string stockSymbol) {
            return GetSafeFileName(stockSymbol) + "_Dividend.csv";
        }

        private static string getHistoricalDataFileName(string stockSymbol) {
            return GetSafeFileName(stockSymbol) + "_HistoricalData.csv";
        }

        private static string getRealTimeDataFileName(string stockSymbol) {
            return GetSafeFileName(stockSymbol) + "_RealTimeData.csv";
        }

        private static string getIndexValueFileName(string indexSymbol) {
            return GetSafeFileName(indexSymbol) + "_Value.csv";
        }

        private static string getIndexMembershipFileName(string indexSymbol) {
            return GetSafeFileName(indexSymbol) + "_Membership.csv";
        }

        public static string GetSafePathName(string pathNameWithoutPrefix) {
            // GetInvalidPathChars excludes directory separators and dots, so "a/b" or ".." pass
            // through unchanged. combineInsideFolder therefore checks the resolved result as well.
            var invalidPaths = Path.GetInvalidPathChars();
            foreach (var invalidPathChar in invalidPaths) {
                pathNameWithoutPrefix = pathNameWithoutPrefix.Replace(invalidPathChar, replacementForInvalidCharacters);
            }
            return pathNameWithoutPrefix;
        }

        public static string GetSafeFileName(string fileNameWithoutFolderName) {
            // Invalid file-name characters include the separators, so the result is a single path
            // segment. An empty string returns empty, and a null argument fails at Replace.
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var invalidFileNameChar in invalidFileNameChars) {
                fileNameWithoutFolderName = fileNameWithoutFolderName.Replace(invalidFileNameChar,
                                                                              replacementForInvalidCharacters);
            }
            return fileNameWithoutFolderName;
        }

        /// <summary>
        /// Returns the plain combination of baseFolder and the sanitised name, which stays relative
        /// if baseFolder was relative. Only the containment check uses absolute paths.
        /// </summary>
        private static string combineInsideFolder(string baseFolder, string name) {
            var combined = Path.Combine(baseFolder, GetSafePathName(name));
            // An empty or null baseFolder is checked against the current directory.
            var basePath = string.IsNullOrEmpty(baseFolder)
                               ? Directory.GetCurrentDirectory()
                               : Path.GetFullPath(baseFolder);
            // The trailing separator stops a sibling such as "/data/IndicesX" from passing as
            // inside "/data/Indices".
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                             ? basePath
                             : basePath + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, GetSafePathName(name)));
            // Trace: base "/data/Indices" with name "../x" resolves to "/data/x", which fails and
            // throws. An empty name resolves to "/data/Indices" with no trailing separator, so it
            // also throws. The comparison ignores case.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Name must stay inside folder " + baseFolder + ": " + name, "name");
            return combined;
        }

        /// <summary>
        /// Returns its argument unchanged, so callers can wrap a path and use the result directly.
        /// CreateDirectory also creates any missing parent folders.
        /// </summary>
        public static string MakeSureFolderExist(string folderName) {
            if (!Directory.Exists(folderName)) {
                Directory.CreateDirectory(folderName);
            }
            return folderName;
        }

        public string DataRootFolderName {
            get { return dataRootDir; }
        }

        public string GetSectorFolder(string sectorName) {
            return GetSectorFolder(dataRootDir, sectorName);
        }


        /// <summary>
        /// Needs no initialized instance; it works against whatever root is passed in.
        /// </summary>
        public static string GetSectorFolder(string dataRootFolder, string sectorName) {
            var directoryName = combineInsideFolder(dataRootFolder, sectorName);
            return MakeSureFolderExist(directoryName);
        }

        public string GetIndustryFolder(string sectorName, string industryName) {
            return GetIndustryFolder(dataRootDir, sectorName, industryName);
        }

        public static string GetIndustryFolder(string dataRootFolder, string sectorName, string industryName) {
            // The sector folder is created first, and that path becomes the base that the industry
            // name must stay inside.
            var directoryName = combineInsideFolder(GetSectorFolder(dataRootFolder, sectorName), industryName);
            return MakeSureFolderExist(directoryName);
        }

        public string GetStockSymbolFolder(string sectorName, string industryName, string stockSymbolName) {
            GetSafePathName(stockSymbolName);
            string directoryName = null;
            // Both sector and industry must be non-empty. Otherwise the symbol goes to the
            // uncategorized folder even if one of them is given: for example, sector "Tech" with
            // industry "" gives <root>/UncategorizedSymbols/<symbol>.
            if (!string.IsNullOrEmpty(industryName) && !string.IsNullOrEmpty(sectorName)) {
                var industryFolder = GetIndustryFolder(sectorName, industryName);
                directoryName = combineInsideFolder(industryFolder, stockSymbolName);
            } else {
                directoryName = GetUncategorizedSymbolDirectory(stockSymbolName);
            }
            return MakeSureFolderExist(directoryName);
        }

        /// <summary>
        /// These static builders only combine paths. They neither create stockFolder nor check that
        /// the symbol name stays inside it beyond file-name sanitising.
        /// </summary>
        public static string GetStockSymbolHistoricalFilePathName(string stockFolder, string symbolName) {
            return Path.Combine(stockFolder, getHistoricalDataFileName(symbolName));
        }

        /// <summary>
        /// Unlike the static overload, this creates the whole sector, industry and symbol folder
        /// chain as a side effect.
        /// </summary>
        public string GetStockSymbolHistoricalFilePathName(string sectorName, string industryName,
                                                           string stockSymbolName) {
            return Path.Combine(GetStockSymbolFolder(sectorName, industryName, stockSymbolName),
                                getHistoricalDataFileName(stockSymbolName));
        }

        public static string GetStockCompanyFilePathName(string stockFolder, string symbolName) {
            return Path.Combine(stockFolder, getStockCompanyFileName(symbolName));
        }

        public static string GetSymbolFundamentalDataFilePathName(string stockFolder, string symbolName) {
            return Path.Combine(stockFolder, getSymbolFundamentalDataFileName(symbolName));
        }

        public static string GetSymbolStockRatingDataFilePathName(string stockFolder, string symbolName) {
            return Path.Combine(stockFolder, getSymbolStockRatingDataFileName(symbolName));
        }

        public static string GetDividendDataFilePathName(string stockFolder, string symbolName) {
            return Path.Combine(stockFolder, getDividendDataFileName(symbolName));
        }

        public static string GetRealTimeDataFilePathName(string stockFolder, string symbolName) {
            return Path.Combine(stockFolder, getRealTimeDataFileName(symbolName));
        }

        /// <summary>
        /// Gives &lt;root&gt;/Indices/&lt;symbol&gt;/&lt;symbol&gt;_Value.csv. The folder name and
        /// the file name are sanitised separately, so they can differ for the same symbol.
        /// </summary>
        public string GetIndexValueFilePathName(string indexSymbol) {
            return Path.Combine(GetIndexSymbolFolder(indexSymbol), getIndexValueFileName(indexSymbol));
        }

        public string GetIndexMembershipFilePathName(string indexSymbol) {
            return Path.Combine(GetIndexSymbolFolder(indexSymbol), getIndexMembershipFileName(indexSymbol));
        }

        /// <summary>
        /// Each metadata path property reads MetadataFolderName, so the METADATA folder is ensured
        /// on every read. The file itself is not created.
        /// </summary>
        public string SectorValueFilePathName {
            get { return Path.Combine(MetadataFolderName, sectorValueFileName); }
        }

        public string IndustryValueFilePathName {
            get { return Path.Combine(MetadataFolderName, IndustryValueFileName); }
        }

        public string IndexSymbolFilePathName {
            get { return Path.Combine(MetadataFolderName, indexSymbolFileName); }
        }

        public string StockSymbolChangeHistoryFilePathName {
            get { return Path.Combine(MetadataFolderName, stockSymbolChangeHistoryFileName); }
        }

        public string GetIndexSymbolFolder(string indexSymbol) {
            // IndicesFolderName is re-evaluated and its folder ensured on every call. Symbols such
            // as "../x" are rejected here rather than escaping the Indices folder.
            var directory = combineInsideFolder(this.IndicesFolderName, indexSymbol);
            return MakeSureFolderExist(directory);
        }

        public string IndicesFolderName {
            get { return MakeSureFolderExist(Path.Combine(dataRootDir, indicesFolderName)); }
        }

        public string GetUncategorizedSymbolDirectory(string symbol) {
            // Symbol folders here sit directly under <root>/UncategorizedSymbols, with no sector
            // or industry level.
            var directory = combineInsideFolder(UnCategorizedSymbolFolderName, symbol);
            return MakeSureFolderExist(directory);
        }

        public string UnCategorizedSymbolFolderName {
            get { return MakeSureFolderExist(Path.Combine(dataRootDir, uncategorizedFolderName)); }
        }

        public string MetadataFolderName {
            get { return MakeSureFolderExist(Path.Combine(dataRootDir, metadataFolderName)); }
        }

        public string DownloadStatusFolderName {
            // Download status shares the METADATA folder, so its file lands at
            // <root>/METADATA/downloadStatus.csv.
            get { return MetadataFolderName; }
        }

        public string DownloadStatusFolderFileName {
            get { return Path.Combine(DownloadStatusFolderName, downloadStatusFileName); }
        }
    }
}
