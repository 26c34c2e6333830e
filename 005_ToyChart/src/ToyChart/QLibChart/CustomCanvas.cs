/*
 * Renders the daily bars of the stock held by the nearest enclosing StockChartControl, scaled to
 * fill the canvas between StartTime and EndTime. Load and every resize call Draw, which only
 * invalidates the visual so WPF runs OnRender again; OnRender finds the chart anew on each pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuantFramework.Common;
using Managers;

namespace ToyChart
{
    /// <summary>
    /// Draws the daily bars (high-low line, open tick left, close tick right) of the stock that its
    /// StockChartControl holds, between StartTime and EndTime.
    /// </summary>
    public class CustomCanvas : Canvas
    {
        private static readonly Pen upPen = new Pen(Brushes.Green, 1);
        private static readonly Pen downPen = new Pen(Brushes.Red, 1);

        public CustomCanvas()
        {
            Background = Brushes.White;
            ClipToBounds = true;
            Loaded += (sender, e) =>
            {
                StockChartControl chart = Chart;
                // A StartTime still at DateTime.MinValue means no range was set, so the chart's
                // range is used; a range set before loading is kept.
                if (chart != null && StartTime == DateTime.MinValue)
                {
                    StartTime = chart.StartTime;
                    EndTime = chart.EndTime;
                }
                Draw();
            };
            SizeChanged += (sender, e) => Draw();
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        private StockChartControl Chart
        {
            get
            {
                DependencyObject parent = this;
                while (parent != null && !(parent is StockChartControl))
                {
                    // Tries the logical parent first and falls back to the visual parent; the
                    // result is null if no StockChartControl lies above.
                    parent = LogicalTreeHelper.GetParent(parent) ?? VisualTreeHelper.GetParent(parent);
                }
                return (StockChartControl)parent;
            }
        }

        /// <summary>
        /// Draws the bars of the current range again.
        /// </summary>
        public void Draw()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            StockChartControl chart = Chart;
            if (chart == null || chart.PStock == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;

            TimeSeries<Bar> bars = chart.PStock.HistoricalQuotes;
            int from = bars.DataArray.FindIndex(b => b.Time.Date >= StartTime.Date);
            // to is exclusive. Example: with bars on days 1 to 10 and a range of days 3 to 5, from
            // is 2 and to is 4 + 1 = 5, which gives three bars.
            int to = bars.DataArray.FindLastIndex(b => b.Time.Date <= EndTime.Date) + 1;
            if (from < 0 || to <= from)
                return;

            double max = Utilities.GetMaxPrice(bars, from, to, PriceType.PRICE_HIGH);
            double min = Utilities.GetMinPrice(bars, from, to, PriceType.PRICE_LOW);
            // A flat range, where max equals min, uses 1 to avoid dividing by zero; y puts max at
            // the top (0) and min at the bottom (ActualHeight).
            double range = max > min ? max - min : 1;
            double step = ActualWidth / (to - from);
            Func<double, double> y = price => ActualHeight - (price - min) / range * ActualHeight;

            for (int i = from; i < to; i++)
            {
                Bar bar = bars.DataArray[i];
                Pen pen = bar.Close >= bar.Open ? upPen : downPen;
                // Each bar sits at the centre of its slot of width step, and its ticks are a third
                // of a slot, at least 1 pixel.
                double x = (i - from + 0.5) * step;
                double tick = Math.Max(1, step / 3);
                dc.DrawLine(pen, new Point(x, y(bar.High)), new Point(x, y(bar.Low)));
                dc.DrawLine(pen, new Point(x - tick, y(bar.Open)), new Point(x, y(bar.Open)));
                dc.DrawLine(pen, new Point(x, y(bar.Close)), new Point(x + tick, y(bar.Close)));
            }
        }
    }
}
