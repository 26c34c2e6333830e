/*
 * Runs the main window of a stock data downloader and chart viewer. At construction it checks
 * registration and updates through a web service, picks the index and sector mapping files from
 * settings, and builds the file-system data layer, the three download services and the navigation
 * tree. Selecting a tree node fills the symbol list, and double-clicking a symbol opens a closable
 * chart tab. A download starts with the personal watchlists and, through completion callbacks,
 * chains on to all indices and then all stocks when a bulk option is set. taskID marks a running
 * download, and dictlistSymbols maps each symbol to its list row so progress reports can update
 * that row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Win32;
using System.ComponentModel;

using QuantFramework.Common;
using DataAquisition.DataDownloaders;
using DataAquisition.Common.Utilities;
using Managers;

namespace ToyChart
{
    /// <summary>
    /// Interaction logic for window1.xaml
    /// </summary>
    public partial class winToy : Window
    {
        /// <summary>
        /// CheckUpdate runs before InitializeComponent, so its dialogs appear before this window
        /// has any controls. The waiting dialog it may open is closed here whatever the outcome.
        /// </summary>
        public winToy()
        {
            string message = CheckUpdate();

            if(waitingDialog != null)
                waitingDialog.Close();

            // A null or empty message means there is no update. Any other text is shown to the
            // user and treated as a possible download address.
            if (message != null && string.Empty != message)
            {
                UpdateWindow uw = new UpdateWindow();
                uw.textMessage.Text = "New Version Available at " + message;
                uw.ShowDialog();
                bool shouldexit = true;

                try
                {
                    Uri updateUri;
                    // Only an absolute http or https address is opened in the browser. Other text,
                    // such as a plain word that fails TryCreate, sets shouldexit to false and the
                    // app starts normally.
                    if (Uri.TryCreate(message, UriKind.Absolute, out updateUri) &&
                        (updateUri.Scheme == Uri.UriSchemeHttp || updateUri.Scheme == Uri.UriSchemeHttps))
                    {
                        System.Diagnostics.Process.Start(updateUri.AbsoluteUri);
                    }
                    else
                    {
                        shouldexit = false;
                    }
                }
                catch (System.ComponentModel.Win32Exception noBrowser)
                {
                    // Only this error code clears shouldexit. A Win32Exception with any other code
                    // leaves it true, so the process is still killed.
                    if (noBrowser.ErrorCode == -2147467259)
                    {
                        System.Console.WriteLine(noBrowser.Message);
                        shouldexit = false;
                    }
                }
                catch (System.Exception other)
                {
                    shouldexit = false;
                    System.Console.WriteLine(other.Message);
                }

                if (shouldexit == true)
                {
                    // Killing the process ends the app right after the browser is launched, so
                    // InitializeComponent and the rest of setup never run.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    return;
                }
            }

            InitializeComponent();

            // AddHandler wires double-clicks on the tree to open the selected watchlist file in
            // Notepad.
            trvPortfolios.AddHandler(TreeView.MouseDoubleClickEvent, new RoutedEventHandler(trvPortfolios_DoubleClick));

            // Close requests raised by any ClosableTabItem route up to the window and are handled
            // by CloseTab.
            this.AddHandler(ClosableTabItem.CloseTabEvent, new RoutedEventHandler(CloseTab));

            // Priority is all stocks, then S&P 500, then Russell 3000. The first enabled flag
            // picks both mapping file names, and with none set the static mappings are left
            // unchanged. They are assigned before RefreshConfiguration builds the data layer and
            // the tree.
            if (ToyChart.Properties.Settings.Default.IsDownloadAllStocks == true)
            {
                FileSystemTimeSeriesManager.IndexCompanyMapping = Properties.Settings.Default.AllIndexCompanyFileName;
                FileSystemTimeSeriesManager.SectorIndustryCompanyMapping = Properties.Settings.Default.AllSectorIndustryCompanyFileName;
            }
            else
                if (ToyChart.Properties.Settings.Default.IsDownloadSP500Stocks == true)
                {
                    FileSystemTimeSeriesManager.IndexCompanyMapping = Properties.Settings.Default.SP500IndexCompanyFileName;
                    FileSystemTimeSeriesManager.SectorIndustryCompanyMapping = Properties.Settings.Default.SP500SectorIndustryCompanyFileName;
                }
                else
                    if (ToyChart.Properties.Settings.Default.IsDownloadRussell3000Stocks == true)
                    {
                        FileSystemTimeSeriesManager.IndexCompanyMapping = Properties.Settings.Default.Russell3000IndexCompanyFileName;
                        FileSystemTimeSeriesManager.SectorIndustryCompanyMapping = Properties.Settings.Default.Russell3000SectorIndustryCompanyFileName;
                    }

            RefreshConfiguration();
        
        }

        /// <summary>
        /// The getters always return the same collection instances, which are cleared and refilled
        /// rather than replaced.
        /// </summary>
        public ObservableCollection<listSymbol> SymbolCollection
        {
            get { return _SymbolCollection;}
        }
        public ObservableCollection<Portfolio> PortfolioCollection
        {
            get { return _PortfolioCollection; }
        }
        public ObservableCollection<trvIndex> IndexCollection
        {
            get { return _IndexCollection; }
        }
        public ObservableCollection<trvSector> SectorCollection
        {
            get { return _SectorCollection; }
        }


        /// <summary>
        /// The manager is created lazily from stockDataDirectory and downloadStatusDao, so both
        /// must be set before the first read. RefreshConfiguration clears m_dataAccessLayer to
        /// force a rebuild with new settings.
        /// </summary>
        private ITimeSeriesManager DataAccessLayer
        {
            get
            {
                if (m_dataAccessLayer == null)
                {
                    // The cast to DownloadStatusData throws InvalidCastException if the DAO is of
                    // another type.
                    m_dataAccessLayer = new FileSystemTimeSeriesManager(stockDataDirectory, ".",(DownloadStatusData) downloadStatusDao);
                }

                return m_dataAccessLayer;
            }
        }
        private ITimeSeriesManager m_dataAccessLayer = null;

        /// <summary>
        /// Maps a symbol name to its row in _SymbolCollection. downloadprogress uses it to find the
        /// row to replace, so it is always cleared and rebuilt together with the collection.
        /// </summary>
        private Dictionary<string, int> dictlistSymbols = new Dictionary<string, int>();
        ObservableCollection<listSymbol> _SymbolCollection = new ObservableCollection<listSymbol>();
        ObservableCollection<trvIndex> _IndexCollection = new ObservableCollection<trvIndex>();
        ObservableCollection<trvSector> _SectorCollection = new ObservableCollection<trvSector>();
        ObservableCollection<Portfolio> _PortfolioCollection = new ObservableCollection<Portfolio>();

        listSymbolComparer listsymbolcomparer = new listSymbolComparer();

        private string stockDataDirectory;
        /// <summary>
        /// Accumulated by refreshTreeView from the number of symbols read out of each watchlist
        /// file.
        /// </summary>
        private int symbolcount = 0; // total number of symbols
        private string watchListDataExportFolder;

        DataPersistenceLayer datapersistence;

        MetaDataAquisitionService metaDataDownloader;
        IndexDataAquisitionService indexDataDownloader;
        StockSymbolDataAquisitionService stockDataDownloader;
        /// <summary>
        /// This one downloader instance is shared by the index, stock and metadata services.
        /// </summary>
        YahooDataDownloader yahoodownloader = new YahooDataDownloader();
        IDownloadStatusDataAccessObject downloadStatusDao;

        /// <summary>
        /// The log file lives in the current working directory rather than the executable folder,
        /// so its location depends on how the app is started.
        /// </summary>
        XmlLogger logger = new XmlLogger(Path.Combine(Directory.GetCurrentDirectory(), "log.xml"));
       
        /// <summary>
        /// Filled by refreshTreeView from the portfolio files. It is passed whole to the watchlist
        /// download and matched by name when a portfolio is selected.
        /// </summary>
        IList<WatchList> watchlists = new List<WatchList>();      

        /// <summary>
        /// Callback slots handed to the download services. They are reassigned just before each
        /// download phase starts.
        /// </summary>
        private Action<string> downloadsymbolsfinished_callback = null;
        private Action<Exception> downloadsymbolsfailed_callback = null;
        private Action<DataAqusitionProgressChangeEventArgs> downloadprogressreport_callback = null;
        private Action<string> downloadSymbolsCancelled_Callback = null;

        private Action<string> downloadstocksfinished_callback = null;
        private Action<Exception> downloadstocksfailed_callback = null;

        private Action<string> downloadIndicesfinished_callback = null;
        private Action<Exception> downloadIndicesfailed_callback = null;

        /// <summary>
        /// Empty when no download is running. Each start stores the service's task id, and the
        /// finish, failure and cancel callbacks clear it. ExitApp checks it before closing.
        /// </summary>
        string taskID = "";

        /// <summary>
        /// Set by CheckUpdate only when an email is already registered. The constructor closes it.
        /// </summary>
        private WaitingDialog waitingDialog = null;

        /// <summary>
        /// Guards _SymbolCollection and dictlistSymbols, so a list rebuild and a progress row
        /// replacement do not interleave.
        /// </summary>
        object lockobj = new object();
       
        #region Win handler events
        /// <summary>
        /// OnLoad events
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {     
        }

        /// <summary>
        /// Only a personal-portfolio download starts here; the index and all-stock downloads are
        /// chained from downloadsymbolssucceed. startstamp is taken first so downloadstockssucceed
        /// can report the elapsed time of the whole chain.
        /// </summary>
        private void Action_Download_Clicked(object sender, RoutedEventArgs e)
        {
            startstamp = DateTime.Now;
            // This check looks only at the personal-portfolio and all-stocks flags.
            if(ToyChart.Properties.Settings.Default.IsPersonalPortfolio == false && ToyChart.Properties.Settings.Default.IsDownloadAllStocks == false
                )
                MessageBox.Show("Nothing is configured to download. Go to File/Configurations... to configure it.");

            if (ToyChart.Properties.Settings.Default.IsPersonalPortfolio == true)
            {
                // if personpolio present, then download according to personal portifolio
                progressBar1.Visibility = Visibility.Visible;

                downloadsymbolsfinished_callback = new Action<string>(downloadsymbolssucceed);
                downloadsymbolsfailed_callback = new Action<Exception>(downloadsymbolsfailed);
                downloadprogressreport_callback = new Action<DataAqusitionProgressChangeEventArgs>(downloadprogress);
                downloadSymbolsCancelled_Callback = new Action<string>(downloadSymbolCancelled);

                // A maximum of 100 matches downloadprogress, which writes args.Percentage straight
                // into Value.
                progressBar1.Maximum = 100;

                // The menu items are swapped by height: Cancel takes Download's height before
                // Download is zeroed. Reversing the two lines would leave both items at zero
                // height.
                menuCancel.Height = menuDownload.Height;
                menuDownload.Height = 0;
                menuRefreshIndexSector.IsEnabled = false;

                // start download
                taskID = stockDataDownloader.AquireWatchListDataAsync(watchlists, this.watchListDataExportFolder, true, true,
                        downloadprogressreport_callback, downloadsymbolsfinished_callback, downloadsymbolsfailed_callback, downloadSymbolsCancelled_Callback);  
            }
        }

        /// <summary>
        /// Cancels tasks on both the stock and index services, since the chained download may be in
        /// either phase, then restores the Download menu item.
        /// </summary>
        private void Action_CancelDownload_Clicked(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageresult = MessageBox.Show("Are you sure you want to cancel the download? You can resume the download at later time.",
                "Canecl Download ...", MessageBoxButton.YesNo);

            if (messageresult == MessageBoxResult.Yes)
            {
                stockDataDownloader.CancelAllTasks();
                indexDataDownloader.CancelAllTasks();
                
                txtStatus.Text = "Data Download Canceled";
                menuDownload.Height = menuCancel.Height;
                menuCancel.Height = 0;
                menuRefreshIndexSector.IsEnabled = true;
            }          
        }

        /// <summary>
        /// Show is modeless, so the main window stays usable while the options window is open.
        /// </summary>
        private void Tools_Options_Clicked(object sender, RoutedEventArgs e)
        {
            // open file window
            OptionWindow optionwindow = new OptionWindow(this);
            optionwindow.Show();
        }

      
        /// <summary>
        /// Rebuilds the symbol list for the selected node, with one branch per node type, then
        /// selects the first tab and restores the cursor. Each branch clears _SymbolCollection and
        /// dictlistSymbols together, so row numbers restart at 0.
        /// </summary>
        private void trvPortfolios_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Cursor prevCursor = Cursor;
            Cursor = Cursors.Wait;

            if (trvPortfolios.SelectedItem is Portfolio)
            {
                // Watchlists are matched by name against the portfolio node. A matching list with
                // no symbols is skipped, which leaves the previous symbols shown.
                foreach (WatchList list in watchlists)
                {
                    if (((Portfolio)trvPortfolios.SelectedItem).PortfolioName == list.WatchListName && list.SymbolNames.Length > 0)
                    {
                        _SymbolCollection.Clear();
                        this.dictlistSymbols.Clear();

                        string symbolnames = "";
                        foreach (string symbolname in list.SymbolNames)
                        {
                            // Names are joined with commas and the trailing comma is then dropped:
                            // ["IBM","MSFT"] gives "IBM,MSFT," and then "IBM,MSFT". The Length > 0
                            // test above keeps Remove from being given -1.
                            symbolnames = symbolnames + symbolname + ",";
                        }

                        symbolnames = symbolnames.Remove(symbolnames.Length - 1);
                        List<Managers.Symbol> ListofSymbol = DataAccessLayer.GetSymbolsFromDelimitedString(symbolnames);

                        lock(lockobj)
                        {
                            int symbolrow = 0;

                            foreach (Managers.Symbol symbol in ListofSymbol)
                            {
                                listSymbol listsymboltobeadded = new listSymbol(symbol);
                                // Duplicates, as judged by listsymbolcomparer, and blank names are
                                // skipped. symbolrow only advances on an add, so each dictionary
                                // value equals the item's index in the collection.
                                if (!_SymbolCollection.Contains(listsymboltobeadded, this.listsymbolcomparer) && symbol.Name != "")
                                {
                                    _SymbolCollection.Add(listsymboltobeadded);
                                    this.dictlistSymbols.Add(symbol.Name, symbolrow);
                                    symbolrow++;
                                }
                            }
                        }

                    }
                }
            }
            else if (trvPortfolios.SelectedItem is trvIndustry)
            {
                _SymbolCollection.Clear();
                this.dictlistSymbols.Clear();
                // Every symbol is added, and Dictionary.Add throws ArgumentException on a repeated
                // name, so this branch expects unique names from GetSymbolsForIndustry.
                List<Managers.Symbol> ListofSymbol = DataAccessLayer.GetSymbolsForIndustry(((trvIndustry)trvPortfolios.SelectedItem).IndustryName);

                lock (lockobj)
                {
                    int symbolrow = 0;
                    foreach (Managers.Symbol symbol in ListofSymbol)
                    {
                        _SymbolCollection.Add(new listSymbol(symbol));
                        this.dictlistSymbols.Add(symbol.Name, symbolrow);
                        symbolrow++;
                    }
                }

            }
            else if (trvPortfolios.SelectedItem is trvIndex)
            {

                _SymbolCollection.Clear();
                this.dictlistSymbols.Clear();
                List<Managers.Symbol> ListofSymbol = DataAccessLayer.GetSymbolsForIndex(((trvIndex)trvPortfolios.SelectedItem).IndexName);

                lock (lockobj)
                {
                    int symbolrow = 0;
                    // Duplicates stay in the list, but only the first row for each name is
                    // recorded. symbolrow still counts every symbol, so the recorded rows stay
                    // equal to the collection indexes.
                    foreach (Managers.Symbol symbol in ListofSymbol)
                    {
                        _SymbolCollection.Add(new listSymbol(symbol));
                        if (this.dictlistSymbols.ContainsKey(symbol.Name) == false)
                        {
                            this.dictlistSymbols.Add(symbol.Name, symbolrow);
                        }
                        symbolrow++;

                    }
                }

            }

            tabSymbols.SelectedItem = tabSymbols.Items[0];
            Cursor = prevCursor;
        }

        /// <summary>
        /// Opens the selected portfolio file in Notepad, found through the machine-level windir
        /// variable. The path is quoted so a folder name with spaces passes as one argument.
        /// </summary>
        private void trvPortfolios_DoubleClick(object sender, RoutedEventArgs e)
        {
            if (trvPortfolios.SelectedItem is Portfolio)
            {
                try
                {
                    string notepadPath = Environment.GetEnvironmentVariable("windir",
                        EnvironmentVariableTarget.Machine);
                    System.Diagnostics.ProcessStartInfo psI =
                        new System.Diagnostics.ProcessStartInfo(notepadPath + @"\notepad.exe");
                    string path = Path.Combine(ToyChart.Properties.Settings.Default.PersonalPortfolioFolder,
                        ((Portfolio)trvPortfolios.SelectedItem).PortfolioName.ToString());
                    psI.Arguments = "\"" + path + "\"";


                    System.Diagnostics.Process.Start(psI);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// An existing tab whose header equals the symbol is reused, so each symbol gets at most
        /// one chart tab.
        /// </summary>
        private void lvSymbols_DoubleClick(object sender, RoutedEventArgs e)
        {
            if (lvSymbols.SelectedItem == null)
                return;
            string symbolname = ((listSymbol)lvSymbols.SelectedItem).SymbolName;

            try
            {

                foreach (TabItem item in tabSymbols.Items)
                {
                    if (symbolname.Equals(item.Header))
                    {
                        tabSymbols.SelectedItem = item;
                        return;
                    }
                }

                // The chart's end date comes from the row's EndDate. Convert.ToDateTime throws on
                // text it cannot parse, which lands in the catch and is reported as missing data.
                StockChartControl chartControl = new StockChartControl(Convert.ToDateTime(((listSymbol)lvSymbols.SelectedItem).EndDate));


                ClosableTabItem tab = new ClosableTabItem();
                tab.Header = symbolname;
                chartControl.Width = tabSymbols.ActualWidth;
                // The height subtracts the top margin twice to leave room inside the tab control.
                chartControl.Height = tabSymbols.ActualHeight - 2 * tabSymbols.Margin.Top;
                // This reads the field rather than DataAccessLayer; the field is non-null once
                // RefreshConfiguration has accessed the property. The instrument covers twenty
                // years of daily data ending now.
                chartControl.PStock = new StockInstrument((FileSystemTimeSeriesManager)m_dataAccessLayer, symbolname,
                    DateTime.Now.AddYears(-20), DateTime.Now, TimeSeriesFrequency.Daily);


                tab.Content = chartControl;

                tabSymbols.Items.Add(tab);
                tabSymbols.SelectedItem = tab;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("No stock data found for symbol {0}, Exception:{1}", symbolname, ex.Message));
            }
          

        }

        /// <summary>
        /// With no selected row, the cast yields null and reading SymbolName throws; the catch
        /// shows that message in a box.
        /// </summary>
        private void lvSymbols_RightClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = DataAccessLayer.GetPathForSymbol(((listSymbol)lvSymbols.SelectedItem).SymbolName);
                string explorerPath = Environment.GetEnvironmentVariable("windir",
                        EnvironmentVariableTarget.Machine);
                System.Diagnostics.ProcessStartInfo psI =
                    new System.Diagnostics.ProcessStartInfo(explorerPath + @"\explorer.exe");
               
                psI.Arguments = "\"" + path + "\"";


                System.Diagnostics.Process.Start(psI);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Source is the tab that raised the routed event. The tab is removed from whichever
        /// TabControl parents it, and any source that is not a tab is ignored.
        /// </summary>
        void CloseTab(object source, RoutedEventArgs args)
        {

            TabItem tabitem = args.Source as TabItem;
            if (tabitem != null)
            {
                TabControl tabcontrol = tabitem.Parent as TabControl;
                if (tabcontrol != null)
                    tabcontrol.Items.Remove(tabitem);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the index, sector/industry and portfolio collections from the data layer and
        /// the portfolio folder. Any failure produces a single message telling the user to
        /// configure the folders.
        /// </summary>
        public void refreshTreeView()
        {
            try
            {

                _PortfolioCollection.Clear();
                _IndexCollection.Clear();
                _SectorCollection.Clear();

                List<Managers.Index> listIndex = DataAccessLayer.GetIndices();
                foreach (Managers.Index index in listIndex)
                {
                    _IndexCollection.Add(new trvIndex() { IndexName = index.Name });
                }


                List<Managers.Sector> listSector = DataAccessLayer.GetSectors();
                foreach (Managers.Sector sector in listSector)
                {
                    trvSector newTreeViewItem = new trvSector(sector.Name);
                    List<Managers.Industry> listIndustryforSector = DataAccessLayer.GetIndustriesForSector(sector.Name);
                    foreach (Managers.Industry industryforsector in listIndustryforSector)
                    {
                        trvIndustry newIndustryTreeViewItem = new trvIndustry(industryforsector.Name);
                        newTreeViewItem.Industries.Add(newIndustryTreeViewItem);
                    }
                    // Add  nodes to parents.
                    _SectorCollection.Add(newTreeViewItem);
                }


                // A missing folder is created and the user is asked to add files, so no portfolios
                // load on that pass.
                if (!Directory.Exists(ToyChart.Properties.Settings.Default.PersonalPortfolioFolder))
                {
                    Directory.CreateDirectory(ToyChart.Properties.Settings.Default.PersonalPortfolioFolder);
                    MessageBox.Show("Please create portfolio files at " + ToyChart.Properties.Settings.Default.PersonalPortfolioFolder);
                }
                else
                {
                    string[] port_files = System.IO.Directory.GetFiles(ToyChart.Properties.Settings.Default.PersonalPortfolioFolder);

                    foreach (string portfolio
                        in port_files)
                    {
                        // The portfolio name is the last backslash segment of the path; for
                        // example, ...\p\tech.csv gives tech.csv.
                        string[] strPortfolio = portfolio.Split('\\');
                        _PortfolioCollection.Add(new Portfolio() { PortfolioName = strPortfolio[strPortfolio.GetUpperBound(0)] });


                        if (File.Exists(portfolio))
                        {
                            WatchList templist = new WatchList();
                            templist.WatchListName = strPortfolio[strPortfolio.GetUpperBound(0)];
                            StreamReader streamreader = new StreamReader(portfolio);
                            String str = streamreader.ReadToEnd();
                            streamreader.Close();
                            // Only the text before the first \r is kept, which is the first line.
                            // A \r at position 0 is left in place because the test is > 0.
                            if (str.IndexOf("\r") > 0)
                            {
                                str = str.Remove(str.IndexOf("\r"));
                            }
                           
                            // Splits on commas, spaces or semicolons and drops empty entries:
                            // "IBM, MSFT;;GE" gives IBM, MSFT and GE, and symbolcount grows by 3.
                            templist.SymbolNames = str.Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                            watchlists.Add(templist);
                            symbolcount += templist.SymbolNames.Count();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Please configure your portifolio folder and stock data folder in menu File/Configurations... Message:{0}, Stack{1}", ex.Message, ex.StackTrace));
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Last step of the chain. It clears taskID, restores the menu, hides the bar and shows the
        /// time elapsed since startstamp as a TimeSpan string such as 00:12:05.3000000.
        /// </summary>
        public void downloadstockssucceed(string message)
        {
            taskID = "";
            menuDownload.Height = menuCancel.Height;
            menuCancel.Height =  0;
            menuRefreshIndexSector.IsEnabled = true;
            progressBar1.Value = 0;
            progressBar1.Visibility = Visibility.Hidden;
            txtStatus.Text = (DateTime.Now - startstamp).ToString();
            MessageBox.Show(message);
        }
        public void downloadstocksfailed(Exception ex)
        {
            taskID = "";
            menuDownload.Height = menuCancel.Height;
            menuCancel.Height = 0;
            menuRefreshIndexSector.IsEnabled = true;
            progressBar1.Value = 0;
            progressBar1.Visibility = Visibility.Hidden;
            MessageBox.Show(ex.Message);
        }

        /// <summary>
        /// Used as the cancel callback for all three download phases. It resets the same state as
        /// the finish callbacks.
        /// </summary>
        public void downloadSymbolCancelled(string message)
        {
            txtStatus.Text = "Downloading is cancelled.";
            taskID = "";
            menuDownload.Height = menuCancel.Height;
            menuCancel.Height = 0;
            menuRefreshIndexSector.IsEnabled = true;
            progressBar1.Value = 0;
            progressBar1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Ends the watchlist phase. If any bulk option is set, it starts the index download, whose
        /// callbacks then start the all-stock download; in that case taskID is cleared and then
        /// replaced by the new task id.
        /// </summary>
        public void downloadsymbolssucceed(string message)
        {
            txtStatus.Text = "Download customer portfolio completed.";
            menuDownload.Height = menuCancel.Height;
            menuCancel.Height = 0;
            menuRefreshIndexSector.IsEnabled = true;
            taskID = "";
            progressBar1.Value = 0;

            if (ToyChart.Properties.Settings.Default.IsDownloadAllStocks == true ||
                    ToyChart.Properties.Settings.Default.IsDownloadRussell3000Stocks == true ||
                    ToyChart.Properties.Settings.Default.IsDownloadSP500Stocks == true)
            {
                progressBar1.Visibility = Visibility.Visible;

                downloadIndicesfailed_callback = new Action<Exception>(downloadindicesfailed);
                downloadIndicesfinished_callback = new Action<string>(downloadindicessucceed);
                downloadprogressreport_callback = new Action<DataAqusitionProgressChangeEventArgs>(downloadprogress);
                downloadSymbolsCancelled_Callback = new Action<string>(downloadSymbolCancelled);

                menuCancel.Height = menuDownload.Height;
                menuDownload.Height = 0;
                menuRefreshIndexSector.IsEnabled = false;

                progressBar1.Maximum = 100;
                taskID = indexDataDownloader.AquireAllIndicesDataAsync(true, true, downloadprogressreport_callback,
                    downloadIndicesfinished_callback, downloadIndicesfailed_callback, downloadSymbolCancelled);

            }
            else
            {
                progressBar1.Visibility = Visibility.Hidden;
                MessageBox.Show("Download completed for alls stock in portfolio. \n To download all stocks, go to File/Configurations... to enable it");
            }

        }

        /// <summary>
        /// A failure resets the UI like success does but never chains on to the index download. The
        /// failure box appears only when the all-stocks option is off.
        /// </summary>
        public void downloadsymbolsfailed(Exception ex)
        {
            txtStatus.Text = "Download customer portfolio completed.";
            menuDownload.Height = menuCancel.Height;
            menuCancel.Height = 0;
            menuRefreshIndexSector.IsEnabled = true;
            taskID = "";
            progressBar1.Value = 0;
            progressBar1.Visibility = Visibility.Hidden;

            if (ToyChart.Properties.Settings.Default.IsDownloadAllStocks == false)
                MessageBox.Show("Download Failed for alls stock in portfolio. Please check your watchlist and try it again.");
        }

        /// <summary>
        /// Resets the bar and waits one second on the calling thread. It then starts the all-stock
        /// download, reusing the progress and cancel callbacks set up by the earlier phase.
        /// </summary>
        public void downloadindicessucceed(string message)
        {
            txtStatus.Text = "Download Indices completed. Now move on to all stocks..";

            progressBar1.Value = 0;
            Thread.Sleep(1000);

            downloadstocksfinished_callback = new Action<string>(downloadstockssucceed);
            downloadstocksfailed_callback = new Action<Exception>(downloadstocksfailed);

            // run stock data download automatically
            taskID = stockDataDownloader.AquireAllStockDataAsync(true, true, downloadprogressreport_callback,
                downloadstocksfinished_callback, downloadstocksfailed_callback, downloadSymbolCancelled);

        }

        /// <summary>
        /// A failed index download proceeds exactly like a successful one, so the all-stock
        /// download still starts; ex is not shown.
        /// </summary>
        public void downloadindicesfailed(Exception ex)
        {
            txtStatus.Text = "Download Indices completed. Now move on to all stocks..";

            progressBar1.Value = 0;
            Thread.Sleep(1000);

            downloadstocksfinished_callback = new Action<string>(downloadstockssucceed);
            downloadstocksfailed_callback = new Action<Exception>(downloadstocksfailed);

            // run stock data download automatically
            taskID = stockDataDownloader.AquireAllStockDataAsync(true, true,downloadprogressreport_callback,
                downloadstocksfinished_callback, downloadstocksfailed_callback, downloadSymbolCancelled);

        }

        /// <summary>
        /// Updates the bar and the status text, then replaces the row for the reported symbol if
        /// that symbol is in the current list. Replacing the item raises the collection's replace
        /// notification, and the company name is copied over from the old row. Symbols not on the
        /// list only move the bar.
        /// </summary>
        public void downloadprogress(DataAqusitionProgressChangeEventArgs args)
        {
            lock (this.lockobj)
            {
                string symbol = args.SymbolDownloadStatus.Symbol;
                progressBar1.Value = args.Percentage;
                txtStatus.Text = "Downloading: " + symbol;

                if (this.dictlistSymbols.ContainsKey(symbol))
                {
                    //row number
                    int number = this.dictlistSymbols[symbol];
                    //temp string to store companyname
                    string tempCompanyName = this._SymbolCollection[number].CompanyName;

                    _SymbolCollection[number] = new listSymbol(args.SymbolDownloadStatus, tempCompanyName);

                }
            }
        }

        /// <summary>
        /// Runs the metadata download synchronously on the calling thread after an OK/Cancel
        /// prompt; choosing Cancel does nothing.
        /// </summary>
        private void RefreshMetaData()
        {
            MessageBoxResult messageresult = MessageBox.Show("By clicking OK you will be downloading indices and sector info now.. it will take maybe 80 seconds and the UI will freeze during this time..",
                "Refresh Index/Sector Info...", MessageBoxButton.OKCancel);
            if (messageresult == MessageBoxResult.OK)
            {
                metaDataDownloader.DownloadAndPersistMetaData();    
            }
            
        }

        #region help
        private void Help_About_App(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("WelriVo Simple Downloader:\n\nBuild#: 1.1\n\n Copyrights @ 2009 LICENSOR to WelriVo Inc. \n All RIGHTS RESERVED \n \n This sofware is developed using Visual Studio 2008");
        }

        private void Help_About_Corp(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("AI Quant Inc. \nPlease visit http://www.welrivo.example for more infomation.");
        }

        private void Help_Support_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Please find developers at http://welrivo.example/team.aspx");
        }
        #endregion

        private void File_Exit_Clicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Closing handler. During a download, Yes cancels both services and stops the logger
        /// before the window closes, while No sets e.Cancel to keep it open. With no download
        /// running, only the logger is stopped.
        /// </summary>
        private void ExitApp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!taskID.Equals(""))
            {
                MessageBoxResult messageresult = MessageBox.Show("Are you sure you want to exit now? Downloading stock data is still in proress...",
    "Exit", MessageBoxButton.YesNo);
                if (messageresult == MessageBoxResult.Yes)
                {
                    stockDataDownloader.CancelAllTasks();
                    indexDataDownloader.CancelAllTasks();

                    if (logger.Started)
                    {
                        logger.Stop();
                    }
                    return;
                }
                if (messageresult == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            if (logger.Started)
            {
                logger.Stop();
            }
            
        }

        /// <summary>
        /// Copies the stored data file of each symbol in the selected portfolio into a folder the
        /// user picks, overwriting files with the same name. Symbols without a file are skipped.
        /// The whole file text is parsed here, while refreshTreeView keeps only the first line.
        /// </summary>
        private void ExportDataFile(object sender, RoutedEventArgs e)
        {
            if (trvPortfolios.SelectedItem is Portfolio)
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                string portfolio = Path.Combine(ToyChart.Properties.Settings.Default.PersonalPortfolioFolder,
                        ((Portfolio)trvPortfolios.SelectedItem).PortfolioName.ToString());
                if (File.Exists(portfolio))
                {
                    StreamReader streamreader = new StreamReader(portfolio);
                    String str = streamreader.ReadToEnd();
                    streamreader.Close();
                    if (str.Length > 0)
                    {
                        List<Managers.Symbol> ListofSymbol = DataAccessLayer.GetSymbolsFromDelimitedString(str);
                        foreach (Managers.Symbol symbol in ListofSymbol)
                        {
                            string filename = ((FileSystemTimeSeriesManager)DataAccessLayer).GetSymbolFile(symbol.Name);
                            if (File.Exists(filename))
                            {
                                string newfile = Path.Combine(dialog.SelectedPath, Path.GetFileName(filename));
                                File.Copy(filename, newfile, true);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("No symbol in this portfolio file.");
                    }
                }
            }
        }

        private void Action_RefreshMetadata_Click(object sender,RoutedEventArgs e)
        {
            RefreshMetaData();
        }
        private void File_ManageWatchList_Clicked(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Double click on the watchlist to edit it in Notepad. Note it has to be comma delimited.\n To refresh the change, click other watchlists and then revisit it.");           
        }

        /// <summary>
        /// Rebuilds everything that depends on settings, in order: the root folder, then the status
        /// DAO and the data directory (both read by DataAccessLayer), then the persistence layer,
        /// then the three services that share the downloader, persistence layer, data layer and
        /// logger. If DataAccessLayer were first read above the directory assignment, the manager
        /// would be built with the previous path.
        /// </summary>
        public void RefreshConfiguration()
        {
            try
            {
                this.m_dataAccessLayer = null;

                // Environment variables in OutputPath are expanded, so %USERPROFILE%\Data becomes
                // the user's profile path followed by Data, and AllStocks is appended. The
                // watchlist export folder is WatchLists under the same path.
                FolderStructureMapper.InitRootFolder(Path.Combine(Environment.ExpandEnvironmentVariables(ToyChart.Properties.Settings.Default.OutputPath), "AllStocks"));

                downloadStatusDao = DownloadStatusDaoFactory.GetDownloadStatusDao();

                this.stockDataDirectory = FolderStructureMapper.Instance.DataRootFolderName;
                datapersistence = new FileSystemDataPersistenceLayer(this.stockDataDirectory, this.DataAccessLayer);

                indexDataDownloader = new IndexDataAquisitionService(this.yahoodownloader, this.datapersistence, this.DataAccessLayer, downloadStatusDao);
                indexDataDownloader.XmlLogger = logger;

                stockDataDownloader = new StockSymbolDataAquisitionService(this.yahoodownloader, this.datapersistence, this.DataAccessLayer, downloadStatusDao);
                stockDataDownloader.XmlLogger = logger;

                metaDataDownloader = new MetaDataAquisitionService(this.yahoodownloader, this.datapersistence);
                metaDataDownloader.XmlLogger = logger;

                watchListDataExportFolder = Path.Combine(Environment.ExpandEnvironmentVariables(ToyChart.Properties.Settings.Default.OutputPath), "WatchLists");

                refreshTreeView();
                progressBar1.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Exception occurred: {0}. Please configure your portifolio folder and stock data folder in menu File/Configurations... ", ex.Message));
            }
        }

        /// <summary>
        /// Returns null when the service proxy, the registry key, a registration write or the
        /// version value is unavailable. Otherwise it returns the LogActivity message, or an empty
        /// string if a later step throws. The constructor treats null and empty alike as no update.
        /// </summary>
        public string CheckUpdate()
        {
            com.zalrevex.Updater us = null;
            string updatemessage = string.Empty;

            try
            {
                us = new com.zalrevex.Updater();
            }
            catch
            {
                System.Console.WriteLine("Unable to initiate web service");
                return null;
            }

            string regemail = string.Empty;
            string curversion = string.Empty;

            // report the usage and get the return message to check updates
            RegistryKey UserRoot = Microsoft.Win32.Registry.LocalMachine;
            RegistryKey SoftwareKey = null;

            try
            {
                // The key is opened writable because the email and serial number may be written
                // back. A missing key skips the whole check.
                SoftwareKey = UserRoot.OpenSubKey("Software\\WelriVoSimpleDownloader", true);
                if (SoftwareKey == null)
                    return null;
            }
            catch
            {
                System.Console.WriteLine("Unable to open the WelriVoSimpleDownloader subkey!");
                UserRoot.Close();
                return null;
            }

            try
            {
                regemail = (string)SoftwareKey.GetValue("regEmail");
                // On first run the user is asked for an email, which is stored only if it contains
                // '@'; otherwise regemail stays empty and the check continues. The waiting dialog
                // opens only when an email was already stored.
                if (regemail == null || regemail == string.Empty)
                {
                    UserInfoInputWindow ifw = new UserInfoInputWindow();
                    
                    ifw.ShowDialog();
                    if (ifw.tbEmail.Text != null && ifw.tbEmail.Text != string.Empty && ifw.tbEmail.Text.Contains('@'))
                    {
                        try
                        {
                            SoftwareKey.SetValue("regEmail", ifw.tbEmail.Text);
                            regemail = ifw.tbEmail.Text;
                        }
                        catch
                        {
                            System.Console.WriteLine("Unable to create entry for the registration!");
                            return null;
                        }
                    }
                }
                else
                {
                    waitingDialog = new WaitingDialog();
                    waitingDialog.Show();
                }

                curversion = (string)SoftwareKey.GetValue("Version");
                if (curversion == null || curversion == string.Empty)
                {
                    System.Console.WriteLine("Can not get the current version,check your installation!");
                    return null;
                }

                string serialnumber = (string)SoftwareKey.GetValue("SerialNo");
                // A serial number is requested from the service once, using the version and email,
                // and is cached in the registry for later runs.
                if (serialnumber == null || serialnumber == string.Empty)
                {
                    serialnumber = us.GetSerialNumber(curversion, regemail);

                    try
                    {
                        SoftwareKey.SetValue("SerialNo", serialnumber);
                    }
                    catch
                    {
                        System.Console.WriteLine("Unable to create entry for the registration!");
                        return null;
                    }
                }
                // Reports usage and returns the text that the constructor treats as an update
                // address.
                updatemessage = us.LogActivity(serialnumber, curversion);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception occurred: {0}, couldn't retrieve information from upgrade DB", ex.Message);
            }
            return updatemessage;
        }

        /// <summary>
        /// Set when Download is clicked and read by downloadstockssucceed to show the elapsed time
        /// of the whole chain.
        /// </summary>
        private DateTime startstamp = DateTime.Now;
    }
}
