using System.Windows;

namespace ToyChart
{
    /// <summary>
    /// Tells that a newer version is available.
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            // Loads the XAML layout; without it the window stays empty.
            InitializeComponent();
        }
    }
}
