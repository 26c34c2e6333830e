/*
 * Finds the highest or lowest price of a chosen PriceType across a range of bars in a price
 * series.
 */
using System.Xml.Serialization;

namespace QuantFramework.Common
{
    public class Utilities
    {       

        /// <summary>
        /// Scans indexes from `from` up to but not including `to`, after clamping: `to` is raised
        /// to `from` when smaller, `from` to at least 0, and `to` to at most DataSize. An empty
        /// range returns double.MinValue; for example, from 5 and to 3 gives to = 5 and no bars.
        /// </summary>
        public static double GetMaxPrice(TimeSeries<Bar> priceSeries, int from, int to, PriceType type)
        {
            double currentPrice = 0;
            double maxHigh = double.MinValue;

            if (from > to)
                to = from;

            if (from < 0)
                from = 0;

            if (to > priceSeries.DataSize)
                to = priceSeries.DataSize;

            for (int i = from; i < to; ++i)
            {
                currentPrice = priceSeries.DataArray[i].Price(type);
                if (maxHigh < currentPrice)
                    maxHigh = currentPrice;
            }

            return maxHigh;
        }

        /// <summary>
        /// Uses the same clamping and half-open range as GetMaxPrice. An empty range returns
        /// double.MaxValue.
        /// </summary>
        public static double GetMinPrice(TimeSeries<Bar> priceSeries, int from, int to, PriceType type)
        {
            double currentLow = 0;
            double minLow = double.MaxValue;


            if (from > to)
                to = from;

            if (from < 0)
                from = 0;

            if (to > priceSeries.DataSize)
                to = priceSeries.DataSize;

            for (int i = from; i < to; ++i)
            {
                currentLow = priceSeries.DataArray[i].Price(type);
                if (minLow > currentLow)
                    minLow = currentLow;
            }

            return minLow;
        }
    }
}
