/*
 * Keeps, per symbol, the state of three kinds of download (price history, dividends, fundamental
 * data) as date ranges, last success times and completion statuses, and turns that state into one
 * comma-separated line and back. ToString writes twelve fields in a fixed order, and Parse reads
 * them back in that same order after checking the count against FIELDCOUNT, so the three must
 * change together. Equals compares the symbol ignoring case and every time to within one second,
 * and GetHashCode uses the symbol alone. StockDividendData pairs an optional date with an optional
 * dividend value.
 */
using System;
using System.Linq;

namespace QuantFramework.Common
{
    public class DownloadStatus
    {
        /// <summary>
        /// Price history group: the covered date range, the last successful download time and the
        /// outcome of the last attempt. The dividend and fundamental groups below follow the same
        /// pattern.
        /// </summary>
        private DateTime? firstDayInHistory = null;
        private DateTime? lastDayInHistory = null;
        private DateTime? lastSuccessfulHistoryDownloadTime = null;
        private DownloadCompletionStatus lastQuoteDownloadStatus = DownloadCompletionStatus.Unknown;

        private DateTime? firstDayInDividend = null;
        private DateTime? lastDayInDividend = null;
        private DateTime? lastSuccessfulDividendDownloadTime = null;
        private DownloadCompletionStatus lastDividendDowloadStatus = DownloadCompletionStatus.Unknown;

        private DateTime? lastFundamentalDataDay = null;
        private DateTime? lastSuccessfulFundamentalDownloadTime = null;
        private DownloadCompletionStatus lastFundamentalDataDownloadStatus = DownloadCompletionStatus.Unknown;


        private string symbol;

        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }


        public DateTime? LastSuccessfulHistoryDownloadTime
        {
            get { return lastSuccessfulHistoryDownloadTime; }
            set { lastSuccessfulHistoryDownloadTime = value; }
        }

        public DateTime? FirstDayInHistory
        {
            get { return firstDayInHistory; }
            set { firstDayInHistory = value; }
        }

        public DateTime? LastDayInHistory
        {
            get { return lastDayInHistory; }
            set { lastDayInHistory = value; }
        }

        public DownloadCompletionStatus LastQuoteDownloadStatus
        {
            get { return lastQuoteDownloadStatus; }
            set { lastQuoteDownloadStatus = value; }
        }

        public DateTime? FirstDayInDividend
        {
            get { return firstDayInDividend; }
            set { firstDayInDividend = value; }
        }

        public DateTime? LastDayInDividend
        {
            get { return lastDayInDividend; }
            set { lastDayInDividend = value; }
        }

        public DateTime? LastSuccessfulDividendDownloadTime
        {
            get { return lastSuccessfulDividendDownloadTime; }
            set { lastSuccessfulDividendDownloadTime = value; }
        }


        public DownloadCompletionStatus LastDividendDowloadStatus
        {
            get { return lastDividendDowloadStatus; }
            set { lastDividendDowloadStatus = value; }
        }



        public DateTime? LastFundamentalDataDay
        {
            get { return lastFundamentalDataDay; }
            set { lastFundamentalDataDay = value; }
        }

        public DateTime? LastSuccessfulFundamentalDownloadTime
        {
            get { return lastSuccessfulFundamentalDownloadTime; }
            set { lastSuccessfulFundamentalDownloadTime = value; }
        }

        public DownloadCompletionStatus LastFundamentalDataDownloadStatus
        {
            get { return lastFundamentalDataDownloadStatus; }
            set { lastFundamentalDataDownloadStatus = value; }
        }




        public DownloadStatus() { }

