using System;

namespace DataAquisition.Common
{
        /// <summary>
        /// Stock Data Provider Type
        /// </summary>
        public enum StockDataProviderType
        {
            /// <summary>
            /// Yahoo Finance
            /// </summary>
            Yahoo
            /// <summary>
            /// Google Finance
            /// </summary>
            , Google, IB
        }
}
