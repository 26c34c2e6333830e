using System.Diagnostics;

namespace DataAquisition.Common.Utilities
{
    /// <summary>
    /// Measures the duration of an operation in milliseconds.
    /// </summary>
    public class PerfTimer
    {
        private Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Starts measuring from now.
        /// </summary>
        public void Start()
        {
            stopwatch.Restart();
        }

        /// <summary>
        /// Stops measuring; the duration stays as it is until the timer is started again.
        /// </summary>
        public void Stop()
        {
            stopwatch.Stop();
        }

        /// <summary>
        /// Sets the start time to now and keeps measuring.
        /// </summary>
        public void ResetStartTimeToNow()
        {
            stopwatch.Restart();
        }

        /// <summary>
        /// Milliseconds measured since the start time.
        /// </summary>
        public double DurationInMilliSeconds
        {
            get { return stopwatch.Elapsed.TotalMilliseconds; }
        }

        /// <summary>
        /// Returns the milliseconds measured since the start time.
        /// </summary>
        /// <param name="stop">True to stop the timer first.</param>
        /// <returns>The duration in milliseconds.</returns>
        public double GetDurationInMilliSeconds(bool stop)
        {
            if (stop)
            {
                Stop();
            }
            return DurationInMilliSeconds;
        }
    }
}
