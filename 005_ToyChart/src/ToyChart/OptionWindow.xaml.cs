/*
 * Loads six download and portfolio settings from Settings.Default into the window's check boxes
 * and text boxes when the window is built. On OK it writes them back, saves them, tells the main
 * window to reload its configuration and closes.
 */
using System.Windows;
using ToyChart.Properties;

namespace ToyChart
{
    /// <summary>
    /// Edits the settings of the downloads, saves them and refreshes the configuration of the main window.
    /// </summary>
    public partial class OptionWindow : Window
    {
        private winToy mainWindow;

        public OptionWindow(winToy mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
            // Setting Owner ties this window to the main window, so it stays in front of it.
            this.Owner = mainWindow;

            cbPersonalPortfolio.IsChecked = Settings.Default.IsPersonalPortfolio;
            tbPortfolioFolder.Text = Settings.Default.PersonalPortfolioFolder;
            tbOutputPath.Text = Settings.Default.OutputPath;
            cbAllStocks.IsChecked = Settings.Default.IsDownloadAllStocks;
            cbSP500Stocks.IsChecked = Settings.Default.IsDownloadSP500Stocks;
            cbRussell3000Stocks.IsChecked = Settings.Default.IsDownloadRussell3000Stocks;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Comparing with true turns an unchecked or indeterminate (null) box into false.
            Settings.Default.IsPersonalPortfolio = cbPersonalPortfolio.IsChecked == true;
            Settings.Default.PersonalPortfolioFolder = tbPortfolioFolder.Text;
            Settings.Default.OutputPath = tbOutputPath.Text;
            Settings.Default.IsDownloadAllStocks = cbAllStocks.IsChecked == true;
            Settings.Default.IsDownloadSP500Stocks = cbSP500Stocks.IsChecked == true;
            Settings.Default.IsDownloadRussell3000Stocks = cbRussell3000Stocks.IsChecked == true;
            Settings.Default.Save();

            // This runs after Save, so the main window is told to refresh only once the new values
            // are stored.
            mainWindow.RefreshConfiguration();
            this.Close();
        }
    }
}