        /// <summary>
        /// Values come in the same order as the line written by ToString, and the
        /// lastDownloadAttemptTime argument is stored as the last successful history download time.
        /// Unlike the other dates, firstDayInDividend is a non-nullable DateTime, so callers must
        /// pass a value.
        /// </summary>
        public DownloadStatus(string symbol, DateTime? lastDownloadAttemptTime, DateTime? firstDayInHistory, DateTime? lastDayInHistory, DownloadCompletionStatus lastQuoteDownloadStatus,
            DateTime firstDayInDividend, DateTime? lastDayInDividend, DownloadCompletionStatus lastDividendDowloadStatus, DateTime? lastFundamentalDataDay, DownloadCompletionStatus lastFundamentalDataDownloadStatus)
        {

            this.symbol = symbol;
            this.lastSuccessfulHistoryDownloadTime = lastDownloadAttemptTime;
            this.firstDayInHistory = firstDayInHistory;
            this.lastDayInHistory = lastDayInHistory;
            this.lastQuoteDownloadStatus = lastQuoteDownloadStatus;

            this.firstDayInDividend = firstDayInDividend;
            this.lastDayInDividend = lastDayInDividend;
            this.lastDividendDowloadStatus = lastDividendDowloadStatus;


            this.lastFundamentalDataDay = lastFundamentalDataDay;
            this.lastFundamentalDataDownloadStatus = lastFundamentalDataDownloadStatus;
        }


        public override bool Equals(object obj)
        {

            // Anything that is not a DownloadStatus, including null, compares unequal.
            DownloadStatus status = obj as DownloadStatus;
            if (status == null)
                return false;

            // Symbols match ignoring case under the current culture, times go through
            // CompareDateTimeToSecond, and statuses must be identical. The && chain stops at the
            // first mismatch.
            return (symbol.Equals(status.symbol, StringComparison.CurrentCultureIgnoreCase) &&
                 CompareDateTimeToSecond(this.lastSuccessfulHistoryDownloadTime, status.LastSuccessfulHistoryDownloadTime) &&
                 CompareDateTimeToSecond(firstDayInHistory, status.FirstDayInHistory) &&
                 CompareDateTimeToSecond(lastDayInHistory, status.LastDayInHistory) &&
                 this.lastQuoteDownloadStatus == status.LastQuoteDownloadStatus &&


                 CompareDateTimeToSecond(firstDayInDividend, status.FirstDayInDividend) &&
                 CompareDateTimeToSecond(lastDayInDividend, status.LastDayInDividend) &&
                 CompareDateTimeToSecond(lastSuccessfulDividendDownloadTime, status.LastSuccessfulDividendDownloadTime) &&
                 this.lastDividendDowloadStatus == status.lastDividendDowloadStatus &&


                 CompareDateTimeToSecond(lastFundamentalDataDay, status.lastFundamentalDataDay) &&
                 CompareDateTimeToSecond(lastSuccessfulFundamentalDownloadTime, status.LastSuccessfulFundamentalDownloadTime) &&
                 this.lastFundamentalDataDownloadStatus == status.lastFundamentalDataDownloadStatus);

        }



        /// <summary>
        /// True when both are null, or when both hold values less than one second apart in either
        /// direction. For example, 10:00:00.2 against 10:00:01.1 differs by 0.9 s and matches,
        /// while a gap of exactly 1 s does not. One null and one value never match.
        /// </summary>
        static bool CompareDateTimeToSecond(DateTime? left, DateTime? right)
        {
            if (left == null && right == null)
                return true;

            if (left != null && right != null)
            {
                TimeSpan span = left.Value.Subtract(right.Value);
                return span.Duration() < new TimeSpan(0, 0, 1);
            }

            return false;
        }


        /// <summary>
        /// Number of comma-separated values in a status line. It must equal the placeholders in
        /// ToString and the tokens read in Parse.
        /// </summary>
        private const int FIELDCOUNT = 12;



        /// <summary>
        /// A null date formats as an empty field, which Parse reads back as null. Dates use the
        /// current culture's default format, which drops fractions of a second, so a round trip can
        /// shift a time by under a second. The one-second tolerance in Equals still treats the
        /// result as equal.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
                this.symbol,
                this.lastSuccessfulHistoryDownloadTime,
                this.firstDayInHistory,
                this.lastDayInHistory,
                this.lastQuoteDownloadStatus,

                this.firstDayInDividend,
                this.lastDayInDividend,
                this.lastSuccessfulDividendDownloadTime,
                this.lastDividendDowloadStatus,

