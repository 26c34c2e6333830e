/*
 * End-to-end tests of the download services, each run inside a temporary folder that becomes the
 * current directory. Program builds the status store, the persistence layer and the three
 * services. Run blocks until the success, failure or cancel callback fires. Progress reports are
 * gathered under a lock and read back through ProgressOf, because they can land after the final
 * callback. Stored data is checked by comparing the dates kept for a symbol with the first column
 * of the CSV files in the fixture's data folder, and by re-reading the persisted status file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DataAquisition.Common.Utilities;
using DataAquisition.DataDownloaders;
using Managers;
using QuantFramework.Common;
using Xunit;

namespace SimpleDownloader.Tests
{
    /// <summary>
    /// The parts joined as winToy.RefreshConfiguration joins them, in a temp folder that is the current folder.
    /// </summary>
    public sealed class Program : IDisposable
    {
        /// <summary>
        /// A field initializer, so it is read before the constructor changes folders; Dispose
        /// restores it.
        /// </summary>
        private readonly string previousFolder = Directory.GetCurrentDirectory();
        public readonly TestFolder Folder = new TestFolder();
        public readonly XmlLogger Logger;
        /// <summary>
        /// Not readonly: RefreshConfiguration replaces all of these, so a test that kept an older
        /// reference still holds the objects built before the refresh.
        /// </summary>
        public DownloadStatusData StatusDao;
        public FileSystemTimeSeriesManager DataAccessLayer;
        public FileSystemDataPersistenceLayer Persistence;
        public IndexDataAquisitionService IndexDownloader;
        public StockSymbolDataAquisitionService StockDownloader;
        public MetaDataAquisitionService MetaDataDownloader;
        /// <summary>
        /// Filled from pool threads by the progress callback in Run, so every read or write locks
        /// the list itself.
        /// </summary>
        public readonly List<DataAqusitionProgressChangeEventArgs> Progress = new List<DataAqusitionProgressChangeEventArgs>();

        public Program()
        {
            // Made current first, because the manager below is built with "." as its folder and
            // the metadata test deletes a mapping file by its bare relative name.
            Directory.SetCurrentDirectory(Folder.Path);
            Folder.Write(FileSystemTimeSeriesManager.SectorIndustryCompanyMapping, FileSystemTimeSeriesManagerTests.SectorMapping);
            Folder.Write(FileSystemTimeSeriesManager.IndexCompanyMapping, FileSystemTimeSeriesManagerTests.IndexMapping);
            // Stopped in Dispose before the folder holding log.xml is deleted.
            Logger = new XmlLogger(Path.Combine(Folder.Path, "log.xml"));
            RefreshConfiguration();
        }

        public void RefreshConfiguration()
        {
            // Points the static mapper at AllStocks under the temp folder; the status store, the
            // data root and the path that StoredStatus reads all come from it, so this call must
            // come first.
            FolderStructureMapper.InitRootFolder(Path.Combine(Folder.Path, "AllStocks"));
            // The cast gives tests the concrete store; the status file lives under the mapper's
            // root set just above.
            StatusDao = (DownloadStatusData)DownloadStatusDaoFactory.GetDownloadStatusDao();
            string stockDataDirectory = FolderStructureMapper.Instance.DataRootFolderName;
            // "." resolves to the temp folder only because the constructor made it current.
            DataAccessLayer = new FileSystemTimeSeriesManager(stockDataDirectory, ".", StatusDao);
            Persistence = new FileSystemDataPersistenceLayer(stockDataDirectory, DataAccessLayer);
            // One downloader instance is shared by all three services.
            var yahoo = new YahooDataDownloader();
            // winToy keeps the default of 10 pool threads; under Mono a blocking HttpWebRequest needs pool threads
            // of its own to complete, so 10 can starve, and the tests take the most the services allow
            int threads = DataAquisitionServiceBase.MaximuNumberOfThreads;
            IndexDownloader = new IndexDataAquisitionService(yahoo, Persistence, DataAccessLayer, StatusDao, threads) { XmlLogger = Logger };
            StockDownloader = new StockSymbolDataAquisitionService(yahoo, Persistence, DataAccessLayer, StatusDao, threads) { XmlLogger = Logger };
            MetaDataDownloader = new MetaDataAquisitionService(yahoo, Persistence, threads) { XmlLogger = Logger };
        }

        public string WatchListFolder
        {
            get { return Path.Combine(Folder.Path, "WatchLists"); }
        }

        /// <summary>
        /// Starts a download and waits for its callback; returns "success: ...", "cancelled: ..." or "failed: ...".
        /// </summary>
        public string Run(Func<Action<DataAqusitionProgressChangeEventArgs>, Action<string>, Action<Exception>, Action<string>, string> start, Action<string> afterStart = null)
        {
            // Written on the callback's thread and read only after WaitOne returns, so the event
            // orders the write before the read.
            string outcome = null;
            var done = new ManualResetEvent(false);
            // as in a plain program: xunit's context would wait for the operations that the services never complete
            SynchronizationContext.SetSynchronizationContext(null);
            // start receives the progress, success, failure and cancel callbacks in that order and
            // returns a task ID, which is handed to afterStart, for example to cancel the task.
            string taskID = start(p => { lock (Progress) Progress.Add(p); },
                m => { outcome = "success: " + m; done.Set(); },
                e => { outcome = "failed: " + e; done.Set(); },
                m => { outcome = "cancelled: " + m; done.Set(); });
            if (afterStart != null)
                afterStart(taskID);
            // Fails the test after 60 seconds instead of hanging; outcome would still be null
            // then, but the assert throws before it is returned.
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "no callback in time");
            return outcome;
        }

        /// <summary>
        /// The progress reports posted so far, once the given number has arrived or a time limit passed:
        /// the services post them to the thread pool apart from the final callback, which may come first.
        /// </summary>
        public List<DataAqusitionProgressChangeEventArgs> ProgressOf(int expectedCount)
        {
            // The false that SpinUntil returns on timeout is ignored, so a short list is returned
            // and the caller's assertion reports it: ProgressOf(5) with four reports gives back
            // those four after 10 seconds.
            SpinWait.SpinUntil(() => { lock (Progress) return Progress.Count >= expectedCount; }, TimeSpan.FromSeconds(10));
            lock (Progress)
                return Progress.ToList();
        }

        public DownloadStatus StoredStatus(string symbol)
        {
            // Builds a fresh store from the status file, so the result shows what was persisted,
            // not the in-memory StatusDao; it is null for a symbol with no entry.
            return new DownloadStatusData(FolderStructureMapper.Instance.DownloadStatusFolderFileName).Get(symbol);
        }

        public void Dispose()
        {
            // The current folder is set back before the temp folder is deleted, since a folder in
            // use as the current directory may not be removable.
            Logger.Stop();
            Directory.SetCurrentDirectory(previousFolder);
            Folder.Dispose();
        }
    }

    /// <summary>
    /// Sharing the collection gives these tests the fixture's proxy, and xunit does not run tests
    /// of one collection in parallel, which matters because the current directory is process-wide.
    /// </summary>
    [Collection("StandIn")]
    public class DownloadServiceTests
    {
        private static string[] dataDays(string symbol)
        {
            // Skips the header line and keeps the first field of each row, read from the same data
            // folder the fixture's site is built from.
            return File.ReadAllLines(Path.Combine(StandInFixture.DataFolder, "bars", symbol + ".csv")).Skip(1).Select(l => l.Split(',')[0]).ToArray();
        }

        private static string[] storedDays(Program program, string symbol)
        {
            // Formatted as yyyy-MM-dd so the arrays compare with the CSV dates as strings; a CSV
            // written in another date format would not match.
            return program.DataAccessLayer.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequency.Daily, symbol)
                .DataArray.Select(b => b.Time.ToString("yyyy-MM-dd")).ToArray();
        }

        [Fact]
        public void WatchListDownloadStoresExportsAndPersistsStatus()
        {
            using (var program = new Program())
            {
                // The watch list name becomes a subfolder of WatchListFolder, as the export checks
                // below show.
                var watchLists = new List<WatchList> { new WatchList { WatchListName = "Mine.txt", SymbolNames = new[] { "AAPL", "^DJI" } } };

                string outcome = program.Run((p, s, f, c) => program.StockDownloader.AquireWatchListDataAsync(watchLists, program.WatchListFolder, true, true, p, s, f, c));

                Assert.StartsWith("success", outcome);
                // Sorted because the two symbols are downloaded on separate threads and report in
                // either order; ProgressOf(2) waits for both.
                Assert.Equal(new[] { "AAPL", "^DJI" }, program.ProgressOf(2).Select(p => p.SymbolDownloadStatus.Symbol).OrderBy(s => s, StringComparer.Ordinal));
                Assert.Equal(dataDays("AAPL"), storedDays(program, "AAPL"));
                Assert.Equal(dataDays("^DJI"), storedDays(program, "^DJI"));
                // The Technology/Personal Computers path comes from the sector mapping written in
                // Program's constructor.
                Assert.True(File.Exists(Path.Combine(program.Folder.Path, "AllStocks", "Technology", "Personal Computers", "AAPL", "AAPL_Dividend.csv")));
                Assert.True(File.Exists(Path.Combine(program.WatchListFolder, "Mine.txt", "AAPL.csv")));
                Assert.True(File.Exists(Path.Combine(program.WatchListFolder, "Mine.txt", "^DJI.csv")));

                var status = program.StoredStatus("AAPL");
                Assert.Equal(DownloadCompletionStatus.Success, status.LastQuoteDownloadStatus);
                Assert.Equal(DownloadCompletionStatus.Success, status.LastDividendDowloadStatus);
                Assert.Equal(DateTime.Parse(dataDays("AAPL").First()), status.FirstDayInHistory);
                Assert.Equal(DateTime.Parse(dataDays("AAPL").Last()), status.LastDayInHistory);

                // The 20-year window must cover every date in the CSV for DataSize to equal its
                // row count.
                var stock = new StockInstrument(program.DataAccessLayer, "AAPL", DateTime.Now.AddYears(-20), DateTime.Now, TimeSeriesFrequency.Daily);
                Assert.Equal(dataDays("AAPL").Length, stock.HistoricalQuotes.DataSize);
                // EndDate of a symbol is taken from the stored status.
                Assert.Equal(status.LastDayInHistory, program.DataAccessLayer.GetSymbolsFromDelimitedString("AAPL")[0].EndDate);
            }
        }

        [Fact]
        public void AllStocksOfTheMappingAndASymbolList()
        {
            using (var program = new Program())
            {
                // With the second flag false, JPM's dividend status ends up Cancelled, as the
                // assertion after the loop checks.
                Assert.StartsWith("success", program.Run((p, s, f, c) => program.StockDownloader.AquireAllStockDataAsync(true, false, p, s, f, c)));
                foreach (string symbol in new[] { "AAPL", "MSFT", "JPM" })
                    Assert.Equal(dataDays(symbol), storedDays(program, symbol));
                Assert.Equal(DownloadCompletionStatus.Cancelled, program.StoredStatus("JPM").LastDividendDowloadStatus);

                // ORCL is not in the mapping: stored as uncategorized
                Assert.StartsWith("success", program.Run((p, s, f, c) => program.StockDownloader.AquireSymbolDataAsync(new[] { "ORCL" }, true, true, p, s, f, c)));
                Assert.Equal(dataDays("ORCL"), storedDays(program, "ORCL"));
                // A symbol absent from the mapping is put under UncategorizedSymbols.
                Assert.Equal(Path.Combine(program.Folder.Path, "AllStocks", "UncategorizedSymbols", "ORCL"), program.DataAccessLayer.GetPathForSymbol("ORCL"));
            }
        }

        [Fact]
        public void AllIndicesWithTheirMembers()
        {
            using (var program = new Program())
            {
                // The mapping has two indices and three member stocks, so 2 + 3 = 5 progress
                // reports are expected below.
                Assert.StartsWith("success", program.Run((p, s, f, c) => program.IndexDownloader.AquireAllIndicesDataAsync(true, false, p, s, f, c)));

                Assert.Equal(dataDays("^IXIC"), storedDays(program, "^IXIC"));
                Assert.Equal(dataDays("JPM"), storedDays(program, "JPM"));
                Assert.True(program.DataAccessLayer.GetIndices().All(i => i.HasHistoricalData));
                Assert.Equal(5, program.ProgressOf(5).Count);
            }
        }

        [Fact]
        public void MetadataRefreshRewritesTheMappingFiles()
        {
            using (var program = new Program())
            {
                // The synchronous call writes the mapping files; RefreshConfiguration rebuilds the
                // manager so the assertions see the rewritten files, now with three indices
                // instead of two.
                Assert.True(program.MetaDataDownloader.DownloadAndPersistMetaData());
                program.RefreshConfiguration();
                Assert.Equal(new[] { "Technology", "Financial" }, program.DataAccessLayer.GetSectors().Select(s => s.Name));
                Assert.Equal(new[] { "^DJI", "^IXIC", "^GSPC" }, program.DataAccessLayer.GetIndices().Select(i => i.Name));

                // This bare name resolves inside the temp folder because that is the current
                // directory.
                File.Delete(FileSystemTimeSeriesManager.IndexCompanyMapping);
                // This call takes no progress callback, so the p that Run supplies goes unused.
                Assert.StartsWith("success", program.Run((p, s, f, c) => program.MetaDataDownloader.AquireAllMetaDataAsync(s, f, c)));
                program.RefreshConfiguration();
                Assert.Equal(new[] { "AAPL", "DELL", "JPM", "MSFT", "ORCL" }, program.DataAccessLayer.GetSymbolNamessForIndex("^GSPC"));
                Assert.Equal("Dell Technologies Inc.", program.DataAccessLayer.GetSymbolsForIndustry("Personal Computers")[1].CompanyName);
            }
        }

        [Fact]
        public void SecondDownloadAppendsOnlyTheLaterDays()
        {
            using (var program = new Program())
            {
                // Twenty bars are fetched through the proxy and stored with their range in the
                // status, so the service starts from an existing history; the MSFT CSV needs at
                // least 20 rows for firstPart[19].
                var firstPart = new YahooDataDownloader().GetStockHistoricalEndOfDayQuotes("MSFT").Take(20).ToArray();
                program.Persistence.PersistStockHistoricalEndOfDayQuotes("MSFT", firstPart);
                program.StatusDao.Update(new DownloadStatus { Symbol = "MSFT", FirstDayInHistory = firstPart[0].Time, LastDayInHistory = firstPart[19].Time });

                Assert.StartsWith("success", program.Run((p, s, f, c) => program.StockDownloader.AquireSymbolDataAsync(new[] { "MSFT" }, true, false, p, s, f, c)));

                Assert.Equal(dataDays("MSFT"), storedDays(program, "MSFT"));
                // The first day stays that of the pre-stored part, so the second download only
                // appended.
                Assert.Equal(firstPart[0].Time, program.StoredStatus("MSFT").FirstDayInHistory);

                // bars already stored are not written again, also while a reader that shares the file has it open
                using (new FileStream(program.DataAccessLayer.GetSymbolFile("MSFT"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    program.Persistence.PersistStockHistoricalEndOfDayQuotes("MSFT", firstPart);
                // An unchanged set of days shows that the re-persisted bars were not duplicated.
                Assert.Equal(dataDays("MSFT"), storedDays(program, "MSFT"));
            }
        }

        [Fact]
        public void CancelEndsInTheCancelledCallbackWithStatusPersisted()
        {
            using (var program = new Program())
            {
                // Deleted so that its presence afterwards shows that the cancel path wrote the
                // status file.
                File.Delete(FolderStructureMapper.Instance.DownloadStatusFolderFileName);
                // CancelAllTasks is called right after start returns the task ID.
                string outcome = program.Run((p, s, f, c) => program.StockDownloader.AquireAllStockDataAsync(true, true, p, s, f, c),
                    taskID => program.StockDownloader.CancelAllTasks());

                Assert.StartsWith("cancelled", outcome);
                Assert.True(File.Exists(FolderStructureMapper.Instance.DownloadStatusFolderFileName));
            }
        }

        [Fact]
        public void SkipsWhatNeedsNoDownloadAndMarksFailedDownloads()
        {
            using (var program = new Program())
            {
                // Marks AAPL as current for both quotes and dividends, so no AAPL data is fetched
                // and its time series stays null.
                program.StatusDao.Update(new DownloadStatus { Symbol = "AAPL", LastDayInHistory = DateTime.Now, LastSuccessfulDividendDownloadTime = DateTime.Now });

                Assert.StartsWith("success", program.Run((p, s, f, c) => program.StockDownloader.AquireSymbolDataAsync(new[] { "AAPL", "ABCD.OB", "ZZZZ" }, true, true, p, s, f, c)));

                Assert.Null(program.DataAccessLayer.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequency.Daily, "AAPL"));
                // ABCD.OB is reported as skipped and gets no stored status, while ZZZZ is stored
                // with a failed quote download.
                Assert.Contains(program.ProgressOf(2), p => p.SymbolDownloadStatus.Symbol == "ABCD.OB" && p.Message.Contains("skipped"));
                Assert.Null(program.StoredStatus("ABCD.OB"));
                Assert.Equal(DownloadCompletionStatus.Fail, program.StoredStatus("ZZZZ").LastQuoteDownloadStatus);
                // With both flags false the call throws at once, before any of the null callbacks
                // would be used.
                Assert.Throws<ArgumentException>(() => program.StockDownloader.AquireSymbolDataAsync(new[] { "AAPL" }, false, false, null, null, null, null));
            }
        }
    }
}
