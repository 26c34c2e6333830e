/*
 * Builds display rows for a symbol list, turning either a Symbol or a download status record into
 * date strings, Yes/No flags and a Current boolean. The comparer treats rows as equal when their
 * SymbolName matches, so hash-based sets or Distinct keep one row per symbol.
 */
using System;
using System.Collections.Generic;
using Managers;

namespace ToyChart
{
    public class listSymbol
    {
        /// <summary>
        /// A null start or end date becomes an empty string, and each data flag becomes "Yes" or
        /// "No".
        /// </summary>
        public listSymbol(Symbol sym)
        {
            this.SymbolName = sym.Name;
            this.CompanyName = sym.CompanyName;
            this.StartDate = sym.StartDate == null ? "" : ((DateTime)sym.StartDate).ToShortDateString();
            this.EndDate = sym.EndDate == null ? "" : ((DateTime)sym.EndDate).ToShortDateString();
            this.IsFundamendatalDataExist = sym.HasFundamendatalData ? "Yes" : "No";
            this.IsHasDividenDataExist = sym.HasDividenData ? "Yes" : "No";
            // Current is true only when EndDate falls on the latest weekday. On Saturday it must
            // be the day before, and on Sunday two days before, so both point to Friday. On other
            // days it must be today, so a Sunday the 10th expects an EndDate of the 8th.
            switch (DateTime.Today.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                    this.Current = sym.EndDate == null ? false : ((DateTime)sym.EndDate).Date.Equals(DateTime.Today.AddDays(-1).Date);
                    break;
                case DayOfWeek.Sunday:
                    this.Current = sym.EndDate == null ? false : ((DateTime)sym.EndDate).Date.Equals(DateTime.Today.AddDays(-2).Date);
                    break;
                default:
                    this.Current = sym.EndDate == null ? false : ((DateTime)sym.EndDate).Date.Equals(DateTime.Today.Date);
                    break;
            }
        }

        /// <summary>
        /// Here the Yes/No flags are "Yes" only when the last fundamental or dividend download
        /// ended with Success.
        /// </summary>
        public listSymbol(QuantFramework.Common.DownloadStatus downloadstatus, string companyname)
        {
            this.SymbolName = downloadstatus.Symbol;
            this.CompanyName = companyname;
            this.StartDate = downloadstatus.FirstDayInHistory.HasValue ? ((DateTime)downloadstatus.FirstDayInHistory).ToShortDateString() : "";
            this.EndDate = downloadstatus.LastDayInHistory == null ? "" : ((DateTime)downloadstatus.LastDayInHistory).ToShortDateString();
            this.IsFundamendatalDataExist = downloadstatus.LastFundamentalDataDownloadStatus.Equals(QuantFramework.Common.DownloadCompletionStatus.Success) ? "Yes" : "No";
            this.IsHasDividenDataExist = downloadstatus.LastDividendDowloadStatus.Equals(QuantFramework.Common.DownloadCompletionStatus.Success) ? "Yes" : "No";
            // Unlike the Symbol constructor, Current here tests the time of the last successful
            // history download, not the last history day, and it has no weekend shift.
            this.Current = downloadstatus.LastSuccessfulHistoryDownloadTime == null ? false : ((DateTime)downloadstatus.LastSuccessfulHistoryDownloadTime).Date.Equals(DateTime.Today.Date);
        }

        public string SymbolName { get; set; }
        public string CompanyName { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string IsFundamendatalDataExist { get; set; }
        public string IsHasDividenDataExist { get; set; }
        public bool Current { get; set; }
    }

    class listSymbolComparer : IEqualityComparer<listSymbol>
    {
        /// <summary>
        /// Only SymbolName is compared, so rows for the same symbol with different names or dates
        /// still count as duplicates.
        /// </summary>
        public bool Equals(listSymbol x, listSymbol y)
        {
            //Check whether the compared objects reference the same data. 
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null. 
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether the listSymbolss' properties are equal. 
            return x.SymbolName == y.SymbolName;
        }

        // If Equals() returns true for a pair of objects  
        // then GetHashCode() must return the same value for these objects. 
        public int GetHashCode(listSymbol listsymbol)
        {
            //Check whether the object is null 
            if (Object.ReferenceEquals(listsymbol, null)) return 0;

            //Get hash code for the Name field if it is not null. 
            int hashSymbolName = listsymbol.SymbolName == null ? 0 : listsymbol.SymbolName.GetHashCode();

            //Calculate the hash code for the object. 
            return hashSymbolName;
        }

    }
}
