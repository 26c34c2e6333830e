/*
 * Base class for data-acquisition services that caps the process thread pool, tracks per-task
 * symbol download progress and relays progress reports to a caller. Construction reads the pool's
 * current limits and then sets the worker limit through NumberOfThreads, which changes the pool
 * for the whole process. Task status queries and cancellation pass straight to a TaskHelper.
 * Derived classes call InitTaskPercentage for a task before UpdateTaskPercentage or
 * GetTaskPercentage, all under a lock on the instance, and use the post methods to send progress
 * events through an AsyncOperation when detailed reporting is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuantFramework.Common;
using System.ComponentModel;
using System.Threading;
using Managers;

namespace DataAquisition.DataDownloaders
{
    public abstract class DataAquisitionServiceBase
    {

        /// <summary>
        /// Upper bound checked by the NumberOfThreads setter; a request above it throws.
        /// </summary>
        public const int MaximuNumberOfThreads = 25;
        /// <summary>
        /// Read in init before any change to the pool; the setter passes it back unchanged, so only
        /// the worker limit moves.
        /// </summary>
        protected int defaultCompletionPortThreads;
        protected int defaultWorkerThreads;
        
        /// <summary>
        /// Field initializers run before constructor bodies, so the two-argument constructor hands
        /// this value of 10 to init.
        /// </summary>
        protected int numberOfThreads = 10;
        
        protected DataDownloader dataDownloader;
        protected DataPersistenceLayer dataPersister;
        protected Common.Utilities.XmlLogger logger;
        private bool isPostDetailProgressChange;
        private Dictionary<string, SymbolDownloadPercentage> taskPercentages = new Dictionary<string, SymbolDownloadPercentage>();

        protected TaskHelper taskHelper = new TaskHelper();

        public DataAquisitionServiceBase(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, int numberOfThreads)
        {
            init(dataDownloader, dataPersister, numberOfThreads);
        }

        /// <summary>
        /// Passes the current field value, so the request is 10 before the setter raises it to the
        /// processor count.
        /// </summary>
        public DataAquisitionServiceBase(DataDownloader dataDownloader, DataPersistenceLayer dataPersister)
        {
            init(dataDownloader, dataPersister, numberOfThreads);
        }

        /// <summary>
        /// Reads the pool limits first because the NumberOfThreads setter needs
        /// defaultCompletionPortThreads already set.
        /// </summary>
        protected void init(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, int numberOfThreads)
        {
            ThreadPool.GetMaxThreads(out defaultWorkerThreads, out defaultCompletionPortThreads);

            this.dataDownloader = dataDownloader;
            this.dataPersister = dataPersister;
            this.NumberOfThreads = numberOfThreads;
        }

        public Common.Utilities.XmlLogger XmlLogger
        {
            get
            {
                return logger;
            }
            // A null value is ignored and the previous logger stays; a logger that is not yet
            // started is started on assignment.
            set
            {
                if (value != null)
                {
                    logger = value;
                }
                if (value != null && !value.Started)
                {
                    logger.Start();
                }
            }
        }

        public bool IsPostDetailProgressChange
        {
            get { return isPostDetailProgressChange; }
            set { isPostDetailProgressChange = value; }
        }

        /// <summary>
        /// Task status checks and cancellation pass through to taskHelper by taskID; they are
        /// virtual so subclasses can replace the tracking.
        /// </summary>
        public virtual bool IsTaskActive(string taskID)
        {
            return taskHelper.IsTaskActive(taskID);
        }

        public virtual bool IsTaskCompleted(string taskID)
        {
            return taskHelper.IsTaskCompleted(taskID);
        }

        public virtual bool IsTaskCanceled(string taskID)
        {
            return taskHelper.IsTaskCanceled(taskID);
        }

        public virtual void CancelTask(string taskID)
        {
            taskHelper.CancelTask(taskID);
        }

        public virtual void CancelAllTasks()
        {
            taskHelper.CancelAllTasks();
        }

        /// <summary>
        /// The setter accepts 1 to MaximuNumberOfThreads, then raises the value to at least the
        /// processor count. For example, 4 requested on 8 processors stores 8. On a machine with
        /// more than 25 processors the stored value can exceed the maximum.
        /// </summary>
        public int NumberOfThreads
        {
            get { return numberOfThreads; }
            set
            {
                if (value <= 0 || value > MaximuNumberOfThreads)
                    throw new ApplicationException("The specified number of threads is either less than 1 or larger than " + MaximuNumberOfThreads + ".");

                // The pool refuses a maximum below the processor count.
                numberOfThreads = Math.Max(value, Environment.ProcessorCount);
                // This limit applies to the process-wide pool, so it affects every other pool user
                // as well.
                ThreadPool.SetMaxThreads(numberOfThreads, defaultCompletionPortThreads);
            }
        }

        /// <summary>
        /// Starts a task at zero downloaded symbols. Calling it again with the same taskID replaces
        /// that task's progress instead of throwing.
        /// </summary>
        protected void InitTaskPercentage(string taskID, int totalNumberOfSymbols)
        {
            lock (this)
            {
                if (!taskPercentages.Keys.Contains(taskID))
                {
                    taskPercentages.Add(taskID, new SymbolDownloadPercentage(0, totalNumberOfSymbols));
                }
                else
                {
                    taskPercentages[taskID] = new SymbolDownloadPercentage(0, totalNumberOfSymbols);
                }
            }
        }

        /// <summary>
        /// Throws for any taskID that was not passed to InitTaskPercentage first.
        /// </summary>
        protected SymbolDownloadPercentage GetTaskPercentage(string taskID)
        {
            lock (this)
            {
                if (taskPercentages.Keys.Contains(taskID))
                {
                    return taskPercentages[taskID];
                }
                else
                {
                    throw new InvalidOperationException("Can not find the taskID (" + taskID + ") for symbol download percentage list.");
                }
            }
        }

        /// <summary>
        /// Takes the same lock that GetTaskPercentage takes. Monitor locks are reentrant, so the
        /// nested lock does not block.
        /// </summary>
        protected void UpdateTaskPercentage(string taskID, int numberOfNewDownloadedSymbols)
        {
            lock (this)
            {
                var symbolPercentage = GetTaskPercentage(taskID);
                symbolPercentage.Update(numberOfNewDownloadedSymbols);
            }
        }

        /// <summary>
        /// Builds the event args on the calling thread and posts the report to the AsyncOperation's
        /// synchronization context. Nothing is sent when IsPostDetailProgressChange is false. The
        /// true argument marks the report as being about an index symbol.
        /// </summary>
        protected void postIndexProgressChange(DownloadStatus indexSymbolDownloadStatus, double percentage, string message, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport)
        {
            if (this.isPostDetailProgressChange)
            {
                DataAqusitionProgressChangeEventArgs eventArgs = new DataAqusitionProgressChangeEventArgs(indexSymbolDownloadStatus, true, percentage, message);
                asyncOp.Post(delegate
                {
                    progressReport(eventArgs);
                }, null);
            }
        }

        /// <summary>
        /// Same as the overload above, with the exception attached to the event args.
        /// </summary>
        protected void postIndexProgressChange(DownloadStatus indexSymbolDownloadStatus, double percentage, string message, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Exception ex)
        {
            if (this.isPostDetailProgressChange)
            {
                DataAqusitionProgressChangeEventArgs eventArgs = new DataAqusitionProgressChangeEventArgs(indexSymbolDownloadStatus, true, percentage, message, ex);
                asyncOp.Post(delegate
                {
                    progressReport(eventArgs);
                }, null);
            }
        }

        /// <summary>
        /// Stock counterpart of the index method: passes false as the index flag and posts only
        /// when detailed reporting is on.
        /// </summary>
        protected void postStockProgressChange(DownloadStatus stockSymbolDownloadStatus, double percentage, string message, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport)
        {
            if (this.isPostDetailProgressChange)
            {
                DataAqusitionProgressChangeEventArgs eventArgs = new DataAqusitionProgressChangeEventArgs(stockSymbolDownloadStatus, false, percentage, message);
                asyncOp.Post(delegate
                {
                    progressReport(eventArgs);
                }, null);
            }
        }

        /// <summary>
        /// Stock overload that also carries the exception.
        /// </summary>
        protected void postStockProgressChange(DownloadStatus stockSymbolDownloadStatus, double percentage, string message, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, Exception ex)
        {
            if (this.isPostDetailProgressChange)
            {
                DataAqusitionProgressChangeEventArgs eventArgs = new DataAqusitionProgressChangeEventArgs(stockSymbolDownloadStatus, false, percentage, message, ex);
                asyncOp.Post(delegate
                {
                    progressReport(eventArgs);
                }, null);
            }
        }

    }
}
