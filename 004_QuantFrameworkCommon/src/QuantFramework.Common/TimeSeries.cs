/*
 * TimeSeries<T> holds a list of data points together with a frequency and a start and end time.
 * TimeInterval describes a time range with optional bounds and a frequency.
 */
using System;
using System.Collections.Generic;


namespace QuantFramework.Common
{
    public class TimeSeries<T>
    {
        private TimeSeriesFrequency frequency = TimeSeriesFrequency.Daily;
        private DateTime startTime = DateTime.MinValue;
        /// <summary>
        /// These defaults make the range unbounded, from MinValue to MaxValue, with Daily
        /// frequency.
        /// </summary>
        private DateTime endTime = DateTime.MaxValue;
        private List<T> dataArray = new List<T>();

        public TimeSeriesFrequency Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }


        /// <summary>
        /// The setter replaces the whole list, and DataSize then counts the new list. Nothing ties
        /// the list contents to StartTime or EndTime.
        /// </summary>
        public List<T> DataArray
        {
            get { return dataArray; }
            set { dataArray = value; }
        }

        public int DataSize
        {
            get { return dataArray.Count; }
        }


        /// <summary>
        /// Returns default(T), which is null for reference types, for any time stamp. The method is
        /// virtual, so a derived class can supply a lookup.
        /// </summary>
        public virtual T GetDataByTimeStamp(DateTime timeStamp)
        {
            return default(T);
        }
    }

    public class TimeInterval
    {
        public override string ToString()
        {
            return String.Format("StartTime: {0}, EndTime: {1}, Frequency: {2}", StartTime, EndTime, Frequency);
        }

        public TimeSeriesFrequency Frequency
        {
            get;
            set;
        }


        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
    }
}
