using DataAquisition.Common;
using DataAquisition.Common.Utilities;
using DataAquisition.DataDownloaders;
using Managers;
using QuantFramework.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Index = Managers.Index;

namespace DataAquisition.DataDownloaders
{
    #region DataAquisitionService
    /// <summary>
    /// Each Aquire method starts its worker on a background thread and returns the task ID at once.
    /// The outcome arrives through exactly one of the success, cancelled or failed callbacks,
    /// posted through the operation's context.
    /// </summary>
    public class StockSymbolDataAquisitionService : SymbolDataAquisitionServiceBase
    {
        #region constructors
        public StockSymbolDataAquisitionService(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, ITimeSeriesManager timeSeriesManager, IDownloadStatusDataAccessObject downloadStatusDao, int numberOfThreads)
            : base(dataDownloader, dataPersister, timeSeriesManager, downloadStatusDao, numberOfThreads)
        { }

        public StockSymbolDataAquisitionService(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, ITimeSeriesManager timeSeriesManager, IDownloadStatusDataAccessObject downloadStatusDao)
            : base(dataDownloader, dataPersister, timeSeriesManager, downloadStatusDao)
        { }
        #endregion

        #region aquire all stock data asynchronously
        public virtual string AquireAllStockDataAsync(bool downloadQuote, bool downloadDividend, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled)
        {
            // check for xxx download - we can't download nothing!
            checkParameters(downloadQuote, downloadDividend);

            // This ID is the key for IsTaskActive, CancelTask and the progress entry.
            string taskID = taskHelper.StartNewTask();

            // set current task total to a temporary number
            InitTaskPercentage(taskID, 0);

            //intialize an operation
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(taskID);

            //initialize and raise the event handler for the worker thread
            SymbolWorkerEventHandler workerDelegate = downloadAndSaveAllStockData;

            //start the method asynchronously on a background thread
            workerDelegate.BeginInvoke(downloadQuote, downloadDividend, asyncOp, progressReport, success, failed, cancelled, taskID, null, null);

            return taskID;
        }
        #endregion

        #region aquire specified symbol data asynchronously
        public virtual string AquireSymbolDataAsync(string[] symbols, bool downloadQuote, bool downloadDividend, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled)
        {
            // check for xxx download - we can't download nothing!
            checkParameters(downloadQuote, downloadDividend);

            string taskID = taskHelper.StartNewTask();

            // set current task total to a temporary number
            InitTaskPercentage(taskID, 0);

            //intialize an operation
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(taskID);

            //initialize and raise the event handler for the worker thread
            SymbolListWorkerEventHandler workerDelegate = downloadAndSaveStockSymbols;

            //start the method asynchronously on a background thread
            workerDelegate.BeginInvoke(symbols, downloadQuote, downloadDividend, asyncOp, progressReport, success, failed, cancelled, taskID, null, null);

            return taskID;
        }
        #endregion

        #region aquire watch list symbol data asynchronously
        public virtual string AquireWatchListDataAsync(IList<WatchList> watchLists, string watchListExportFolder, bool downloadQuote, bool downloadDividend, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled)
        {
            // check for xxx download - we can't download nothing!
            checkParameters(downloadQuote, downloadDividend);

            string taskID = taskHelper.StartNewTask();

            // set current task total to a temporary number
            InitTaskPercentage(taskID, 0);

            //intialize an operation
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(taskID);

            //initialize and raise the event handler for the worker thread
            WatchListWorkerEventHandler workerDelegate = downloadAndSaveWatchList;

            //start the method asynchronously on a background thread
            workerDelegate.BeginInvoke(watchLists, watchListExportFolder, downloadQuote, downloadDividend, asyncOp, progressReport, success, failed, cancelled, taskID, null, null);

            return taskID;
        }
        #endregion

        #region download and save all symbol data

