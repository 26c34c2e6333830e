using DataAquisition.Common;
using DataAquisition.Common.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Managers;
using QuantFramework.Common;
using Index = Managers.Index;
namespace DataAquisition.DataDownloaders
{
    /// <summary>
    /// This class provides a set of APIs for aquiring index time series data, including quote, dividend and real time data of stcoks of entire indice.
    /// The aquisition of the index time series data is atomic.
    /// </summary>
    public class IndexDataAquisitionService : SymbolDataAquisitionServiceBase
    {
        /// <summary>
        /// Constructor that initializes the parameters within the class.
        /// </summary>
        /// <param name="dataDownloader">Instance of data downloader.</param>
        /// <param name="dataPersister">Instance of data persister.</param>
        /// <param name="timeSeriesManager">Instance of time series manager that contains the data.</param>
        /// <param name="downloadStatusDao">Data access object that provides an interface of downloading status csv file.</param>
        /// <param name="numberOfThreads">Number of threads to be used for data aquisition.</param>
        public IndexDataAquisitionService(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, ITimeSeriesManager timeSeriesManager, IDownloadStatusDataAccessObject downloadStatusDao, int numberOfThreads)
            : base(dataDownloader, dataPersister, timeSeriesManager, downloadStatusDao, numberOfThreads)
        {
        }

        /// <summary>
        /// Constructor that initializes the parameters within the class.
        /// </summary>
        /// <param name="dataDownloader">Instance of data downloader.</param>
        /// <param name="dataPersister">Instance of data persister.</param>
        /// <param name="timeSeriesManager">Instance of time series manager that contains the data.</param>
        /// <param name="downloadStatusDao">Data access object that provides an interface of downloading status csv file.</param>
        public IndexDataAquisitionService(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, ITimeSeriesManager timeSeriesManager, IDownloadStatusDataAccessObject downloadStatusDao)
            : base(dataDownloader, dataPersister, timeSeriesManager, downloadStatusDao)
        {
        }

        /// <summary>
        /// Download index data for all indices.
        /// </summary>
        /// <param name="downloadStockQuote">Flag indicating whether quote should be downloaded.</param>
        /// <param name="downloadStockDividend">Flag indicating whether dividend data should be downloaded once quote data is accomplished.</param>
        /// <param name="progressReport">Indicates the progress of whether data is being downloaded or persisted. Invoked when each data object is downloaded, or persisted.</param>
        /// <param name="success">Invoked when data downloading and persistence are completed.</param>
        /// <param name="failed">Invoked when data downloading or persistence failed.</param>
        /// <param name="cancelled">Invoked after data download or persist is cancelled.</param>
        /// <returns></returns>
        public virtual string AquireAllIndicesDataAsync(bool downloadStockQuote, bool downloadStockDividend, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled)
        {
            // Index names are used as the symbols, so an empty index list leads to the zero-size
            // path.
            List<Index> indexList = timeSeriesManager.GetIndices();
            string[] indices = new string[indexList.Count];
            for (int i = 0; i < indexList.Count; i++)
            {
                indices[i] = indexList[i].Name;
            }
            // The service's own time series manager is passed, so member lookups use it.
            return AquireIndexDataAsync(indices,
                downloadStockQuote,
                downloadStockDividend, 
                timeSeriesManager,
                progressReport, 
                success,
                failed,
                cancelled);
        }
        /// <summary>
        /// Download index data for the list of indices specified by the caller.
        /// </summary>
        /// <param name="indexSymbols">Indicates an array of index symbols that is being downloaded.</param>
        /// <param name="downloadStockQuote">Flag indicating whether quote should be downloaded.</param>
        /// <param name="downloadStockDividend">Flag indicating whether dividend data should be downloaded once quote data is accomplished.</param>
        /// <param name="timeSeriesManager">Instance of time series manager that contains the data.</param>
        /// <param name="progressReport">Indicates the progress of whether data is being downloaded or persisted. Invoked when each data object is downloaded, or persisted.</param>
        /// <param name="success">Invoked when data downloading and persistence are completed.</param>
        /// <param name="failed">Invoked when data downloading or persistence failed.</param>
        /// <param name="cancelled">Invoked after data download or persist is cancelled.</param>
        /// <returns></returns>
        public virtual string AquireIndexDataAsync(string[] indexSymbols, bool downloadStockQuote, bool downloadStockDividend, ITimeSeriesManager timeSeriesManager, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled)
        {
            // The task is started and its total set to 0 before the worker begins, so the returned
            // id is valid as soon as the caller gets it.
            string taskID = taskHelper.StartNewTask();
            InitTaskPercentage(taskID, 0);
            // The operation must be created on the calling thread. Post then runs the success,
            // failed and cancelled callbacks through the synchronization context that was current
            // here, not on the worker thread.
            AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(taskID);
            IndexListWorkerEventHandler workerEventHandler = new IndexListWorkerEventHandler(downloadAndSaveIndexSymbolListData);
            // This returns at once with the task id. The callback and state are passed as null, so
            // nothing collects the result, and the worker catches its own exceptions and reports
            // them through the failed callback instead.
            workerEventHandler.BeginInvoke(indexSymbols, downloadStockQuote, downloadStockDividend, timeSeriesManager, asyncOperation, progressReport, success, failed, cancelled, taskID, null, null);
            return taskID;
        }



