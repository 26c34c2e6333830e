/*
 * Holds a single portfolio name as a settable string property.
 */
using System;

namespace ToyChart
{
    public class Portfolio
    {
        public String PortfolioName { get; set; }
    }
}
