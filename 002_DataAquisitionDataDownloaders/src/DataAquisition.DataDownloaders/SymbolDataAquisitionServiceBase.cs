/*
 * Queues one download job per stock or index symbol on the .NET thread pool, downloads end-of-day
 * bars and, for stocks, dividends, passes them to the persistence layer and records the outcome in
 * a per-symbol DownloadStatus. The protected entry points queueStockSymbolWorkItem and
 * queueIndexSymbolWorkItem each take one symbol, load its status through getSymbolDownloadStatus
 * and use the need-download checks to skip symbols already current for today. Only then do they
 * count the job on the ThreadWorkItemHelper and queue a callback. The callback runs at
 * below-normal priority, checks cancellation, downloads and persists the data, then saves the
 * status through downloadStatusDao. Progress goes back to the caller through AsyncOperation.Post
 * on the progressReport delegate, and downloadStatusDao is persisted whenever tasks are cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using DataAquisition.Common;
using DataAquisition.Common.Utilities;
using Managers;
using QuantFramework.Common;
using Index = Managers.Index;

namespace DataAquisition.DataDownloaders {
    public abstract class SymbolDataAquisitionServiceBase : DataAquisitionServiceBase {
        /// <summary>
        /// Format template whose {0} receives the symbol; it becomes the context text in the
        /// download and no-data log entries for stocks.
        /// </summary>
        protected const string exceptionTemplateForStockSymbolDataAqusition = "Symbol = {0}";

        /// <summary>
        /// The two constructors differ only in whether a thread count is passed to the base; both
        /// store the same two collaborators through init.
        /// </summary>
        public SymbolDataAquisitionServiceBase(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, ITimeSeriesManager timeSeriesManager, IDownloadStatusDataAccessObject downloadStatusDao, int numberOfThreads) : base(dataDownloader, dataPersister, numberOfThreads) {
            init(timeSeriesManager, downloadStatusDao);
        }

		public SymbolDataAquisitionServiceBase(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, ITimeSeriesManager timeSeriesManager, IDownloadStatusDataAccessObject downloadStatusDao) : base(dataDownloader, dataPersister) {
            init(timeSeriesManager, downloadStatusDao);
		}
		
		/// <summary>
		/// Shared by both constructors so the time-series manager and status DAO are assigned the
		/// same way whichever base constructor runs.
		/// </summary>
		private void init(ITimeSeriesManager timeSeriesManager, IDownloadStatusDataAccessObject downloadStatusDao)  {
            this.timeSeriesManager = timeSeriesManager;
            this.downloadStatusDao = downloadStatusDao;
        }
        /// <summary>
        /// Statuses updated by finished jobs are persisted before the base class cancels, so work
        /// already done is kept even though the remaining jobs stop.
        /// </summary>
        public override void CancelAllTasks() {
            downloadStatusDao.Persist();
            base.CancelAllTasks();
        }

        /// <summary>
        /// Same ordering as CancelAllTasks: the whole status store is persisted, not only the
        /// entries of this task, before the base cancels the task.
        /// </summary>
        public override void CancelTask(string taskID) {
            downloadStatusDao.Persist();
            base.CancelTask(taskID);
        }

        /// <summary>
        /// Decides whether a symbol needs any download at all. For an index the dividend request is
        /// forced off and the quote request forced on, so only quote freshness matters. Example:
        /// isIndex true, isDownloadDividend true, isDownloadQuote false gives dividend false and
        /// quote true, so the result depends only on LastDayInHistory.
        /// </summary>
        protected bool isNeedDownloadSymbol(DownloadStatus downloadStatus, bool isIndex, bool isDownloadDividend,
                                            bool isDownloadQuote) {
            // Computed before the index override, but its result is simply replaced by false when
            // isIndex is true.
            bool isNeedDownloadDividend = needDownloadDividend(downloadStatus, isDownloadDividend);
            if (isIndex) {
                isNeedDownloadDividend = false;
                isDownloadQuote = true;
            }
            
            bool isNeedDownloadQuote = needDownloadQuote(downloadStatus, isDownloadQuote);

            return isNeedDownloadDividend || isNeedDownloadQuote;
        }

        /// <summary>
        /// True only when quotes were requested and the stored last bar day is not today's local
        /// date. Example: LastDayInHistory null gives true; yesterday at any time gives true; today
        /// gives false; isDownloadQuote false always gives false.
        /// </summary>
        private static bool needDownloadQuote(DownloadStatus downloadStatus, bool isDownloadQuote) {
            var isNeedDownload = true;
            if (isDownloadQuote) {
                if (downloadStatus.LastDayInHistory.HasValue && downloadStatus.LastDayInHistory.Value.Date == DateTime.Now.Date)
                    isNeedDownload = false;
            } else
                isNeedDownload = false;
            return isNeedDownload;
        }

        /// <summary>
        /// Same rule as needDownloadQuote, but it compares the time of the last successful dividend
        /// download, not the date of the newest dividend, with today.
        /// </summary>
        private static bool needDownloadDividend(DownloadStatus downloadStatus, bool isDownloadDividend) {
            var isNeedDownload = true;
            if (isDownloadDividend) {
                if (downloadStatus.LastSuccessfulDividendDownloadTime.HasValue && downloadStatus.LastSuccessfulDividendDownloadTime.Value.Date == DateTime.Now.Date)
                    isNeedDownload = false;
            } else
                isNeedDownload = false;
            return isNeedDownload;
        }
        /// <summary>
        /// Case-insensitive suffix test: "abc.ob" and "ABC.OB" are both rejected, and every other
        /// symbol is accepted.
        /// </summary>
        private bool IsStockDownloadable(string symbol) {
            return !symbol.EndsWith(".OB", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Null or whitespace-only symbols return silently with no progress report and no change to
        /// the task percentage.
        /// </summary>
        protected void queueStockSymbolWorkItem(string stockSymbol, bool downloadQuote, bool downloadDividend, ThreadWorkItemHelper threadWorkItemHelper, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, string taskID, int percentage) {
            if (stockSymbol == null || stockSymbol.Trim().Length == 0)
                return;

            // Loaded outside the try, so a failure inside the status lookup is not caught by the
            // handler below and propagates to the caller.
            var stockSymbolDownloadStatus = getSymbolDownloadStatus(stockSymbol);
            try {
                // A rejected symbol calls UpdateTaskPercentage with 1, as a finished download
                // does, and reports the updated task percentage.
                if (!IsStockDownloadable(stockSymbol)) {
                    UpdateTaskPercentage(taskID, 1);
                    var args = new DataAqusitionProgressChangeEventArgs(stockSymbolDownloadStatus, false, GetTaskPercentage(taskID).Percentage, "Symbol " + stockSymbol + " is skipped as the server doesn't have history data");
                    asyncOp.Post(o => progressReport(args), null);
                    return;
                }
                
                // Unlike the rejected-symbol path, this skip leaves the task percentage alone and
                // reports the percentage the caller passed in.
                if (!isNeedDownloadSymbol(stockSymbolDownloadStatus, false, downloadDividend, downloadQuote)) {
                    postStockProgressChange(stockSymbolDownloadStatus, percentage, "Symbol " + stockSymbol + " downloading skipped due to the symbol has been downloaded after started the application.", asyncOp, progressReport);
                    return;
                }
                var threadCallBackUserState = new ThreadCallBackUserState(stockSymbolDownloadStatus, false, downloadQuote,
                                                                          downloadDividend, asyncOp, progressReport,
                                                                          threadWorkItemHelper, taskID);
                // The count is raised before queuing, so the RemoveWorkItemFromThreadPool in the
                // callback's finally block cannot run ahead of this add.
                threadWorkItemHelper.AddOneWorkItemToThreadPool(1);
                ThreadPool.QueueUserWorkItem(callbackForAquireStockSymbol, threadCallBackUserState);
            } catch (Exception ex) {
                // Errors while building the state or queuing are logged and reported through
                // progressReport with the exception. The symbol is not retried.
                logger.WriteException("Queue stock into thread pool error.", "ThreadPool", ex);
                var args = new DataAqusitionProgressChangeEventArgs(stockSymbolDownloadStatus, false, percentage, "Queue stock into thread pool error.", ex);
                asyncOp.Post(o => progressReport(args), null);
            }
        }

        /// <summary>
        /// Thread-pool entry point for one stock. The thread's priority is lowered for the download
        /// and restored in finally because pool threads are reused for other work.
        /// </summary>
        private void callbackForAquireStockSymbol(object obj) {
            var initialPriority = Thread.CurrentThread.Priority;
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
            ThreadWorkItemHelper threadWorkItemHelper = null;
            try {
                var state = obj as ThreadCallBackUserState;
                threadWorkItemHelper = state.ThreadWorkItemHelper;
                // Cancellation is checked once, under a lock on this instance, before any download
                // starts. A task cancelled after this check still finishes this symbol.
                lock (this) {
                    if (taskHelper.IsTaskCanceled(state.TaskID))
                        return;
                }
                downloadAndPersistDataForStockSymbol(state.SymbolDownloadStatus, state.IsDownloadQuote,
                                                     state.IsDownloadDividend, state.AsyncOp, state.ProgressReport,
                                                     state.TaskID);
            } catch (Exception ex) {
                // Any exception from the download or persist steps ends here. It is logged only,
                // so no progress report is posted and downloadStatusDao.Update is not reached for
                // this symbol.
                logger.WriteException("Aquire index error", ex);
            }
            finally {
                // Only null when reading the state failed; in that case there is no helper whose
                // count could be lowered.
                if (threadWorkItemHelper != null)
                    threadWorkItemHelper.RemoveWorkItemFromThreadPool(1);

                Thread.CurrentThread.Priority = initialPriority;
            }
        }

        /// <summary>
        /// The need-download checks run again on the shared status object. Any part that is not run
        /// is marked Cancelled so the saved status shows it was skipped.
        /// </summary>
        private void downloadAndPersistDataForStockSymbol(DownloadStatus stockSymbolDownloadStatus, bool downloadQuote, bool downloadDividend, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport
                                                          , string taskID) {
            // GetTaskPercentage is read before each phase, so the intermediate progress posts
            // carry the task percentage current at that moment.
            if (needDownloadQuote(stockSymbolDownloadStatus, downloadQuote))
                downloadAndPersitBarDatas(stockSymbolDownloadStatus, exceptionTemplateForStockSymbolDataAqusition, asyncOp, progressReport, GetTaskPercentage(taskID).Percentage);
            else
                stockSymbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Cancelled;
            
            if (needDownloadDividend(stockSymbolDownloadStatus, downloadDividend))
                downloadAndPersistDividendDatas(stockSymbolDownloadStatus, exceptionTemplateForStockSymbolDataAqusition, asyncOp, progressReport
                    , GetTaskPercentage(taskID).Percentage);
            else
                stockSymbolDownloadStatus.LastDividendDowloadStatus = DownloadCompletionStatus.Cancelled;

            // The status is saved after both phases, including Fail or NoData outcomes. The task
            // percentage is then raised once per symbol, whatever happened.
            downloadStatusDao.Update(stockSymbolDownloadStatus);
            UpdateTaskPercentage(taskID, 1);
            var args = new DataAqusitionProgressChangeEventArgs(stockSymbolDownloadStatus, false, GetTaskPercentage(taskID).Percentage, "Stock downloaded and persisted");
            asyncOp.Post(o => progressReport(args), null);
            
        }

        /// <summary>
        /// Sets Started, then ends in Fail when the download throws, Success when at least one
        /// record arrives, or NoData when none arrive. An exception from persisting is not caught
        /// here, so the status stays Started and the caller's handler receives the exception.
        /// </summary>
        private void downloadAndPersistDividendDatas(DownloadStatus symbolDownloadStatus, string exceptionTemplate, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, double percentage) {
            symbolDownloadStatus.LastDividendDowloadStatus = DownloadCompletionStatus.Started;
            var durationTimer = new PerfTimer();
            durationTimer.Start();

            var overallDurationTimer = new PerfTimer();
            overallDurationTimer.Start();

            StockDividendData[] stockDividendData = null;
            
            try {
                logger.WriteInfo("Begin to download dividend data.");
                // The timer is reset before each timed phase so the download and persist durations
                // are logged separately; overallDurationTimer covers the whole method.
                durationTimer.ResetStartTimeToNow();
                stockDividendData = dataDownloader.GetStockDividendData(symbolDownloadStatus.Symbol);
                logger.WriteTimeInfo("GetStockDividendData", "Download", durationTimer.GetDurationInMilliSeconds(true));
                logger.WriteInfo("End to download dividend data.");

                postStockProgressChange(symbolDownloadStatus, percentage, "Stock dividend data downloaded", asyncOp, progressReport);
            }
            catch (Exception ex) {
                logger.WriteException(string.Format(exceptionTemplate, symbolDownloadStatus.Symbol), "GetStockDividendData", ex);
                // A download failure returns before persisting; unlike the bar path, this progress
                // report does not include the exception.
                postStockProgressChange(symbolDownloadStatus, percentage, "Stock dividend data downloading failed", asyncOp, progressReport);
                symbolDownloadStatus.LastDividendDowloadStatus = DownloadCompletionStatus.Fail;
                return;
            }

            // Null and empty arrays are treated the same way and both lead to NoData.
            if (stockDividendData != null && stockDividendData.GetLength(0) > 0) {
                logger.WriteInfo("Begin to persist dividend data.");
                durationTimer.ResetStartTimeToNow();
                dataPersister.PersistStockDividendData(symbolDownloadStatus.Symbol, stockDividendData);
                logger.WriteTimeInfo("GetStockDividendData", "Persist", durationTimer.GetDurationInMilliSeconds(true));
                logger.WriteInfo("End to persist dividend data.");

                postStockProgressChange(symbolDownloadStatus, percentage, "Stock dividend data persisted", asyncOp, progressReport);
                symbolDownloadStatus.LastDividendDowloadStatus = DownloadCompletionStatus.Success;
                // The success time is what needDownloadDividend compares with today, so a second
                // run on the same day skips dividends.
                symbolDownloadStatus.LastSuccessfulDividendDownloadTime = DateTime.Now;

                updateFirstLastDayInDividend(symbolDownloadStatus, stockDividendData);
            } else {
                logger.WriteNoData(string.Format(exceptionTemplate, symbolDownloadStatus.Symbol), "GetStockDividendData");
                postStockProgressChange(symbolDownloadStatus, percentage, "No stock dividend data", asyncOp, progressReport);
                symbolDownloadStatus.LastDividendDowloadStatus = DownloadCompletionStatus.NoData;
            }
            logger.WriteTimeInfo("DividendData", "All", overallDurationTimer.GetDurationInMilliSeconds(true));
        }

        /// <summary>
        /// Downloads incrementally: when a last bar day is stored, the request starts one day after
        /// it. Example: last stored bar on a Monday gives a request from Tuesday; with no stored
        /// day the downloader's default range is used. Outcomes mirror the dividend method:
        /// Cancelled, Fail, Success or NoData.
        /// </summary>
        private void downloadAndPersitBarDatas(DownloadStatus symbolDownloadStatus, string exceptionTemplate, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, double percentage) {
            symbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Started;
            var durationTimer = new PerfTimer();
            durationTimer.Start();

            var overallDurationTimer = new PerfTimer();
            overallDurationTimer.Start();
            
            Bar[] downloadedBarDatas = null;
            
            try {
                logger.WriteInfo("Begin to download bar data " + symbolDownloadStatus.Symbol);
                durationTimer.ResetStartTimeToNow();
                if (symbolDownloadStatus.LastDayInHistory.HasValue) {
                    // Same today test as needDownloadQuote. It is repeated here so this method
                    // skips on its own even when called without that check.
                    if (symbolDownloadStatus.LastDayInHistory.Value.Date == DateTime.Now.Date) {
                        symbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Cancelled;
                        logger.WriteInfo(symbolDownloadStatus.Symbol + " is skipped due to quote data alreay has today's data.");
                        return;
                    }
                    downloadedBarDatas = dataDownloader.GetStockHistoricalEndOfDayQuotes(symbolDownloadStatus.Symbol,
                                                                                         symbolDownloadStatus.
                                                                                             LastDayInHistory.Value.
                                                                                             AddDays(1));
                } else
                    downloadedBarDatas = dataDownloader.GetStockHistoricalEndOfDayQuotes(symbolDownloadStatus.Symbol);
                logger.WriteTimeInfo("Stock_GetStockHistoricalEndOfDayQuotes", "Download", durationTimer.GetDurationInMilliSeconds(true));
                logger.WriteInfo("End to download bar data " + symbolDownloadStatus.Symbol);

                postStockProgressChange(symbolDownloadStatus, percentage, "Stock bar data downloaded", asyncOp, progressReport);
            } catch (Exception ex) {
                logger.WriteException(string.Format(exceptionTemplate, (symbolDownloadStatus.Symbol)), "GetStockHistoricalEndOfDayQuotes", ex);
                // This failure report passes the exception to the progress handler, so listeners
                // can show the cause.
                postStockProgressChange(symbolDownloadStatus, percentage, "Stock bar data downloading failed", asyncOp, progressReport, ex);
                symbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Fail;
                return;
            }

            if (downloadedBarDatas != null && downloadedBarDatas.GetLength(0) > 0) {
                logger.WriteInfo("Begin to persist bar data.");
                durationTimer.ResetStartTimeToNow();
                dataPersister.PersistStockHistoricalEndOfDayQuotes(symbolDownloadStatus.Symbol, downloadedBarDatas);
                logger.WriteTimeInfo("Stock_GetStockHistoricalEndOfDayQuotes", "Persist", durationTimer.GetDurationInMilliSeconds(true));
                logger.WriteInfo("End to persist bar data.");

                postStockProgressChange(symbolDownloadStatus, percentage, "Stock bar data persisted", asyncOp, progressReport);
                symbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Success;
                // LastDayInHistory is updated next from the newest bar returned. needDownloadQuote
                // will then skip only if that newest bar is dated today.
                symbolDownloadStatus.LastSuccessfulHistoryDownloadTime = DateTime.Now;

                updateFirstLastDayInHistoryQuote(symbolDownloadStatus, downloadedBarDatas);
            } else {
                logger.WriteNoData(string.Format(exceptionTemplate, symbolDownloadStatus.Symbol), "GetStockHistoricalEndOfDayQuotes");
                postStockProgressChange(symbolDownloadStatus, percentage, "No stock bar data", asyncOp, progressReport);
                symbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.NoData;
            }
            logger.WriteTimeInfo("BarData", "All", overallDurationTimer.GetDurationInMilliSeconds(true));
        }
        
        /// <summary>
        /// Null dates are ignored, and the MinValue/MaxValue sentinels mean fields change only when
        /// at least one date was found. Example: dates [D3, null, D1] with D1 &lt; D3 set first to
        /// D1 and last to D3. Both fields are overwritten from this batch alone, unlike
        /// FirstDayInHistory.
        /// </summary>
        private static void updateFirstLastDayInDividend(DownloadStatus symbolDownloadStatus, StockDividendData[] dividendData)
        {
            var lastDay = DateTime.MinValue;
            var firstDay = DateTime.MaxValue;
            foreach (var dividend in dividendData) {
                if (dividend.Date != null && dividend.Date > lastDay)
                    lastDay = dividend.Date.Value;
                
                if (dividend.Date != null && dividend.Date < firstDay)
                    firstDay = dividend.Date.Value;
            }

            if (firstDay != DateTime.MaxValue)
                symbolDownloadStatus.FirstDayInDividend = firstDay;
            if (lastDay != DateTime.MinValue)
                symbolDownloadStatus.LastDayInDividend = lastDay;
        }

        /// <summary>
        /// Index counterpart of queueStockSymbolWorkItem. There is no .OB filter, the check treats
        /// the symbol as an index, and the time-series manager travels in the state object.
        /// </summary>
        protected void queueIndexSymbolWorkItem(string indexSymbol, ITimeSeriesManager timeSeriesManager, ThreadWorkItemHelper threadWorkItemHelper, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, string taskID, int percentage) {
            if (indexSymbol == null || indexSymbol.Trim().Length == 0)
                return;
            
            var indexSymbolDownloadStatus = getSymbolDownloadStatus(indexSymbol);
            try {
                // The arguments isIndex true, no dividend and quote true mean only
                // LastDayInHistory decides whether the index is skipped.
                if (!isNeedDownloadSymbol(indexSymbolDownloadStatus, true, false, true)) {
                    postIndexProgressChange(indexSymbolDownloadStatus, percentage, "Index " + indexSymbol + " downloading skipped due to the symbol has been downloaded after started the application.", asyncOp, progressReport);
                    return;
                }
                var threadCallBackUserState = new ThreadCallBackUserState(indexSymbolDownloadStatus, timeSeriesManager, false, false, true, asyncOp, progressReport
                    , threadWorkItemHelper, taskID);
                threadWorkItemHelper.AddOneWorkItemToThreadPool(1);
                ThreadPool.QueueUserWorkItem(callbackForAquireIndexSymbol, threadCallBackUserState);
            } catch (Exception ex) {
                logger.WriteException("Queue index symbol into thread pool error.", "ThreadPool", ex);
                // The second argument marks the report as an index report, matching the true used
                // by the index success and skip paths.
                var prgArg = new DataAqusitionProgressChangeEventArgs(indexSymbolDownloadStatus, true,
                                                                      percentage,
                                                                      "Queue index symbol into thread pool error.",
                                                                      ex);

                asyncOp.Post(o => progressReport(prgArg), null);
            }
        }

        /// <summary>
        /// Mirrors callbackForAquireStockSymbol: lowered priority, a cancellation check under the
        /// same lock, and exceptions logged without a progress report.
        /// </summary>
        private void callbackForAquireIndexSymbol(object obj) {
            var initialPriority = Thread.CurrentThread.Priority;
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
            ThreadWorkItemHelper threadWorkItemHelper = null;
            try {
                var state = obj as ThreadCallBackUserState;
                threadWorkItemHelper = state.ThreadWorkItemHelper;
                lock (this) {
                    if (taskHelper.IsTaskCanceled(state.TaskID))
                        return;
                }
                downloadAndPersistIndexSymbol(state.SymbolDownloadStatus, state.TimeSeriesManager, state.AsyncOp, state.ProgressReport
                    , state.TaskID);
            } catch (Exception ex) {
                logger.WriteException("Aquire index error", ex);
            }
            finally {
                if (threadWorkItemHelper != null)
                    threadWorkItemHelper.RemoveWorkItemFromThreadPool(1);

                Thread.CurrentThread.Priority = initialPriority;
            }
        }

        /// <summary>
        /// The status is saved only when a download was attempted. The task percentage is raised
        /// and a final report is posted in both cases, with the message telling them apart.
        /// </summary>
        private void downloadAndPersistIndexSymbol(DownloadStatus indexSymbolDownloadStatus, ITimeSeriesManager timerSeriesManager, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport
                                                   , string taskID) {
            string progressInfo = "Index quote downloading skipped.";
            if (needDownloadQuote(indexSymbolDownloadStatus, true)) {
                progressInfo = "Index downloaded and persisted";
                downloadAndPersistIndexBarData(indexSymbolDownloadStatus, asyncOp, progressReport, GetTaskPercentage(taskID).Percentage);
                downloadStatusDao.Update(indexSymbolDownloadStatus);
            }
            
            UpdateTaskPercentage(taskID, 1);
            var args = new DataAqusitionProgressChangeEventArgs(indexSymbolDownloadStatus, true, GetTaskPercentage(taskID).Percentage, progressInfo);
            asyncOp.Post(o => progressReport(args), null);
        }

        /// <summary>
        /// Unlike the stock path, the start date passed is LastDayInHistory itself, not the next
        /// day, so the request includes the last stored day. Persistence goes through
        /// PersistIndexHistoricalEndOfDayQuotes instead of the stock method.
        /// </summary>
        private void downloadAndPersistIndexBarData(DownloadStatus indexSymbolDownloadStatus, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, double percentage) {
            indexSymbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Started;
            var durationTimer = new PerfTimer();
            durationTimer.Start();

            var overallDurationTimer = new PerfTimer();
            overallDurationTimer.Start();

            Bar[] downloadedBarDatas = null;
            
            try {
                logger.WriteInfo("Begin to download index bar data " + indexSymbolDownloadStatus.Symbol);
                durationTimer.ResetStartTimeToNow();
                // Same today guard as the stock bar method; it leaves the status Cancelled and
                // posts no progress of its own.
                if (indexSymbolDownloadStatus.LastDayInHistory.HasValue) {
                    if (indexSymbolDownloadStatus.LastDayInHistory.Value.Date == DateTime.Now.Date) {
                        indexSymbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Cancelled;
                        logger.WriteInfo(indexSymbolDownloadStatus.Symbol + " is skipped due to quote data alreay has today's data.");
                        return;
                    }
                    downloadedBarDatas = dataDownloader.GetStockHistoricalEndOfDayQuotes(indexSymbolDownloadStatus.Symbol,
                                                                                         indexSymbolDownloadStatus.
                                                                                             LastDayInHistory.Value);
                } else
                    downloadedBarDatas = dataDownloader.GetStockHistoricalEndOfDayQuotes(indexSymbolDownloadStatus.Symbol);
                
                logger.WriteTimeInfo("Index_GetStockHistoricalEndOfDayQuotes", "Download", durationTimer.GetDurationInMilliSeconds(true));
                logger.WriteInfo("End to download index bar data " + indexSymbolDownloadStatus.Symbol);
                postIndexProgressChange(indexSymbolDownloadStatus, percentage, "Index bar data downloaded", asyncOp, progressReport);
            } catch (Exception ex) {
                // The "INDEX = " prefix is used in place of the stock template so index failures
                // can be told apart in the log.
                logger.WriteException("INDEX = " + indexSymbolDownloadStatus.Symbol, "GetStockHistoricalEndOfDayQuotes", ex);
                postIndexProgressChange(indexSymbolDownloadStatus, percentage, "Index bar data downloading failed", asyncOp, progressReport, ex);
                indexSymbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Fail;
                return;
            }

            if (downloadedBarDatas != null && downloadedBarDatas.GetLength(0) > 0) {
                logger.WriteInfo("Begin to persist index bar data " + indexSymbolDownloadStatus.Symbol);
                durationTimer.ResetStartTimeToNow();
                dataPersister.PersistIndexHistoricalEndOfDayQuotes(indexSymbolDownloadStatus.Symbol,
                                                                   downloadedBarDatas);
                logger.WriteTimeInfo("Index_GetStockHistoricalEndOfDayQuotes", "Persist", durationTimer.GetDurationInMilliSeconds(true));
                logger.WriteInfo("End to persist index bar data " + indexSymbolDownloadStatus.Symbol);

                postIndexProgressChange(indexSymbolDownloadStatus, percentage, "Index bar data persisted", asyncOp, progressReport);
                // First and last days are updated before Success is set here; the stock path does
                // it the other way round, but both leave the same final fields.
                updateFirstLastDayInHistoryQuote(indexSymbolDownloadStatus, downloadedBarDatas);
                indexSymbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Success;
                indexSymbolDownloadStatus.LastSuccessfulHistoryDownloadTime = DateTime.Now;
            } else {
                logger.WriteNoData("INDEX = " + indexSymbolDownloadStatus.Symbol, "GetStockHistoricalEndOfDayQuotes");
                postIndexProgressChange(indexSymbolDownloadStatus, percentage, "Index bar data no data", asyncOp, progressReport);
                indexSymbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.NoData;
            }
            logger.WriteTimeInfo("IndexBar", "All", overallDurationTimer.GetDurationInMilliSeconds(true));
        }

        /// <summary>
        /// Rejects calls where neither download kind is requested, before any symbol is queued.
        /// </summary>
        protected void checkParameters(bool downloadQuote, bool downloadDividend) {
            if (!downloadDividend && !downloadQuote)
                throw new ArgumentException("None of dividend and history quote downloading specified");
        }

        /// <summary>
        /// FirstDayInHistory is written only when it had no value, so an incremental batch never
        /// moves it later. LastDayInHistory is always replaced by the newest bar in this batch.
        /// Callers here pass only non-empty arrays; an empty one would set LastDayInHistory to
        /// DateTime.MinValue.
        /// </summary>
        protected static void updateFirstLastDayInHistoryQuote(DownloadStatus symbolDownloadStatus, Bar[] bars) {
            var recordFirstBarDate = false;
            if (!symbolDownloadStatus.FirstDayInHistory.HasValue)
                recordFirstBarDate = true;

            var lastDay = DateTime.MinValue;
            var firstDay = DateTime.MaxValue;
            foreach (var bar in bars) {
                if (bar.Time > lastDay)
                    lastDay = bar.Time;

                if (recordFirstBarDate && bar.Time < firstDay)
                    firstDay = bar.Time;
            }

            if (recordFirstBarDate)
                symbolDownloadStatus.FirstDayInHistory = firstDay;
            symbolDownloadStatus.LastDayInHistory = lastDay;
        }

        /// <summary>
        /// Returns the stored status, or a new one with Started outcomes and no dates. The new one
        /// is not given to the DAO here; it reaches downloadStatusDao only through a later Update.
        /// Having no dates, it makes both need-download checks return true.
        /// </summary>
        protected DownloadStatus getSymbolDownloadStatus(string symbolName) {
            var symbolDownloadStatus = downloadStatusDao.Get(symbolName);
            if (symbolDownloadStatus == null) {
                symbolDownloadStatus = new DownloadStatus();
                symbolDownloadStatus.Symbol = symbolName;
                symbolDownloadStatus.LastDividendDowloadStatus = DownloadCompletionStatus.Started;
                symbolDownloadStatus.LastQuoteDownloadStatus = DownloadCompletionStatus.Started;
                symbolDownloadStatus.LastDividendDowloadStatus = DownloadCompletionStatus.Started;
            }
            return symbolDownloadStatus;
        }

        /// <summary>
        /// Linear, case-insensitive match on index names that stops at the first hit. An empty list
        /// gives false.
        /// </summary>
        protected static bool symbolIsIndex(string symbol, List<Index> indices) {
            var isIndex = false;
            foreach (var index in indices)
                if (index.Name.ToUpper() == symbol.ToUpper()) {
                    isIndex = true;
                    break;
                }
            return isIndex;
        }

        /// <summary>
        /// Delegates to the time-series manager set in init; the constructors are the only place
        /// that manager is assigned here.
        /// </summary>
        protected string[] getStockSymbolsForIndex(string indexSymbol) {
            return timeSeriesManager.GetSymbolNamessForIndex(indexSymbol);
        }

        /// <summary>
        /// Shared by every worker thread of this instance: callbacks call Update on it, and the
        /// cancel methods persist it.
        /// </summary>
        protected IDownloadStatusDataAccessObject downloadStatusDao;
        protected ITimeSeriesManager timeSeriesManager;
    }
}
