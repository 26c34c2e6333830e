using QuantFramework.Common;
using System;
namespace DataAquisition.DataDownloaders
{
    #region Event args
    /// <summary>
    /// EventArgs that is sent when the status of data aquisition progress is changed.
    /// </summary>
    public class DataAqusitionProgressChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// Download status for the current downloading symbol.
        /// </summary>
        public DownloadStatus SymbolDownloadStatus { get; set; }
        /// <summary>
        /// Indicated the percentage of data that has been downloaded by the data aquisition service.
        /// </summary>
        public double Percentage { get; set; }
        private bool isIndex;
        /// <summary>
        /// Indicates whether the current symbol being downloaded is index.
        /// </summary>
        public bool IsIndex { get { return isIndex; } set { isIndex = value; } }

        private Exception exception;
        /// <summary>
        /// The exception thrown by the data downloader while downloading/persisting data. This property is null if download is successful for
        /// the current symbol.
        /// </summary>
        public Exception Exception { get { return exception; } set { exception = value; } }
        private string message;
        /// <summary>
        /// Message that is associated with the progress change event.
        /// </summary>
        public string Message { get { return message; } set { message = value; } }


        /// <summary>
        /// Constructor that initializes all the properties.
        /// </summary>
        /// <param name="symbolDownloadStatus">The download status for the current downloading symbol.</param>
        /// <param name="isIndex">Indicates whether the current symbol being downloaded is index.</param>
        /// <param name="percentage">Indicated the percentage of data that has been downloaded by the data aquisition service.</param>
        /// <param name="message">Message to be associated with the current progress event.</param>
        public DataAqusitionProgressChangeEventArgs(DownloadStatus symbolDownloadStatus, bool isIndex, double percentage, string message)
        {
            init(symbolDownloadStatus, isIndex, percentage, message, null);

        }

        /// <summary>
        /// Constructor that initializes all the properties.
        /// </summary>
        /// <param name="symbolDownloadStatus">The download status for the current downloading symbol.</param>
        /// <param name="isIndex">Indicates whether the current symbol being downloaded is index.</param>
        /// <param name="percentage">Indicated the percentage of data that has been downloaded by the data aquisition service.</param>
        /// <param name="message">Message to be associated with the current progress event.</param>
        /// <param name="exception">Exception to be associated with the current progress event.</param>
        public DataAqusitionProgressChangeEventArgs(DownloadStatus symbolDownloadStatus, bool isIndex, double percentage, string message, Exception exception)
        {
            init(symbolDownloadStatus, isIndex, percentage, message, exception);

        }

        private void init(DownloadStatus symbolDownloadStatus, bool isIndex, double percentage, string message, Exception exception)
        {
            Percentage = percentage;
            IsIndex = isIndex;
            SymbolDownloadStatus = symbolDownloadStatus;
            Message = message;
            Exception = exception;
        }
    }



    #endregion
}