        /// <summary>
        /// Order: queue every symbol, wait for the queued items, persist download status, then
        /// report. The finally block ends the task on every path, so the ID is not left active
        /// after the worker exits.
        /// </summary>
        private void downloadAndSaveAllStockData(bool downloadQuote, bool downloadDividend, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID)
        {
            try
            {
                ThreadWorkItemHelper helper = new ThreadWorkItemHelper();

                PerfTimer timer = new PerfTimer();
                timer.Start();

                // first download all sector, industry, symbol data
                // persist bar data into file during downloading
                // each symbol will have a task added to the thread pool queue
                downloadAndSaveSectorIndustryCompanies(downloadQuote, downloadDividend, asyncOp, progressReport, taskID, helper);

                // The wait must come before Persist so the status of every queued item is
                // recorded. If nothing was queued, it returns at once.
                helper.WaitForAllWorkItemCompleted();
                downloadStatusDao.Persist();

                timer.Stop();
                logger.WriteTimeInfo("SECTOR_INDUSTRY_COMPANY", "All", timer.DurationInMilliSeconds);

                string msg = "Download and persist all data completed.";
                // Cancellation is checked only after the wait. A cancelled run still persists
                // status for the items that finished, and it reports cancelled rather than
                // success.
                if (taskHelper.IsTaskCanceled(taskID))
                {
                    msg = "Download and persist all data cancelled.";

                    // code to execute in UI thread
                    asyncOp.Post(delegate(object e)
                    {
                        cancelled(msg);
                    }, null);
                }
                else
                {
                    // code to execute in UI thread
                    asyncOp.Post(delegate(object e)
                    {
                        success(msg);
                    }, null);
                }
                logger.WriteInfo(msg);

            }
            catch (Exception ex)
            {
                // Any failure in queueing, waiting or persisting is logged and posted to failed.
                // The cancelled and success callbacks are then not called.
                logger.WriteException("Download and persist all data failed.", ex);

                // code to execute in UI thread
                asyncOp.Post(delegate(object e)
                {
                    failed(ex);
                }, null);
            }
            finally
            {
                if (taskHelper.IsTaskActive(taskID))
                    taskHelper.EndTask(taskID);
            }
        }

        /// <summary>
        /// download and save all sector, industry, stock symbol and company data
        /// </summary>
        /// <param name="downloadQuote"></param>
        /// <param name="downloadDividend"></param>
        /// <param name="asyncOp"></param>
        /// <param name="progressReport"></param>
        /// <param name="taskID"></param>
        /// <param name="threadWorkItemHelper"></param>
        /// <returns></returns>
        private int downloadAndSaveSectorIndustryCompanies(bool downloadQuote, bool downloadDividend, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, string taskID, ThreadWorkItemHelper threadWorkItemHelper)
        {
            // Walks sector, then industry, then symbol, and queues one work item per symbol. On
            // cancellation it stops queueing and returns the count queued so far.
            int totalCompanyDownloaded = 0;
            // Stock sector, industry and company data is used in stock grouping.
            string[] allSectorList = getAllSectorNames();
            for (int i = 0; i < allSectorList.GetLength(0); i++)
            {
                string[] industryList = getIndustriesBySectorName(allSectorList[i]);
                if (industryList != null)
                {
                    for (int j = 0; j < industryList.GetLength(0); j++)
                    {
                        string[] compList = getCompaniesByIndustryName(allSectorList[i], industryList[j]);
                        if (compList != null && compList.Length > 0)
                        {
                            for (int n = 0; n < compList.GetLength(0); n++)
                            {
                                if (taskHelper.IsTaskCanceled(taskID))
                                    return totalCompanyDownloaded;

                                totalCompanyDownloaded++;

                                // download bar data in to file
                                queueStockSymbolWorkItem(compList[n], downloadQuote, downloadDividend, threadWorkItemHelper, asyncOp, progressReport, taskID, 0);
                            }
                        }
                    }
                }
            }

            return totalCompanyDownloaded;
        }

        /// <summary>
        /// retrieve all Sector Names
        /// </summary>
        private string[] getAllSectorNames()
        {
            string[] sectorList = new string[0];

            // A sector with no industries gives an empty list, so its loop body simply does not
            // run.
            List<Sector> sectors = timeSeriesManager.GetSectors();
            sectorList = new string[sectors.Count];
            for (int i = 0; i < sectorList.Length; i++)
                sectorList[i] = sectors[i].Name;

            return sectorList;
        }