                this.lastFundamentalDataDay,
                this.lastSuccessfulFundamentalDownloadTime,
                this.lastFundamentalDataDownloadStatus
                );
        }



        /// <summary>
        /// Rebuilds an instance from one line written by ToString. Splitting on every comma means
        /// that a symbol containing a comma gives more than twelve tokens; that case, and any other
        /// wrong count, throws InvalidOperationException before any field is read.
        /// </summary>
        public static DownloadStatus Parse(string line)
        {
            DownloadStatus status = new DownloadStatus();
            var tokens = line.Split(new char[] { ',' });

            if (tokens.Count() != FIELDCOUNT)
                throw new InvalidOperationException("Status file is corrupted.");


            status.Symbol = tokens[0];
            status.LastSuccessfulHistoryDownloadTime = StringToDateTime(tokens[1]);
            status.FirstDayInHistory = StringToDateTime(tokens[2]);
            status.LastDayInHistory = StringToDateTime(tokens[3]);
            status.LastQuoteDownloadStatus = StringToStatus(tokens[4]);


            status.FirstDayInDividend = StringToDateTime(tokens[5]);
            status.LastDayInDividend = StringToDateTime(tokens[6]);
            status.LastSuccessfulDividendDownloadTime = StringToDateTime(tokens[7]);
            status.LastDividendDowloadStatus = StringToStatus(tokens[8]);


            status.LastFundamentalDataDay = StringToDateTime(tokens[9]);
            status.LastSuccessfulFundamentalDownloadTime = StringToDateTime(tokens[10]);
            status.LastFundamentalDataDownloadStatus = StringToStatus(tokens[11]);

            return status;
        }


        /// <summary>
        /// An empty field becomes null. Text that DateTime.Parse cannot read also becomes null
        /// instead of throwing, so one bad date does not reject the line. Parsing follows the
        /// current culture, as ToString did when writing.
        /// </summary>
        static DateTime? StringToDateTime(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            DateTime? result;

            try
            {
                result = DateTime.Parse(value);
            }
            catch (FormatException)
            {
                result = null;
            }

            return result;
        }




        /// <summary>
        /// An empty field becomes Unknown. Otherwise Enum.Parse matches the member name
        /// case-sensitively and throws ArgumentException on an unknown name, so a bad status,
        /// unlike a bad date, fails the whole Parse.
        /// </summary>
        static DownloadCompletionStatus StringToStatus(string value)
        {
            if (string.IsNullOrEmpty(value))
                return DownloadCompletionStatus.Unknown;

            return (DownloadCompletionStatus)Enum.Parse(typeof(DownloadCompletionStatus), value);
        }

        /// <summary>
        /// Copies field by field through the setters. Each field is a value type, a nullable of
        /// one, or an immutable string, so the copy and the original can be changed independently.
        /// </summary>
        public DownloadStatus Copy()
        {
            DownloadStatus instance = new DownloadStatus();
            instance.Symbol = this.symbol;
            instance.LastSuccessfulHistoryDownloadTime = this.lastSuccessfulHistoryDownloadTime;
            instance.FirstDayInHistory = this.firstDayInHistory;
            instance.LastDayInHistory = this.lastDayInHistory;
            instance.LastQuoteDownloadStatus = this.lastQuoteDownloadStatus;

            instance.FirstDayInDividend = this.firstDayInDividend;
            instance.LastDayInDividend = this.lastDayInDividend;
            instance.LastSuccessfulDividendDownloadTime = this.lastSuccessfulDividendDownloadTime;
            instance.LastDividendDowloadStatus = this.lastDividendDowloadStatus;

            instance.LastFundamentalDataDay = this.lastFundamentalDataDay;
            instance.LastSuccessfulFundamentalDownloadTime = this.lastSuccessfulFundamentalDownloadTime;
            instance.LastFundamentalDataDownloadStatus = this.lastFundamentalDataDownloadStatus;
            return instance;

        }

        /// <summary>
        /// Uses only the symbol, with the same comparer as Equals, so equal instances hash alike. A
        /// null symbol hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return symbol == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(symbol);
        }
    }







    public class StockDividendData
    {
        private DateTime? date = null;

        public DateTime? Date
        {
            get { return date; }
            set { date = value; }
        }

        private double? dividendValue = null;

        public double? DividendValue
        {
            get { return dividendValue; }
            set { dividendValue = value; }
        }

        public StockDividendData() { }

        public StockDividendData(DateTime? date, double? dividendValue)
        {
            this.date = date;
            this.dividendValue = dividendValue;
        }
    }
}
