/*
 * Holds one symbol's bar series and exposes each bar as a StockDataInstance that knows its
 * position. Each constructor first loads the series, through PlatformTimeSeriesManager or a given
 * FileSystemTimeSeriesManager. It then builds one instance per bar with null fundamental data, so
 * the instances array matches the series in length and order.
 */
using QuantFramework.Common;
using System;

namespace Managers
{
    public class StockInstrument : Instrument
    {
        TimeSeries<Bar> historicalQuotes = new TimeSeries<Bar>();
        bool isQuotePopulated = false;
        StockDataInstance[] instances;

        /// <summary>
        /// Loading happens before the array is sized, because its length is the loaded DataSize;
        /// instance i wraps DataArray[i].
        /// </summary>
        public StockInstrument(string symbol, DateTime start, DateTime end, TimeSeriesFrequency frequency)
        {
            Symbol = symbol;
            InitHistoricalQuotes(start, end, frequency);
            instances = new StockDataInstance[historicalQuotes.DataSize];
            for (int i = 0; i < historicalQuotes.DataSize; i++)
            {
                instances[i] = new StockDataInstance(historicalQuotes.DataArray[i], null, this, i);
            }
        }

        public StockInstrument(FileSystemTimeSeriesManager fstsm, string symbol, DateTime start, DateTime end, TimeSeriesFrequency frequency)
        {
            Symbol = symbol;
            InitHistoricalQuotes(fstsm, start, end, frequency);
            instances = new StockDataInstance[historicalQuotes.DataSize];
            for (int i = 0; i < historicalQuotes.DataSize; i++)
            {
                instances[i] = new StockDataInstance(historicalQuotes.DataArray[i], null, this, i);
            }
        }

        /// <summary>
        /// Called by constructor with default settings, but can also force 
        /// a futher download if it is a testing environment and new settings
        /// are required
        /// </summary>
        public void InitHistoricalQuotes(DateTime start, DateTime end, TimeSeriesFrequency frequency)
        {
            // Once populated, later calls return without loading, whatever arguments they pass.
            if (!isQuotePopulated)
            {
                // These settings only carry the arguments into the load call; the series object is
                // then replaced by the returned one.
                historicalQuotes.StartTime = start;
                historicalQuotes.EndTime = end;
                historicalQuotes.Frequency = frequency;
                historicalQuotes = PlatformTimeSeriesManager.GetTimeSeries(historicalQuotes.StartTime, historicalQuotes.EndTime, historicalQuotes.Frequency, this.Symbol);
                // A null series or DataArray throws, so a constructed instrument always holds a
                // loaded series.
                if (historicalQuotes != null && historicalQuotes.DataArray != null)
                {
                    isQuotePopulated = true;
                }
                else
                {
                    throw new Exception("data population failed...");
                }
            }
        }

        public void InitHistoricalQuotes(FileSystemTimeSeriesManager fstsm,DateTime start, DateTime end, TimeSeriesFrequency frequency)
        {
            if (!isQuotePopulated)
            {
                historicalQuotes.StartTime = start;
                historicalQuotes.EndTime = end;
                historicalQuotes.Frequency = frequency;
                // A missing symbol file makes GetTimeSeries return null, which ends in the
                // exception below.
                historicalQuotes = fstsm.GetTimeSeries(historicalQuotes.StartTime, historicalQuotes.EndTime, historicalQuotes.Frequency, this.Symbol);
                if (historicalQuotes != null && historicalQuotes.DataArray != null)
                {
                    isQuotePopulated = true;
                }
                else
                {
                    throw new Exception("data population failed...");
                }
            }
        }

        public bool IsQuotePopulated
        {
            get { return isQuotePopulated; }
        }

        public virtual TimeSeries<Bar> HistoricalQuotes
        {
            get { return historicalQuotes; }
        }

        public virtual StockDataInstance[] StockDataInstances
        {
            get { return instances; }
        }
    }
}
