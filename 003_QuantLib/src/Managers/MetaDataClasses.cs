/*
 * Metadata types for browsing the series store: a named base whose ToString yields the name, an
 * industry, an index with an optional historical date range, and an abstract instrument with
 * overridable descriptive properties.
 */
using System;
using QuantFramework.Common;

namespace Managers
{
    public class MetaDataClass
    {
        public string Name { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }

    public class Industry : MetaDataClass
    {
        public Industry():base()
        {
        }
    }

    public class Index : MetaDataClass
    {
        public string IndexName { get; set; }
        /// <summary>
        /// Null means no date is known; nothing here enforces StartDate before EndDate.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool HasHistoricalData { get; set; }

        /// <summary>
        /// Dates appear only when HasHistoricalData is set; a null date formats as empty text.
        /// </summary>
        public override string ToString()
        {
            if (HasHistoricalData)
            {
                return string.Format("{0} From {1} to {2}", Name, StartDate, EndDate);
            }
            else
            {
                return string.Format("{0} No HasHistoricalData.", Name);
            }
        }
    }

    public abstract class Instrument
    {
        public virtual string Description { get; set; }
        public virtual string Exchange { get; set; }
        public virtual string Currency { get; set; }
        public virtual string Symbol { get; set; }
        protected Instrument()
        {
        }

        private string description = string.Empty;
        private string exchange = string.Empty;
        private string currency = string.Empty;
        private string symbol = string.Empty;
    }
}
