/*
 * Holds per-stock fundamentals and analyst ratings. StockFundamentalData carries earnings,
 * dividend, valuation and share-count figures as nullables, where null means not available, plus a
 * Time that defaults to DateTime.MinValue. Its three text properties enforce maximum lengths in
 * their setters through checkFieldSize, which rejects over-long text with an ArgumentException but
 * lets null and empty through. StockRatingData pairs a rating source and value with a date.
 */
using System;


namespace QuantFramework.Common
{
    public class StockFundamentalData
    {
        public StockFundamentalData() { }

        /// <summary>
        /// Assigns the backing fields directly rather than through the properties. The length
        /// limits on More_Info, Notes and Stock_Exchange are therefore not checked for values
        /// passed here, only for later assignments through those setters.
        /// </summary>
        public StockFundamentalData(DateTime time, double? dividend_Per_Share, double? earnings_Per_Share, double? ePS_Estimate_Current_Year,
            double? ePS_Estimate_Next_Quarter, double? ePS_Estimate_Next_Year, long? eBITDA, string more_Info, string notes, double? price_Book_Ratio,
            double? price_Sales_Ratio, DateTime? ex_Dividend_Date, DateTime? dividend_Pay_Date, double? pEG_Ratio, double? short_Ratio, double? one_Year_Target_Price,
            ulong? float_Shares, string stock_Exchange, DateTime? last_Trade_Date)
        {
            this.time = time;
            this.dividend_Per_Share = dividend_Per_Share;
            this.earnings_Per_Share = earnings_Per_Share;
            this.ePS_Estimate_Current_Year = ePS_Estimate_Current_Year;
            this.ePS_Estimate_Next_Quarter = ePS_Estimate_Next_Quarter;
            this.ePS_Estimate_Next_Year = ePS_Estimate_Next_Year;
            this.eBITDA = eBITDA;
            this.more_Info = more_Info;
            this.notes = notes;
            this.price_Book_Ratio = price_Book_Ratio;
            this.price_Sales_Ratio = price_Sales_Ratio;
            this.ex_Dividend_Date = ex_Dividend_Date;
            this.dividend_Pay_Date = dividend_Pay_Date;
            this.pEG_Ratio = pEG_Ratio;
            this.short_Ratio = short_Ratio;
            this.one_Year_Target_Price = one_Year_Target_Price;
            this.float_Shares = float_Shares;
            this.stock_Exchange = stock_Exchange;
            this.last_Trade_Date = last_Trade_Date;
        }


        /// <summary>
        /// Not nullable, so a record built with the parameterless constructor reports
        /// DateTime.MinValue until Time is set.
        /// </summary>
        private DateTime time = DateTime.MinValue;

        private double? dividend_Per_Share = null;
        private double? earnings_Per_Share = null;
        private double? ePS_Estimate_Current_Year = null;
        private double? ePS_Estimate_Next_Quarter = null;
        private double? ePS_Estimate_Next_Year = null;
        /// <summary>
        /// EBITDA is kept as a whole number (long?) and the share float as an unsigned count
        /// (ulong?), unlike the double? ratios around them.
        /// </summary>
        private long? eBITDA = null;
        private string more_Info = null;
        private string notes = null;
        private double? price_Book_Ratio = null;
        private double? price_Sales_Ratio = null;
        private DateTime? ex_Dividend_Date = null;
        private DateTime? dividend_Pay_Date = null;
        private double? pEG_Ratio = null;
        private double? short_Ratio = null;
        private double? one_Year_Target_Price = null;
        private ulong? float_Shares = null;
        private string stock_Exchange = null;
        private DateTime? last_Trade_Date = null;


        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public double? Dividend_Per_Share
        {
            get { return dividend_Per_Share; }
            set { dividend_Per_Share = value; }
        }

        public double? Earnings_Per_Share
        {
            get { return earnings_Per_Share; }
            set { earnings_Per_Share = value; }
        }

        public double? EPS_Estimate_Current_Year
        {
            get { return ePS_Estimate_Current_Year; }
            set { ePS_Estimate_Current_Year = value; }
        }