        /// <summary>
        /// retrieve all industri elist for given sector name
        /// </summary>
        /// <param name="sectorName"></param>
        /// <returns></returns>
        private string[] getIndustriesBySectorName(string sectorName)
        {
            string[] industyList = null;

            List<Industry> industries = timeSeriesManager.GetIndustriesForSector(sectorName);
            industyList = new string[industries.Count];
            for (int i = 0; i < industyList.Length; i++)
                industyList[i] = industries[i].Name;

            return industyList;
        }

        /// <summary>
        /// retrieve all companie slist for given sector and industry name
        /// </summary>
        /// <param name="sector"></param>
        /// <param name="industry"></param>
        /// <returns></returns>
        private string[] getCompaniesByIndustryName(string sector, string industry)
        {
            string[] compList = null;

            // Symbols are looked up by industry name alone. An industry name shared by two sectors
            // returns the same symbols for both.
            List<Symbol> symbols = timeSeriesManager.GetSymbolsForIndustry(industry);
            compList = new string[symbols.Count];
            for (int i = 0; i < compList.Length; i++)
                compList[i] = symbols[i].Name;

            return compList;
        }
        #endregion

        #region download and save watch list data
        private void downloadAndSaveWatchList(IList<WatchList> watchLists, string watchListExportFolder, bool downloadQuote, bool downloadDividend, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID)
        {
            try
            {
                ThreadWorkItemHelper helper = new ThreadWorkItemHelper();

                PerfTimer timer = new PerfTimer();
                timer.Start();

                // download the symbols of all watch lists
                // persist bar data into file during downloading
                // each symbol will have a task added to the thread pool queue
                int downloadTotal = 0;
                // A null watch list, or one with no symbols, is skipped. A null watchLists
                // argument or null SymbolNames throws and is reported through failed.
                foreach (WatchList watchList in watchLists)
                {
                    if (watchList != null && watchList.SymbolNames.Length > 0)
                        downloadTotal += queueSymbolListItems(watchList.SymbolNames, downloadQuote, downloadDividend, false, asyncOp, progressReport, taskID, helper);
                }
                // The total is known only after every list is queued. This call replaces the
                // temporary entry with a new one at zero downloaded.
                InitTaskPercentage(taskID, downloadTotal);

                helper.WaitForAllWorkItemCompleted();
                downloadStatusDao.Persist();

                // export watch list
                WatchListDataAccessObject.ExportWatchListsToFolder(watchLists, watchListExportFolder, timeSeriesManager);

                timer.Stop();
                logger.WriteTimeInfo("TOTALTIME", "All", timer.DurationInMilliSeconds);


                string msg = "Download and persist stocks in portfolios completed.";
                if (taskHelper.IsTaskCanceled(taskID))
                {
                    msg = "Download and persist stocks in portfolios cancelled.";

                    // code to execute in UI thread
                    asyncOp.Post(delegate(object e)
                    {
                        cancelled(msg);
                    }, null);
                }
                else
                {
                    // code to execute in UI thread
                    asyncOp.Post(delegate(object e)
                    {
                        success(msg);
                    }, null);
                }
                logger.WriteInfo(msg);
            }
            catch (Exception ex)
            {
                logger.WriteException("Download and persist stocks in portfolios failed.", ex);

                // code to execute in UI thread
                asyncOp.Post(delegate(object e)
                {
                    failed(ex);
                }, null);
            }
            finally
            {
                if (taskHelper.IsTaskActive(taskID))
                    taskHelper.EndTask(taskID);
            }
        }
        #endregion

        #region download and save stock symbol list data

