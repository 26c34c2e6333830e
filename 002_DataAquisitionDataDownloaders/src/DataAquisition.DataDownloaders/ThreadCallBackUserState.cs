using QuantFramework.Common;
using System;
using System.ComponentModel;
using Managers;
using DataAquisition.Common;

namespace DataAquisition.DataDownloaders
{
    #region Threading Helper Classes

    /// <summary>
    /// ThreadCallBackUserState stores the information that needs to be passed around in a single thread scope, this class is mainly
    /// used for reporting the progress of an operation. As you can see, it contains a ProgressReport. By using an AsyncOperation,
    /// we are able to specifying a callback method that is specified in the business layer however executues in the framework layer.
    /// </summary>
    internal class ThreadCallBackUserState
    {
        /// <summary>
        /// Property for progress reporting method callback.
        /// </summary>
        public Action<DataAqusitionProgressChangeEventArgs> ProgressReport
        {
            get;
            set;
        }
        /// <summary>
        /// Property for passing down Async Operation.
        /// </summary>
        public AsyncOperation AsyncOp
        {
            get;
            set;
        }
        /// <summary>
        /// Property for the current DownloadStatus of the symbol.
        /// </summary>
        public DownloadStatus SymbolDownloadStatus
        {
            get;
            set;
        }

        /// <summary>
        /// The ThreadWorkItemHelper instance that provides a utility to manage the queued threads.
        /// </summary>
        public ThreadWorkItemHelper ThreadWorkItemHelper
        {
            get;
            set;
        }


        /// <summary>
        /// Flag indicating if the data should be saved as "uncategorized" data type.
        /// </summary>
        public bool IsUncategorizedSymbol
        {
            get;
            set;
        }
        /// <summary>
        /// Constructs a ThreadCallBackUserState instance for the thread pool processing.
        /// </summary>
        /// <param name="symbolDownloadStatus">The DownloadStatus on the symbol being processed.</param>
        /// <param name="isUncategorizedSymbol">Flag indicating the symbol should be saved as uncategorized data.</param>
        /// <param name="asyncOp">AsyncOperation instance used to report the upper layer to present data.</param>
        /// <param name="progressReport">The progress reporting method call back</param>
        /// <param name="threadWorkItemHelper">The ThreadWorkItemHelper instance that provides a utility to manage the queued threads.</param>
        public ThreadCallBackUserState(DownloadStatus symbolDownloadStatus, bool isUncategorizedSymbol, bool downloadQuote, bool downloadDividend, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, ThreadWorkItemHelper threadWorkItemHelper, string taskID)
        {
            init(symbolDownloadStatus, isUncategorizedSymbol, downloadQuote, downloadDividend, asyncOp, progressReport, threadWorkItemHelper, taskID, null);
        }
        /// <summary>
        /// Constructs a ThreadCallBackUserState instance for the thread pool processing, carrying a time series manager.
        /// </summary>
        /// <param name="symbolDownloadStatus">The DownloadStatus on the symbol being processed.</param>
        /// <param name="timeSeriesManager">The timew series manager contains the time series data.</param>
        /// <param name="isUncategorizedSymbol">Flag indicating the symbol should be saved as uncategorized data.</param>
        /// <param name="asyncOp">AsyncOperation instance used to report the upper layer to present data.</param>
        /// <param name="progressReport">The progress reporting method call back</param>
        /// <param name="threadWorkItemHelper">The ThreadWorkItemHelper instance that provides a utility to manage the queued threads.</param>
        public ThreadCallBackUserState(DownloadStatus symbolDownloadStatus, ITimeSeriesManager timeSeriesManager, bool isUncategorizedSymbol, bool downloadDividend, bool downloadQuote, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, ThreadWorkItemHelper threadWorkItemHelper, string taskID)
        {
            init(symbolDownloadStatus, isUncategorizedSymbol, downloadQuote, downloadDividend, asyncOp, progressReport, threadWorkItemHelper, taskID, timeSeriesManager);
        }

        private void init(DownloadStatus symbolDownloadStatus, bool isUncategorizedSymbol, bool downloadQuote, bool downloadDividend, AsyncOperation asyncOp, Action<DataAqusitionProgressChangeEventArgs> progressReport, ThreadWorkItemHelper threadWorkItemHelper, string taskID, ITimeSeriesManager timeSeriesManager)
        {
            this.SymbolDownloadStatus = symbolDownloadStatus;
            this.AsyncOp = asyncOp;
            this.ProgressReport = progressReport;
            this.ThreadWorkItemHelper = threadWorkItemHelper;
            this.IsUncategorizedSymbol = isUncategorizedSymbol;
            this.TaskID = taskID;
            this.IsDownloadDividend = downloadDividend;
            this.IsDownloadQuote = downloadQuote;
            TimeSeriesManager = timeSeriesManager;
        }

        /// <summary>
        /// The time series manager that contains the time series data.
        /// </summary>
        public ITimeSeriesManager TimeSeriesManager { get; set; }


        public string TaskID
        {
            get;
            set;
        }

    

        public bool IsDownloadQuote
        {
            get;
            set;
        }
        public bool IsDownloadDividend
        {
            get;
            set;
        }
    }






    /// <summary>
    /// Keeps track of the progress of the overall symbol downloading.
    /// </summary>
    public class SymbolDownloadPercentage
    {
        /// <summary>
        /// Number of symbols that has been downloaded so far.
        /// </summary>
        public int CompletedSymbols { get; set; }
        /// <summary>
        /// Total symbols that needs to be downloaded.
        /// </summary>
        public int TotalSymbols { get; set; }


        public SymbolDownloadPercentage(int completedSymbols, int totalSymbols)
        {
            CompletedSymbols = completedSymbols;
            TotalSymbols = totalSymbols;
        }

        /// <summary>
        /// Update the percentage class, which reflects the progress of the overall data downloading.
        /// </summary>
        /// <param name="numberOfNewDownloads">How many new downloads increments have been accomplished.</param>
        public void Update(int numberOfNewDownloads)
        {
            CompletedSymbols += numberOfNewDownloads;
        }
        /// <summary>
        /// Returns the percentage of the task accomplished.
        /// </summary>
        public double Percentage
        {
            get
            {
                if (TotalSymbols == 0)
                {
                    return 100;
                }
                return (CompletedSymbols * 100d) / TotalSymbols;
            }
        }
    }

    #endregion
}