        public double? EPS_Estimate_Next_Quarter
        {
            get { return ePS_Estimate_Next_Quarter; }
            set { ePS_Estimate_Next_Quarter = value; }
        }

        public double? EPS_Estimate_Next_Year
        {
            get { return ePS_Estimate_Next_Year; }
            set { ePS_Estimate_Next_Year = value; }
        }

        public long? EBITDA
        {
            get { return eBITDA; }
            set { eBITDA = value; }
        }

        public string More_Info
        {
            get { return more_Info; }
            set
            {
                // Allows up to 20 characters, and null or empty is accepted. A longer value throws
                // before the field changes, so the old value stays in place.
                checkFieldSize("More Info", "StockFundamentalData", 20, value);
                more_Info = value;
            }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                // Same check with a 30-character limit: a 31-character note throws, and a
                // 30-character one is kept.
                checkFieldSize("Notes", "StockFundamentalData", 30, value);
                notes = value;
            }
        }

        public double? Price_Book_Ratio
        {
            get { return price_Book_Ratio; }
            set { price_Book_Ratio = value; }
        }

        public double? Price_Sales_Ratio
        {
            get { return price_Sales_Ratio; }
            set { price_Sales_Ratio = value; }
        }

        public DateTime? Ex_Dividend_Date
        {
            get { return ex_Dividend_Date; }
            set { ex_Dividend_Date = value; }
        }

        public DateTime? Dividend_Pay_Date
        {
            get { return dividend_Pay_Date; }
            set { dividend_Pay_Date = value; }
        }

        public double? PEG_Ratio
        {
            get { return pEG_Ratio; }
            set { pEG_Ratio = value; }
        }

        public double? Short_Ratio
        {
            get { return short_Ratio; }
            set { short_Ratio = value; }
        }

        public double? One_Year_Target_Price
        {
            get { return one_Year_Target_Price; }
            set { one_Year_Target_Price = value; }
        }

        public ulong? Float_Shares
        {
            get { return float_Shares; }
            set { float_Shares = value; }
        }

        public string Stock_Exchange
        {
            get { return stock_Exchange; }
            set
            {
                // Same 20-character limit as More_Info.
                checkFieldSize("Stock Exchange", "StockFundamentalData", 20, value);
                stock_Exchange = value;
            }
        }

        public DateTime? Last_Trade_Date
        {
            get { return last_Trade_Date; }
            set { last_Trade_Date = value; }
        }

        /// <summary>
        /// Stricter variant that throws ArgumentException when the value is null, empty, or longer
        /// than length. With length 20, both "" and a 21-character string are rejected.
        /// </summary>
        private void checkNullAndFieldSize(string fieldName, string tableName, int length, string value)
        {
            if (String.IsNullOrEmpty(value) || value.Length > length)
            {
                throw new ArgumentException(string.Format("{0} in {1} can not be null or longer than {2}. Value: {3}", fieldName, tableName, length, value));
            }
        }

        /// <summary>
        /// Lets null and empty values through, and throws only for text longer than length, putting
        /// the field and table names in the message. With length 20, 20 characters pass and 21
        /// throw.
        /// </summary>
        private void checkFieldSize(string fieldName, string tableName, int length, string value)
        {
            if (!String.IsNullOrEmpty(value) && value.Length > length)
            {
                throw new ArgumentException(string.Format("{0} in {1} can not be null or longer than {2}. Value: {3}", fieldName, tableName, length, value));
            }
        }
    }


    public class StockRatingData
    {
        private string ratingSource;

        public string RatingSource
        {
            get { return ratingSource; }
            set { ratingSource = value; }
        }
        private float rating;

        public float Rating
        {
            get { return rating; }
            set { rating = value; }
        }
        /// <summary>
        /// A rating built without a date reports DateTime.MinValue.
        /// </summary>
        private DateTime date = DateTime.MinValue;

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public StockRatingData() { }

        public StockRatingData(string ratingSource, float rating, DateTime date)
        {
            this.ratingSource = ratingSource;
            this.rating = rating;
            this.date = date;
        }
    }
}
