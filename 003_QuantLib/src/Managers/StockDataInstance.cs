/*
 * Pairs one bar and optional fundamental data with its stock instrument and position. Besides the
 * base Instrument reference, it keeps its own StockInstrument reference, set in the constructor.
 */
using QuantFramework.Common;

namespace Managers
{
    public class StockDataInstance : DataInstance
    {
        public StockFundamentalData FundamentalData;
        public Bar Bar;

        public StockDataInstance(Bar bar, StockFundamentalData fa, StockInstrument si, int i) : base(si, i)
        {
            FundamentalData = fa;
            this.Bar = bar;
            parent = si;
        }

        StockInstrument parent;

        public StockInstrument StockInstrument
        {
            get { return parent; }
        }
    }
}