        #region Asynchronize file operations
        /// <summary>
        /// Downloads the data from data downloader and persists the downloaded data with the data persistence layer provided. This function is meant to be called asynchronously.
        /// </summary>
        /// <param name="indexSymbols">An array of index symbols you want to download.</param>
        /// <param name="asyncOp">Async operation instance of a running thread.</param>
        /// <param name="success">Success/Completed call back to be invoked once all persistence is completed.</param>
        /// <param name="failed">Failure call back to be invoked when any persistence fails.</param>
        /// <param name="cancelled">Cancellation call back indicating whether the data aquisition is cancelled or completed.</param>
        private void downloadAndSaveIndexSymbolListData(string[] indexSymbols, bool downloadQuote, bool downloadDividend, ITimeSeriesManager timeSeriesManager, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID)
        {
            try
            {
                ThreadWorkItemHelper threadWorkItemHelper = new ThreadWorkItemHelper();

                // The logged time covers queuing, waiting for all items and persisting status.
                PerfTimer timer = new PerfTimer();
                timer.Start();

                int totalDownloadSize = downloadAndSaveIndices(indexSymbols, downloadQuote, downloadDividend, timeSeriesManager, asyncOp, progressReport, taskID, threadWorkItemHelper);
                     
                // The total is only known once every work item is queued, so the task's size is
                // set here, after the earlier call with 0. Items queued above may already be
                // running by now.
                InitTaskPercentage(taskID, totalDownloadSize);
                // Wait until all the threads complete.
                threadWorkItemHelper.WaitForAllWorkItemCompleted();

                // Status is persisted only after every work item has finished, so it holds the
                // outcome of each one.
                downloadStatusDao.Persist();
                timer.Stop();
                logger.WriteTimeInfo("INDEX", "All", timer.DurationInMilliSeconds);
                string message = "Download and persist all indices completed.";

                // Cancellation does not stop items that are already queued. This check runs after
                // they have all finished, and it chooses which callback to post; status is
                // persisted on both paths.
                if (taskHelper.IsTaskCanceled(taskID))
                {
                    message = "Download and persist all indices cancelled.";
                    asyncOp.Post(delegate { cancelled(message); }, null);
                }
                else
                {
                    asyncOp.Post(delegate { success(message); }, null);
                }

                logger.WriteInfo(message);
            }
            catch (Exception ex)
            {
                logger.WriteException("Download and persist all indices failed.", ex);
                // This is reached when queuing, waiting or persisting throws. In that case neither
                // success nor cancelled is posted.
                asyncOp.Post(delegate { failed(ex); }, null);
            }
            finally
            {
                // The task is ended here whether the run succeeded, failed or was cancelled, but
                // only if it is still active.
                if (taskHelper.IsTaskActive(taskID))
                    taskHelper.EndTask(taskID);
            }
        }


        #endregion




        protected int downloadAndSaveIndices(string[] indexSymbols, bool downloadQuote, bool downloadDividend, ITimeSeriesManager timeSeriesManager, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, string taskID, ThreadWorkItemHelper threadWorkItemHelper)
        {
            // A null or empty array queues nothing and returns 0. The caller then waits on no
            // work, persists status and posts success.
            if (indexSymbols == null || indexSymbols.Length == 0)
            {
                logger.WriteWarning("Requested number of index to download is zero. No index data is downloaded.", "DownloadIndices");
                return 0;
            }
            // Total size setup
            int totalDownloadSize = 0;

            // Start a thread for indices data aquisition.
            foreach (var indexSymbol in indexSymbols)
            {
                // Queue each worker thread
                totalDownloadSize++;
                queueIndexSymbolWorkItem(indexSymbol, timeSeriesManager, threadWorkItemHelper, asyncOp, progressReport, taskID, 0);
            }         
            // Go through all the index member stocks and queue work as well.

            foreach (var indexSymbol in indexSymbols)
            {
                // A stock that belongs to several requested indices is counted and queued once for
                // each of them; nothing here removes duplicates.
                var associatingSymbols = timeSeriesManager.GetSymbolNamessForIndex(indexSymbol);
                foreach (var associatingSymbol in associatingSymbols)
                {
                    // Cancellation is checked only while member stocks are being queued. Index
                    // items are always all queued first. Returning early gives a partial count,
                    // and the caller still waits, persists status and posts the cancelled
                    // callback.
                    if (taskHelper.IsTaskCanceled(taskID))
                        return totalDownloadSize;
                    totalDownloadSize++;
                    queueStockSymbolWorkItem(associatingSymbol, downloadQuote, downloadDividend, threadWorkItemHelper, asyncOp, progressReport, taskID, 0);
                }
            }
            return totalDownloadSize;
        }


        /// <summary>
        /// The parameter order must match downloadAndSaveIndexSymbolListData exactly, because the
        /// delegate is bound to it.
        /// </summary>
        delegate void IndexListWorkerEventHandler(string[] indexSymbols, bool downloadQuote, bool downloadDividend, ITimeSeriesManager timeSeriesManager, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID);
    }
}
