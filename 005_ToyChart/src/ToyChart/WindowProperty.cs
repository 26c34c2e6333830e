/*
 * Holds one chart window's settings: the chart style, the symbol, its bar series and a name-keyed
 * indicator map, each a plain field behind an unchecked get/set property.
 */
using System.Collections.Generic;
using QuantFramework.Common;

namespace ToyChart
{
    enum ChartT
    {
        CandleStick=0,
        Bar=1,
        Line=2
    };

    class WindowProperty
    {
        ChartT chartType;
        Dictionary<string, TAIndicatorT> indicators; //string for the name/symbol of the indicator, TAIndicatorT for the type of the indicator
        string symbol;
        TimeSeries<Bar> bars;
        public ChartT ChartType
        {
            get { return chartType; }
            set { chartType = value; }
        }
        public Dictionary<string, TAIndicatorT> Indicators
        {
            get { return indicators; }
            // Stores the caller's dictionary reference, not a copy, so later edits by either side
            // are shared.
            set { indicators = value; }
        }
        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }
        public TimeSeries<Bar> Bars
        {
            get { return bars; }
            set { bars = value; }
        }
    }
}
