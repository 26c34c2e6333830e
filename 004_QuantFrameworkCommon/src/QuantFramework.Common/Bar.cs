/*
 * Holds one price bar (open, high, low, close, adjusted close, volume and time) in private fields
 * exposed through read-write properties. Price picks one of these values, or the high-low
 * midpoint, according to a PriceType. ToString writes the bar as a single comma-separated line.
 */
using System;


namespace QuantFramework.Common
{
    public class Bar
    {
        public Bar() { }

        /// <summary>
        /// Arguments run open, close, adjusted close, high, low, which is a different order from
        /// the one ToString writes.
        /// </summary>
        public Bar(double open, double close, double adj_Close, double high, double low, uint volume, DateTime time)
        {
            this.open = open;
            this.close = close;
            this.adj_Close = adj_Close;
            this.high = high;
            this.low = low;
            this.volume = volume;
            this.time = time;
        }


        private double open;
        private double close;
        private double adj_Close;
        private double high;
        private double low;

        private uint volume;

        /// <summary>
        /// A bar built with the parameterless constructor keeps this minimum time and zero prices
        /// and volume until its properties are set.
        /// </summary>
        private DateTime time = DateTime.MinValue;




        public double Open
        {
            get { return open; }
            set { open = value; }
        }


        public double Close
        {
            get { return close; }
            set { close = value; }
        }

        public double Adj_Close
        {
            get { return adj_Close; }
            set { adj_Close = value; }
        }



        public double High
        {
            get { return high; }
            set { high = value; }
        }

        public double Low
        {
            get { return low; }
            set { low = value; }
        }


        public uint Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public double Price(PriceType type)
        {
            switch (type)
            {
                case PriceType.PRICE_OPEN:
                    return open;

                case PriceType.PRICE_HIGH:
                    return high;

                case PriceType.PRICE_LOW:
                    return low;

                case PriceType.PRICE_CLOSE:
                    return close;

                // Median is the high-low midpoint; for example, high 12 and low 10 give 11.
                case PriceType.PRICE_MEDIAN:
                    return (high + low) / 2;

                // Any PriceType value not matched above falls back to the close.
                default:
                    return close;
            }
        }

        public override string ToString()
        {
            // Fields are written as time, open, high, low, close, volume, then adjusted close.
            return string.Format("{0},{1},{2},{3},{4},{5},{6}", time.ToString(), open.ToString(), high.ToString(), low.ToString(), close.ToString(), volume.ToString(), Adj_Close.ToString());
        }
    }
}
