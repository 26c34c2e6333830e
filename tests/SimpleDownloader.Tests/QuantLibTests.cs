/*
 * Unit tests of the download status store, the file-system time series manager and the platform
 * CSV reader, each working in its own TestFolder. The status tests run the factory on a fresh
 * root, round-trip one record through Persist and a second factory call, and check that a
 * malformed line is refused. The manager tests build a root holding two mapping files, a status
 * store and two history files placed by FolderStructureMapper, then read sectors, indices, symbols
 * and bars back. The mapping texts are also written by DownloadServiceTests' Program.
 */
using System;
using System.IO;
using System.Linq;
using DataAquisition.DataDownloaders;
using Managers;
using QuantFramework.Common;
using Xunit;

namespace SimpleDownloader.Tests
{
    public class DownloadStatusStoreTests
    {
        [Fact]
        public void FactoryCreatesStatusFileAndUpdatesPersistAndReload()
        {
            using (var folder = new TestFolder())
            {
                // The factory creates the status file as METADATA/downloadStatus.csv under this
                // root.
                FolderStructureMapper.InitRootFolder(folder.Path);
                string statusFile = Path.Combine(folder.Path, "METADATA", "downloadStatus.csv");

                var dao = DownloadStatusDaoFactory.GetDownloadStatusDao();
                Assert.True(File.Exists(statusFile));

                var status = new DownloadStatus
                {
                    Symbol = "aapl",
                    FirstDayInHistory = new DateTime(2026, 10, 1),
                    LastDayInHistory = new DateTime(2026, 12, 9),
                    LastQuoteDownloadStatus = DownloadCompletionStatus.Success,
                    LastDividendDowloadStatus = DownloadCompletionStatus.NoData
                };
                dao.Update(status);
                dao.Persist();

                // A second factory call reloads from the persisted file rather than reusing the
                // first store.
                var reloaded = (DownloadStatusData)DownloadStatusDaoFactory.GetDownloadStatusDao();
                Assert.Equal(1, reloaded.Count);
                Assert.Equal(status, reloaded.Get("AAPL"));
                // A copy, so status stays as persisted; changing only LastDayInHistory breaks
                // equality, which shows that DownloadStatus compares by its values.
                var older = status.Copy();
                older.LastDayInHistory = new DateTime(2026, 12, 8);
                Assert.NotEqual(older, reloaded.Get("AAPL"));
                Assert.Null(reloaded.Get("MSFT"));
            }
        }

        [Fact]
        public void CorruptedStatusLineIsRefused()
        {
            using (var folder = new TestFolder())
            {
                // A line with only three fields makes the constructor throw.
                string file = folder.Write("downloadStatus.csv", "AAPL,1,2\n");
                Assert.Throws<InvalidOperationException>(() => new DownloadStatusData(file));
            }
        }
    }

    public class FileSystemTimeSeriesManagerTests
    {
        /// <summary>
        /// JPM's company name is quoted because it contains commas, and it is read back whole.
        /// </summary>
        internal const string SectorMapping =
            "StockSymbol,CompanyName,Industry,Sector\n" +
            "AAPL,Apple Inc.,Personal Computers,Technology\n" +
            "MSFT,Microsoft Corporation,Application Software,Technology\n" +
            "JPM,\"JPMorgan Chase & Co., Inc.\",Money Center Banks,Financial\n";

        /// <summary>
        /// ^DJI has two rows, so it gets two members.
        /// </summary>
        internal const string IndexMapping =
            "IndexSymbol,IndexName,StockSymbol\n" +
            "^DJI,Dow Jones Industrial Average,AAPL\n" +
            "^DJI,Dow Jones Industrial Average,JPM\n" +
            "^IXIC,NASDAQ Composite,MSFT\n";

        private const string AaplHistory =
            "Symbol,Date,Open,High,Low,Close,Volume,Adj Close\n" +
            "AAPL,\"2026-12-08\",10,12,9,11,1000,10.9\n" +
            "AAPL,\"2026-12-09\",11,13,10,12.5,2000,12.4\n";

        private FileSystemTimeSeriesManager createManager(TestFolder folder)
        {
            // The status store created next lives under this root.
            FolderStructureMapper.InitRootFolder(Path.Combine(folder.Path, "AllStocks"));
            var status = (DownloadStatusData)DownloadStatusDaoFactory.GetDownloadStatusDao();
            // The ^DJI entry supplies the index's StartDate and EndDate checked later; ^IXIC gets
            // no entry.
            status.Update(new DownloadStatus { Symbol = "^DJI", FirstDayInHistory = new DateTime(2026, 11, 2), LastDayInHistory = new DateTime(2026, 12, 9) });
            // LastDayInDividend being set is what makes HasDividenData true for AAPL.
            status.Update(new DownloadStatus { Symbol = "AAPL", FirstDayInHistory = new DateTime(2026, 12, 8), LastDayInHistory = new DateTime(2026, 12, 9), LastDayInDividend = new DateTime(2026, 11, 7) });

            folder.Write(FileSystemTimeSeriesManager.SectorIndustryCompanyMapping, SectorMapping);
            folder.Write(FileSystemTimeSeriesManager.IndexCompanyMapping, IndexMapping);
            File.WriteAllText(FolderStructureMapper.Instance.GetStockSymbolHistoricalFilePathName("Technology", "Personal Computers", "AAPL"), AaplHistory);
            // The index file goes to the index's own folder through the static overload, reusing
            // the AAPL text with the symbol replaced.
            File.WriteAllText(FolderStructureMapper.GetStockSymbolHistoricalFilePathName(FolderStructureMapper.Instance.GetIndexSymbolFolder("^DJI"), "^DJI"), AaplHistory.Replace("AAPL", "^DJI"));

            // The folder path is passed here where Program passes "."; both name the temp folder.
            return new FileSystemTimeSeriesManager(FolderStructureMapper.Instance.DataRootFolderName, folder.Path, status);
        }