        private void downloadAndSaveStockSymbols(string[] symbols, bool downloadQuote, bool downloadDividend, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID)
        {
            try
            {
                ThreadWorkItemHelper helper = new ThreadWorkItemHelper();

                PerfTimer timer = new PerfTimer();
                timer.Start();

                // download the given symbols
                // persist bar data into file during downloading
                // each symbol will have a task added to the thread pool queue
                queueSymbolListItems(symbols, downloadQuote, downloadDividend, false, asyncOp, progressReport, taskID, helper);

                helper.WaitForAllWorkItemCompleted();
                downloadStatusDao.Persist();

                timer.Stop();
                logger.WriteTimeInfo("TOTALTIME", "All", timer.DurationInMilliSeconds);


                string msg = "Download and persist all stock data completed.";
                if (taskHelper.IsTaskCanceled(taskID))
                {
                    msg = "Download and persist all stock data cancelled.";

                    // code to execute in UI thread
                    asyncOp.Post(delegate(object e)
                    {
                        cancelled(msg);
                    }, null);
                }
                else
                {
                    // code to execute in UI thread
                    asyncOp.Post(delegate(object e)
                    {
                        success(msg);
                    }, null);
                }
                logger.WriteInfo(msg);
            }
            catch (Exception ex)
            {
                logger.WriteException("Download and persist all data failed.", ex);

                // code to execute in UI thread
                asyncOp.Post(delegate(object e)
                {
                    failed(ex);
                }, null);
            }
            finally
            {
                if (taskHelper.IsTaskActive(taskID))
                    taskHelper.EndTask(taskID);
            }
        }

        /// <summary>
        /// queue all symbol work item in a symbol list
        /// </summary>
        /// <param name="symbols"></param>
        /// <param name="downloadQuote"></param>
        /// <param name="downloadDividend"></param>
        /// <param name="isQueueAllStockSymbolsUnderIndexSymbol"></param>
        /// <param name="asyncOp"></param>
        /// <param name="progressReport"></param>
        /// <param name="taskID"></param>
        /// <param name="threadWorkItemHelper"></param>
        private int queueSymbolListItems(string[] symbols, bool downloadQuote, bool downloadDividend, bool isQueueAllStockSymbolsUnderIndexSymbol, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, string taskID, ThreadWorkItemHelper threadWorkItemHelper)
        {
            // Returns the number of queued items, including index members when expansion is on. On
            // cancellation it returns the partial count at once.
            int downloadTotal = 0;

            // special handler for index symbol since they wont be found by sector/industry
            List<Index> indexSymbols = timeSeriesManager.GetIndices();
            for (int i = 0; i < symbols.GetLength(0); i++)
            {
                if (taskHelper.IsTaskCanceled(taskID))
                    return downloadTotal;

                string symbol = symbols[i];
                // Null or whitespace-only entries are skipped and not counted.
                if (symbol != null && symbol.Trim().Length > 0)
                {
                    // since we have pre added the symbol list to the database in the GUI
                    // but we don't know if it is stock or index, we have to handle both cases
                    // We can't tell if this is an index from dataDownloader.
                    Industry industry = null;
                    Sector sector = null;
                    timeSeriesManager.GetSectorIndustryForSymbol(symbol, out sector, out industry);
                    // dont know how to classify it, speed up things by check it in the index list first
                    if (sector == null || industry == null)
                    {
                        // check if it is index
                        bool isIndex = symbolIsIndex(symbol, indexSymbols);
                        if (isIndex)
                        {
                            downloadTotal++;
                            queueIndexSymbolWorkItem(symbol, timeSeriesManager, threadWorkItemHelper, asyncOp, progressReport, taskID, 0);
                            if (isQueueAllStockSymbolsUnderIndexSymbol)
                            {
                                // now some index only exists in the company website and not in YAHOO.
                                // in this case, we need to download all the stock symbols under this index
                                string[] stockSymbols = getStockSymbolsForIndex(symbol);
                                foreach (string stockSymbol in stockSymbols)
                                {
                                    if (taskHelper.IsTaskCanceled(taskID))
                                        return downloadTotal;

                                    downloadTotal++;
                                    queueStockSymbolWorkItem(stockSymbol, downloadQuote, downloadDividend, threadWorkItemHelper, asyncOp, progressReport, taskID, 0);
                                }
                            }
                        }
                        else
                        {
                            downloadTotal++;
                            queueStockSymbolWorkItem(symbol, downloadQuote, downloadDividend, threadWorkItemHelper, asyncOp, progressReport, taskID, 0);
                        }
                    }
                    else
                    {
                        downloadTotal++;
                        queueStockSymbolWorkItem(symbol, downloadQuote, downloadDividend, threadWorkItemHelper, asyncOp, progressReport, taskID, 0);
                    }
                }
            }

            return downloadTotal;
        }
        #endregion
        /// <summary>
        /// These signatures must match the worker methods. BeginInvoke adds two trailing arguments,
        /// the callback and the state, which are passed as null.
        /// </summary>
        private delegate void SymbolWorkerEventHandler(bool downloadQuote, bool downloadDividend, System.ComponentModel.AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID);

