/*
 * Holds one quote snapshot for an index: the last trade time and price, the open, the day's low
 * and high, the 52-week low and high, and the previous close. Each value is nullable, so a field
 * left unset stays null instead of reading as zero. Values come either through the eight-argument
 * constructor or one at a time through the properties. No ordering between the values is enforced,
 * and the setters store exactly what they are given.
 */
using System;
namespace QuantFramework.Common
{
    public class IndexValue
    {
        /// <summary>
        /// The explicit null initializers repeat the default for nullable fields, so either
        /// constructor starts from all-null values.
        /// </summary>
        DateTime? last_Trade_Time = null;
        double? last_Trade_Price = null;
        double? open = null;
        double? day_Low = null;
        double? day_High = null;
        double? fifty_Two_Week_Low = null;
        double? fifty_Two_Week_High = null;
        double? previous_Close = null;

        public DateTime? Last_Trade_Time
        {
            get
            {
                return last_Trade_Time;
            }
            set
            {
                last_Trade_Time = value;
            }
        }

        public double? Last_Trade_Price
        {
            get
            {
                return last_Trade_Price;
            }
            set
            {
                last_Trade_Price = value;
            }
        }

        public double? Open
        {
            get
            {
                return open;
            }
            set
            {
                open = value;
            }
        }

        public double? Day_Low
        {
            get
            {
                return day_Low;
            }
            set
            {
                day_Low = value;
            }
        }

        public double? Day_High
        {
            get
            {
                return day_High;
            }
            set
            {
                day_High = value;
            }
        }

        public double? Fifty_Two_Week_Low
        {
            get
            {
                return fifty_Two_Week_Low;
            }
            set
            {
                fifty_Two_Week_Low = value;
            }
        }

        public double? Fifty_Two_Week_High
        {
            get
            {
                return fifty_Two_Week_High;
            }
            set
            {
                fifty_Two_Week_High = value;
            }
        }

        public double? Previous_Close
        {
            get
            {
                return previous_Close;
            }
            set
            {
                previous_Close = value;
            }
        }

        /// <summary>
        /// Leaves all eight values null, for callers that fill in only the properties they have.
        /// </summary>
        public IndexValue()
        {
        }

        /// <summary>
        /// Arguments follow the field declaration order. The seven price parameters all share the
        /// type double?, so swapping two of them still compiles. Call sites must keep this exact
        /// order.
        /// </summary>
        public IndexValue(DateTime? last_Trade_Time, double? last_Trade_Price, double? open, double? day_Low, double? day_High, double? fifty_Two_Week_Low, double? fifty_Two_Week_High, double? previous_Close)
        {
            this.last_Trade_Time = last_Trade_Time;
            this.last_Trade_Price = last_Trade_Price;
            this.open = open;
            this.day_Low = day_Low;
            this.day_High = day_High;
            this.fifty_Two_Week_Low = fifty_Two_Week_Low;
            this.fifty_Two_Week_High = fifty_Two_Week_High;
            this.previous_Close = previous_Close;
        }


    }
}
