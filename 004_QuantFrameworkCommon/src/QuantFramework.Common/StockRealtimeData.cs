/*
 * Holds one real-time quote snapshot for a stock: the last trade time, the ask, bid and last-trade
 * prices, each with a separate _Realtime variant, and the ask, bid, last-trade and average daily
 * volume sizes. Every value is nullable and starts as null, so a quote can be only partly filled.
 */
using System;
namespace QuantFramework.Common
{
    public class StockRealTimeData
    {
        private DateTime? last_Trade_Time = null;

        public DateTime? Last_Trade_Time
        {
            get { return last_Trade_Time; }
            set { last_Trade_Time = value; }
        }


        /// <summary>
        /// Each price has two double? slots, a plain one and a _Realtime one. They are set
        /// independently, and neither is derived from the other.
        /// </summary>
        private double? ask = null;
        private double? ask_Realtime = null;

        /// <summary>
        /// Sizes and volumes are unsigned counts (ulong?), so they cannot hold negative numbers.
        /// </summary>
        private ulong? ask_Size = null;


        private double? bid = null;
        private double? bid_Realtime = null;

        private ulong? bid_Size = null;


        private ulong? average_Daily_Volume = null;

        private double? last_Trade_Price = null;
        private double? last_Trade_Price_Realtime = null;
        private ulong? last_Trade_Size = null;


        public double? Ask
        {
            get { return ask; }
            set { ask = value; }
        }

        public double? Ask_Realtime
        {
            get { return ask_Realtime; }
            set { ask_Realtime = value; }
        }

        public ulong? Ask_Size
        {
            get { return ask_Size; }
            set { ask_Size = value; }
        }

        public double? Bid
        {
            get { return bid; }
            set { bid = value; }
        }

        public double? Bid_Realtime
        {
            get { return bid_Realtime; }
            set { bid_Realtime = value; }
        }

        public ulong? Bid_Size
        {
            get { return bid_Size; }
            set { bid_Size = value; }
        }

        public ulong? Average_Daily_Volume
        {
            get { return average_Daily_Volume; }
            set { average_Daily_Volume = value; }
        }



        public double? Last_Trade_Price
        {
            get { return last_Trade_Price; }
            set { last_Trade_Price = value; }
        }

        public double? Last_Trade_Price_Realtime
        {
            get { return last_Trade_Price_Realtime; }
            set { last_Trade_Price_Realtime = value; }
        }

        public ulong? Last_Trade_Size
        {
            get { return last_Trade_Size; }
            set { last_Trade_Size = value; }
        }



        public StockRealTimeData() { }


        /// <summary>
        /// Takes all eleven values by position, grouped as time, ask, bid, volume and last trade,
        /// and stores them without checks. Neighbouring parameters share types (double?, double?,
        /// ulong?), so a swapped pair still compiles and lands in the wrong property.
        /// </summary>
        public StockRealTimeData(DateTime? last_Trade_Time,
            double? ask,
            double? ask_Realtime,
            ulong? ask_Size,
            double? bid,
            double? bid_Realtime,
            ulong? bid_Size,
            ulong? average_Daily_Volume,
            double? last_Trade_Price,
            double? last_Trade_Price_Realtime,
            ulong? last_Trade_Size)
        {
            this.last_Trade_Time = last_Trade_Time;

            this.ask = ask;
            this.ask_Realtime = ask_Realtime;
            this.ask_Size = ask_Size;

            this.bid = bid;
            this.bid_Realtime = bid_Realtime;
            this.bid_Size = bid_Size;

            this.average_Daily_Volume = average_Daily_Volume;

            this.last_Trade_Price = last_Trade_Price;
            this.last_Trade_Price_Realtime = last_Trade_Price_Realtime;
            this.last_Trade_Size = last_Trade_Size;
        }

    }
}
