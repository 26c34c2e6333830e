/*
 * Copies the stored historical files of watch-list symbols into one folder per watch list under an
 * export folder. Both public entry points create the export folder, fetch the index list once from
 * the time-series manager and hand each watch list to a shared private routine. That routine finds
 * each symbol's source folder, using the index folder for index names and sector and industry for
 * other symbols. It then copies each file, replacing any earlier copy.
 */
using System;
using System.Collections.Generic;
using Managers;
using QuantFramework.Common;
using System.IO;
using Index = Managers.Index;

namespace DataAquisition.DataDownloaders
{
    class WatchListDataAccessObject
    {
        /// <summary>
        /// If the manager returns no sector or no industry, the symbol is looked up with null for
        /// both names instead.
        /// </summary>
        private static string getSymbolFolderBySymbolName(ITimeSeriesManager timeSeriesManager, string symbolName)
        {
            Sector sector = null;
            Industry industry = null;

            timeSeriesManager.GetSectorIndustryForSymbol(symbolName, out sector, out industry);
            string symbolFolder = null;
            if (sector != null && industry != null)
            {
                symbolFolder = FolderStructureMapper.Instance.GetStockSymbolFolder(sector.Name, industry.Name, symbolName);
            }
            else
            {
                symbolFolder = FolderStructureMapper.Instance.GetStockSymbolFolder(null, null, symbolName);
            }

            return symbolFolder;
        }

        /// <summary>
        /// Returns without doing anything for a null or empty watch list. SymbolNames itself must
        /// not be null.
        /// </summary>
        public static void ExportWatchListToFolder(WatchList watchList, string exportFolder, ITimeSeriesManager timeSeriesManager)
        {
            if (watchList == null || watchList.SymbolNames.Length == 0)
                return;

            FolderStructureMapper.MakeSureFolderExist(exportFolder);
            var indices = timeSeriesManager.GetIndices();
            exportWatchListToFolder(watchList, exportFolder, timeSeriesManager, indices);
        }

        private static void exportWatchListToFolder(WatchList watchList, string exportFolder, ITimeSeriesManager timeSeriesManager, List<Index> indices)
        {
            // The subfolder name comes from the watch list name passed through GetSafePathName,
            // and it is created if missing.
            var watchListFolderPathName = FolderStructureMapper.MakeSureFolderExist(Path.Combine(exportFolder, FolderStructureMapper.GetSafePathName(watchList.WatchListName)));

            foreach (var symbol in watchList.SymbolNames)
            {
                string symbolFolder = null;
                if (symbolIsIndex(symbol, indices))
                {
                    symbolFolder = FolderStructureMapper.Instance.GetIndexSymbolFolder(symbol);
                }
                else
                {
                    symbolFolder = getSymbolFolderBySymbolName(timeSeriesManager, symbol);
                }
                // Index symbols also get their file path through the stock-file helper, using the
                // index folder.
                var sourcePathName = FolderStructureMapper.GetStockSymbolHistoricalFilePathName(symbolFolder, symbol);
                var destPathName = Path.Combine(watchListFolderPathName, FolderStructureMapper.GetSafeFileName(symbol) + ".csv");
                // A symbol with no stored historical file is skipped silently. Existing
                // destination files are overwritten.
                if (File.Exists(sourcePathName))
                {
                    File.Copy(sourcePathName, destPathName, true);
                }
            }
        }


        public static void ExportWatchListsToFolder(IList<WatchList> watchLists, string exportFolder, ITimeSeriesManager timeSeriesManager)
        {
            if (watchLists == null || watchLists.Count == 0)
                return;

            FolderStructureMapper.MakeSureFolderExist(exportFolder);

            // The indices are fetched once and shared by every watch list, rather than once per
            // list.
            var indices = timeSeriesManager.GetIndices();

            foreach (var watchList in watchLists)
            {
                exportWatchListToFolder(watchList, exportFolder, timeSeriesManager, indices);
            }

        }


        /// <summary>
        /// Linear scan comparing upper-cased names, so "spx" matches an index named "SPX". Returns
        /// false for an empty list.
        /// </summary>
        protected static bool symbolIsIndex(string symbol, List<Index> indices)
        {
            bool isIndex = false;
            foreach (Index indx in indices)
            {
                if (indx.Name.ToUpper() == symbol.ToUpper())
                {
                    isIndex = true;
                    break;
                }
            }
            return isIndex;
        }


    }
}