        [Fact]
        public void ListsIndicesSectorsIndustriesAndSymbolsOfTheMapping()
        {
            using (var folder = new TestFolder())
            {
                var manager = createManager(folder);

                var indices = manager.GetIndices();
                // Indices come in mapping-file order; ^IXIC has no status entry, so it reports no
                // historical data.
                Assert.Equal(new[] { "^DJI", "^IXIC" }, indices.Select(i => i.Name));
                Assert.True(indices[0].HasHistoricalData);
                Assert.Equal(new DateTime(2026, 11, 2), indices[0].StartDate);
                Assert.Equal(new DateTime(2026, 12, 9), indices[0].EndDate);
                Assert.False(indices[1].HasHistoricalData);

                Assert.Equal(new[] { "Technology", "Financial" }, manager.GetSectors().Select(s => s.Name));
                Assert.Equal(new[] { "Personal Computers", "Application Software" }, manager.GetIndustriesForSector("Technology").Select(i => i.Name));
                Assert.Equal(new[] { "AAPL", "JPM" }, manager.GetSymbolNamessForIndex("^DJI"));

                var jpm = manager.GetSymbolsForIndustry("Money Center Banks").Single();
                Assert.Equal("JPMorgan Chase & Co., Inc.", jpm.CompanyName);

                // XYZ is not in the mapping, so it comes back with an empty company name and a
                // null StartDate.
                var symbols = manager.GetSymbolsFromDelimitedString("AAPL,XYZ");
                Assert.Equal(new DateTime(2026, 12, 9), symbols[0].EndDate);
                Assert.True(symbols[0].HasDividenData);
                Assert.False(symbols[0].HasFundamendatalData);
                Assert.Equal("", symbols[1].CompanyName);
                Assert.Null(symbols[1].StartDate);
                // Line breaks and commas both separate names, and the empty entry after the
                // trailing comma is dropped.
                Assert.Equal(new[] { "AAPL", "MSFT" }, manager.GetSymbolsFromDelimitedString("AAPL\r\nMSFT,\r\n").Select(s => s.Name));

                Sector sector;
                Industry industry;
                manager.GetSectorIndustryForSymbol("MSFT", out sector, out industry);
                Assert.Equal("Application Software", industry.Name);
                manager.GetSectorIndustryForSymbol("XYZ", out sector, out industry);
                Assert.Null(sector);
            }
        }

        [Fact]
        public void ReadsHistoricalFilesWhereTheFolderMapperPutsThem()
        {
            using (var folder = new TestFolder())
            {
                var manager = createManager(folder);

                var bars = manager.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequency.Daily, "AAPL");
                Assert.Equal(2, bars.DataSize);
                Assert.Equal(new DateTime(2026, 12, 9), bars.DataArray[1].Time);
                Assert.Equal(12.5, bars.DataArray[1].Close);
                Assert.Equal(12.4, bars.DataArray[1].Adj_Close);
                // Volume is unsigned, hence the 2000u literal.
                Assert.Equal(2000u, bars.DataArray[1].Volume);

                Assert.Equal(2, manager.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequency.Daily, "^DJI").DataSize);
                // MSFT is mapped but has no history file, so no series is returned.
                Assert.Null(manager.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequency.Daily, "MSFT"));
                // A symbol absent from the mapping resolves under the uncategorized folder.
                Assert.Equal(Path.Combine(FolderStructureMapper.Instance.UnCategorizedSymbolFolderName, "XYZ"), manager.GetPathForSymbol("XYZ"));
                Assert.Equal(new DateTime(2026, 12, 8), manager.GetTimeInterval("AAPL").StartTime);

                // The 20-year window covers both bars of the file.
                var stock = new StockInstrument(manager, "AAPL", DateTime.Now.AddYears(-20), DateTime.Now, TimeSeriesFrequency.Daily);
                Assert.True(stock.IsQuotePopulated);
                Assert.Equal(11, stock.StockDataInstances[0].Bar.Close);
                Assert.Same(stock, stock.StockDataInstances[1].StockInstrument);
            }
        }
    }

    public class PlatformTimeSeriesManagerTests
    {
        [Fact]
        public void ReadsLocalCsvInBothDateOrders()
        {
            using (var folder = new TestFolder())
            {
                // The second row uses month/day/year and has no Adj Close, so both date orders and
                // the shorter row are read.
                string file = folder.Write("quotes.csv",
                    "Date,Open,High,Low,Close,Volume,Adj Close\n" +
                    "2026-12-01,10,12,9,11,250000,10.8\n" +
                    "12/02/2026,11,13,10,12,500000\n");

                var series = PlatformTimeSeriesManager.InitHistoricalQuotesFromCSVFile(file);

                Assert.Equal(2, series.DataSize);
                Assert.Equal(new DateTime(2026, 12, 1), series.StartTime);
                Assert.Equal(new DateTime(2026, 12, 2), series.EndTime);
                // Volume is read in thousands: 250000 in the file becomes 250.
                Assert.Equal(250u, series.DataArray[0].Volume);
                Assert.Equal(10.8, series.DataArray[0].Adj_Close);
                Assert.Equal(12, series.DataArray[1].Close);
            }
        }
    }
}
