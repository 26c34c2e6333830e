using System.Windows;
using System.Windows.Controls;

namespace ToyChart
{
    /// <summary>
    /// A tab with a close button in its header; the button raises CloseTabEvent with the tab as its source.
    /// </summary>
    public partial class ClosableTabItem : TabItem
    {
        public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent(
            "CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ClosableTabItem));

        public ClosableTabItem()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
        }
    }
}
