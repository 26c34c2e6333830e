/*
 * Hosts a chart canvas whose visible date range is bounded by two date pickers. The constructor
 * seeds the pickers and raises a guard flag so that setting them doesn't trigger a redraw. After
 * that, each picker change pushes its value to the canvas and redraws it. The mouse wheel zooms by
 * moving only the start picker.
 */
using System;
using System.Windows.Input;
using ToyChart.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using QuantFramework.Common;
using Managers;
using System.Runtime.CompilerServices;

namespace ToyChart
{
    public partial class StockChartControl : ContentControl
    {
        /// <summary>
        /// Stays true until the constructor has filled both pickers; while it is true, the change
        /// handlers skip the canvas update.
        /// </summary>
        bool calendarInitial = true;

        public StockChartControl(DateTime dataEndTime)
        {
            // The start is counted back from today, not from dataEndTime, so the range can be wide
            // if the data ends early.
            this.StartTime = DateTime.Today.AddMonths(-5);
            this.EndTime = dataEndTime;
            // The pickers exist only after InitializeComponent, so they are assigned after it.
            this.InitializeComponent();
            downloadStart.Value = StartTime;
            downloadEnd.Value = EndTime;
            calendarInitial = false;
        }

        private static readonly DependencyProperty PStockProperty = DependencyProperty.Register("PStock", typeof(StockInstrument), typeof(CustomCanvas));


        public StockInstrument PStock
        {
            get { return (StockInstrument)GetValue(PStockProperty); }
            set { SetValue(PStockProperty, value); }
        }

        private void downloadStart_ValueChanged(object sender, EventArgs e)
        {
            if (!calendarInitial)
            {
                this.canvas1.StartTime = this.downloadStart.Value;
                this.canvas1.Draw();
            }
        }

        private void downloadEnd_ValueChanged(object sender, EventArgs e)
        {
            if (!calendarInitial)
            {
                this.canvas1.EndTime = this.downloadEnd.Value;
                this.canvas1.Draw();
            }
        }

        public DateTime StartTime
        {
            set;
            get;
        }

        public DateTime EndTime
        {
            set;
            get;
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel up widens the range while it spans under 7200 days, moving the start back by
            // 20% of the whole days; for example, a 100-day span moves the start back 20 days.
            if (e.Delta > 0 && (this.downloadEnd.Value - this.downloadStart.Value < TimeSpan.FromDays(7200)))
            {
                double step_size = -((this.downloadEnd.Value - this.downloadStart.Value).Days) * 0.2;
                this.downloadStart.Value = this.downloadStart.Value.AddDays(step_size);
            }
            else if (e.Delta < 0 && (this.downloadEnd.Value - this.downloadStart.Value > TimeSpan.FromDays(5)))
            {
                // Wheel down narrows the range while it spans over 5 days, moving the start
                // forward by 20%; for example, a 6-day span moves the start forward 1.2 days.
                double step_size = ((this.downloadEnd.Value - this.downloadStart.Value).Days) * 0.2;
                this.downloadStart.Value = this.downloadStart.Value.AddDays(step_size);
            }
        }
    }
}
