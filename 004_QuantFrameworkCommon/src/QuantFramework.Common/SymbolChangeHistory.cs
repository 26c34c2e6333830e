/*
 * Records one symbol rename as an old symbol, a new symbol and the date it takes effect, and the
 * constructor stores them without checks.
 */
using System;


namespace QuantFramework.Common
{
    public class SymbolChangeHistory
    {
        private string oldSymbol;

        public string OldSymbol
        {
            get { return oldSymbol; }
            set { oldSymbol = value; }
        }
        private string newSymbol;

        public string NewSymbol
        {
            get { return newSymbol; }
            set { newSymbol = value; }
        }
        /// <summary>
        /// A record built without a date reports DateTime.MinValue.
        /// </summary>
        private DateTime effectiveDate = DateTime.MinValue;

        public DateTime EffectiveDate
        {
            get { return effectiveDate; }
            set { effectiveDate = value; }
        }

        public SymbolChangeHistory() { }

        public SymbolChangeHistory(string oldSymbol, string newSymbol, DateTime effectiveDate)
        {
            this.oldSymbol = oldSymbol;
            this.newSymbol = newSymbol;
            this.effectiveDate = effectiveDate;
        }
    }
}
