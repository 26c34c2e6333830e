/*
 * Plain data records: one ties an index symbol and name to a member stock, the other ties a stock
 * to its company, industry and sector.
 */
using QuantFramework.Common;

namespace Managers
{
    internal class IndexCompanyMapping
    {
        public string IndexSymbol { get; set; }
        public string IndexName { get; set; }
        public string StockSymbol { get; set; }

        /// <summary>
        /// Equal symbols share a length, so hashing on length stays consistent with Equals, which
        /// compares only IndexSymbol.
        /// </summary>
        public override int GetHashCode()
        {
            return this.IndexSymbol.Length;
        }

        public override bool Equals(object obj)
        {
            return this.IndexSymbol == ((IndexCompanyMapping)obj).IndexSymbol;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", this.IndexSymbol, this.IndexName, this.StockSymbol);
        }
    }

    internal class SectorIndustryCompanyMapping
    {
        public string StockSymbol { get; set; }
        public string CompanyName { get; set; }
        public string Industry { get; set; }
        public string Sector { get; set; }
    }

    
}
