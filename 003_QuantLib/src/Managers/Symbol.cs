/*
 * Holds a symbol's company name, history dates and data-availability flags, filled by
 * FileSystemTimeSeriesManager, with Name inherited from MetaDataClass.
 */
using System;

namespace Managers
{
    public class Symbol : MetaDataClass
    {
        public string CompanyName { get; set; }
        public string Pvalue { get; set; }
        public string Price { get; set; }
        public string Volume { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool HasFundamendatalData { get; set; }
        public bool HasDividenData { get; set; }

        public override string ToString()
        {
            // Null dates or a null company name print as empty text.
            return string.Format("{0}, {1}, From {2} to {3}. Fundamendatal: {4}, Dividen: {5}", Name, CompanyName, StartDate, EndDate, HasFundamendatalData, HasDividenData);
        }
    }
}