        private delegate void SymbolListWorkerEventHandler(string[] symbols, bool downloadQuote, bool downloadDividend, System.ComponentModel.AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID);

        private delegate void WatchListWorkerEventHandler(IList<WatchList> watchLists, string watchListExportFolder, bool downloadQuote, bool downloadDividend, System.ComponentModel.AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID);
    }
    #endregion

    #region ThreadWorkItemHelper
    /// <summary>
    /// Counts outstanding work items and lets one thread block until the count returns to zero.
    /// Each item must be added before it can complete and removed exactly once.
    /// </summary>
    public sealed class ThreadWorkItemHelper
    {
        #region data member
        private int workItemCount = 0;
        private bool waitForCompletion = false;
        private ManualResetEvent manualResetEvent = null;
        #endregion
        /// <summary>
        /// Sets the count to zero without signalling a waiter.
        /// </summary>
        public void ResetWorkItemCount()
        {
            workItemCount = 0;
        }
        /// <summary>
        /// Adds the given number, not always one. Add(3) needs three Remove(1) calls, or one
        /// Remove(3), to reach zero.
        /// </summary>
        public void AddOneWorkItemToThreadPool(int workItemNumber)
        {
            lock (this)
            {
                workItemCount = workItemNumber + workItemCount;
            }
        }
        public void WaitForAllWorkItemCompleted()
        {
            lock (this)
            {
                if (workItemCount == 0)
                    return;

                // The event and the flag are set under the same lock that
                // RemoveWorkItemFromThreadPool takes. A removal that reaches zero after this point
                // therefore always finds the event ready to signal.
                manualResetEvent = new ManualResetEvent(false);

                // Set flag for RemoveWorkItemFromThreadPool to signal
                waitForCompletion = true;
            }

            // This wait is outside the lock. Otherwise no removal could take the lock to signal,
            // and the waiter would block forever.
            manualResetEvent.WaitOne();
            lock (this)
            {
                manualResetEvent.Close();
            }
        }
        public void RemoveWorkItemFromThreadPool(int completedWorkItemNumber)
        {
            lock (this)
            {
                workItemCount = workItemCount - completedWorkItemNumber;

                // Determines if the waiting thread should
                // be signalled
                if (workItemCount == 0 && waitForCompletion)
                {
                    // Allow WaitForAllWorkItemCompleted calling thread
                    // to unblock
                    manualResetEvent.Set();
                }
            }
        }
        /// <summary>
        /// Read without the lock, so the value may already be out of date when the caller uses it.
        /// </summary>
        public int CurrentWorkItemCount
        {
            get
            {
                return workItemCount;
            }
        }
        #region private method
        /// <summary>
        /// Prints the outstanding count and the pool's maximum and available threads to the
        /// console.
        /// </summary>
        private void writeDebugThreadInfo()
        {
            Console.WriteLine("Number of work item: " + this.workItemCount);
            int maxThreadNumber = -1;
            int maxIOCPNumber = -1;
            int availThreadNumber = -1;
            int availIOCPNumber = -1;

            // Get the maximum number of thread pool threads.
            System.Threading.ThreadPool.GetMaxThreads(out maxThreadNumber, out maxIOCPNumber);

            // Get the currently available number of thread 
            // pool threads.
            System.Threading.ThreadPool.GetAvailableThreads(out availThreadNumber, out availIOCPNumber);

            Console.WriteLine("Maximum threads:  {0}, {1}", maxThreadNumber, maxIOCPNumber);
            Console.WriteLine("Available threads:  {0}, {1}", availThreadNumber, availIOCPNumber);
        }
        #endregion
    }
    #endregion
}
