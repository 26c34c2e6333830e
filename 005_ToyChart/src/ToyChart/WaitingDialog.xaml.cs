using System.Windows;

namespace ToyChart
{
    /// <summary>
    /// Shown while the update service is asked for a newer version.
    /// </summary>
    public partial class WaitingDialog : Window
    {
        public WaitingDialog()
        {
            // Loads the XAML layout; without it the dialog shows nothing.
            InitializeComponent();
        }
    }
}
