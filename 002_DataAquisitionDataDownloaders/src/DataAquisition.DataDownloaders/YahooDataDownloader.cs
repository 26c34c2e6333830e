using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DataAquisition.Common.Configuration;
using DataAquisition.Common.Utilities;

using QuantFramework.Common;
using System.IO;
using System.Data;

namespace DataAquisition.DataDownloaders
{
    /// <summary>
    /// Downloader for Yahoo.
    /// </summary>
    public class YahooDataDownloader : DataDownloader
    {
        /// <summary>
        /// Contains all sector name and ID mappings pairs.
        /// </summary>
        private Dictionary<string, string> keyMapForSectors;

        /// <summary>
        /// Gets all the sector names.
        /// </summary>
        /// <returns>All the sector names.</returns>
        public override string[] GetAllSectorNames()
        {
            return KeyMapForSectors.Keys.ToArray<string>();
        }

        /// <summary>
        /// Gets all the sector name and ID mapping pairs.
        /// </summary>
        public Dictionary<string, string> KeyMapForSectors
        {
            get
            {
                // The sectors are downloaded once per instance on first access and then cached.
                // They are never refreshed.
                if (keyMapForSectors == null)
                {
                    keyMapForSectors = getAllSectorNameAndIDs();
                }
                return keyMapForSectors;
            }
        }

        /// <summary>
        /// Get all sector name and ID mapping pairs.
        /// </summary>
        /// <returns>
        /// A Dictionary object.
        /// In this object, sector name will be stored in "Key" and related sector ID will be stored in "Value".
        /// </returns>
        private Dictionary<string, string> getAllSectorNameAndIDs()
        {
            // Download sector web page source.
            string page = HttpRequestUtil.GetWebPageSource(YahooProviderConfig.Instance.SectorURL);
            // Table pattern which hold sector name and ID mapping pairs.
            string tableRegex = YahooProviderConfig.Instance.SectorPattern.Trim().Replace(@"\n", "\n");
            // Regular expression.
            MatchCollection matchResult = Regex.Matches(page, tableRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Put sector name and ID mapping pairs into Dictionary object.
            Dictionary<string, string> allSectorNameAndIDs = new Dictionary<string, string>();
            for (int i = 0; i < matchResult.Count; i++)
            {
                // The configured pattern must define the SECTORNAME and SECTORID groups. A group
                // that did not match gives an empty value, and that row is dropped below. Names
                // that span lines are flattened to single spaces.
                string sectorName = matchResult[i].Groups["SECTORNAME"].Value.Replace("\n", " ").Trim();
                string sectorID = matchResult[i].Groups["SECTORID"].Value.Trim();

                if (!string.IsNullOrEmpty(sectorName) && !string.IsNullOrEmpty(sectorID))
                {
                    // Add throws ArgumentException if the page lists the same sector name twice.
                    allSectorNameAndIDs.Add(sectorName, sectorID);
                }
            }

            return allSectorNameAndIDs;
        }

        /// <summary>
        /// Gets all the industry names by given sector name.
        /// </summary>
        /// <param name="sectorName">The given sector name.</param>
        /// <returns>Gets all the industry names.</returns>
        public override string[] GetAllIndustryNamesBySector(string sectorName)
        {
            // An unknown sector name throws instead of returning an empty array.
            if (!KeyMapForSectors.ContainsKey(sectorName))
            {
                throw new ApplicationException(string.Format("Can not find the sector name ({0}) in the sector name and ID mappings.", sectorName));
            }
            string sectorID = KeyMapForSectors[sectorName];

            // The industry page is downloaded again on every call. Nothing here caches it.
            Dictionary<string, string> industryNameAndIDs = getIndustryNameAndIDsBySectorName(sectorID);

            return industryNameAndIDs.Keys.ToArray<string>();
        }

        Dictionary<string, string> keyMapForIndustries;
        /// <summary>
        /// All industry name and ID mapping pairs.
        /// </summary>
        public Dictionary<string, string> KeyMapForIndustries
        {
            get
            {
                // The first access costs one request per sector, on top of the sector download.
                if (keyMapForIndustries == null && KeyMapForSectors != null)
                {
                    keyMapForIndustries = getAllIndustryNameAndIDs(KeyMapForSectors.Values.ToArray<string>());
                }
                return keyMapForIndustries;
            }
        }

        /// <summary>
        /// Get all industry name and ID mapping pairs by given sector name.
        /// </summary>
        /// <param name="sectorID">The given sector ID.</param>
        /// <returns>
        /// A Dictionary object.
        /// In this object, industry name will be stored in "Key" and related industry ID will be stored in "Value".
        /// </returns>
        private Dictionary<string, string> getIndustryNameAndIDsBySectorName(string sectorID)
        {
            // The sector ID fills the {SECTORID} placeholder of the configured industry URL.
            string industryUrl = HttpRequestUtil.GetWebPageSource(YahooProviderConfig.Instance.IndustryURL.Replace("{SECTORID}", sectorID));
            // Industry pattern
            string tableRegex = YahooProviderConfig.Instance.IndustryPattern.Trim().Replace(@"\n", "\n"); 
            MatchCollection matchResult = Regex.Matches(industryUrl, tableRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Dictionary<string, string> allIndustryNameAndIDs = new Dictionary<string, string>();
            for (int i = 0; i < matchResult.Count; i++)
            {
                string industryName = matchResult[i].Groups["INDUSTRYNAME"].Value.Replace("\n", " ").Trim();
                string industryID = matchResult[i].Groups["INDUSTRYID"].Value.Trim();

                if (!string.IsNullOrEmpty(industryName) && !string.IsNullOrEmpty(industryID))
                {
                    allIndustryNameAndIDs.Add(industryName, industryID);
                }
            }

            return allIndustryNameAndIDs;
        }

        /// <summary>
        /// Gel all industry name and ID mapping pairs by given sector name.
        /// </summary>
        /// <param name="allSectorIDs">All sector IDs.</param>
        /// <returns>
        /// A Dictionary object.
        /// In this object, industry name will be stored in "Key" and related industry ID will be stored in "Value".
        /// </returns>
        private Dictionary<string, string> getAllIndustryNameAndIDs(string[] allSectorIDs)
        {
            Dictionary<string, string> allIndustryNameAndIDs = new Dictionary<string, string>();
            foreach (var sectorID in allSectorIDs)
            {
                Dictionary<string, string> industryNameAndIDs = getIndustryNameAndIDsBySectorName(sectorID);
                foreach(KeyValuePair<string, string> industryNameAndID in industryNameAndIDs)
                {
                    // An industry name that appears under two sectors throws ArgumentException,
                    // and the whole map fails to build.
                    allIndustryNameAndIDs.Add(industryNameAndID.Key, industryNameAndID.Value);
                }
            }
            return allIndustryNameAndIDs;
        }

        /// <summary>
        /// Gets all the stock symbols under given industry name.
        /// </summary>
        /// <param name="industryName">The given industry name.</param>
        /// <returns>All the stock symbols under given industry name.</returns>
        public override string[] GetAllStockSymbolsByIndustry(string industryName)
        {
            // Throws if the industry map could not be built or the name is not in it.
            checkIndustryNameExist(industryName);

            string industryID = KeyMapForIndustries[industryName];
            // Download page
            string listPageContent = HttpRequestUtil.GetWebPageSource(YahooProviderConfig.Instance.BuildIndusryCompanyListPageUrl(industryID));

            // Parse page content for data
            Regex rx = new Regex(YahooProviderConfig.Instance.CompanyPattern,
                RegexOptions.Multiline | RegexOptions.CultureInvariant);

            List<string> allStockSymbols = new List<string>();
            // Find matches
            MatchCollection matches = rx.Matches(listPageContent);
            foreach (Match match in matches)
            {
                GroupCollection groups = match.Groups;
                // Joins Name1 and Name2 with a space, for example "Acme" + "Corp" gives "Acme
                // Corp". When Name2 is blank, only the trimmed Name1 is used.
                string companyName = groups["Name1"].Value + " " + groups["Name2"].Value;
                if (string.IsNullOrEmpty(groups["Name2"].Value.Trim()))
                {
                    companyName = groups["Name1"].Value.Trim();
                }

                string stockSymbol = groups["Symbol"].Value.Trim();
                // Symbols keep their page order, and repeats are dropped.
                if (!allStockSymbols.Contains(stockSymbol))
                {
                    allStockSymbols.Add(stockSymbol);
                }

                // The first company name seen for a symbol wins. This cache serves
                // GetCompanyNameByStockSymbol and GetStockSymbolsByCompanyName across all
                // industries.
                if (!this.stockSymbolCompanyNames.ContainsKey(stockSymbol))
                {
                    this.stockSymbolCompanyNames.Add(stockSymbol, companyName);
                }
            }

            return allStockSymbols.ToArray();
        }

        /// <summary>
        /// Check if industry name existed.
        /// </summary>
        /// <param name="industryName">The industry name.</param>
        private void checkIndustryNameExist(string industryName)
        {
            if (KeyMapForIndustries == null)
            {
                throw new ApplicationException("Can not get the industry name and ID mappings");
            }

            if(!KeyMapForIndustries.ContainsKey(industryName))
            {
                throw new ApplicationException(string.Format("Can not find the industry name ({0}) in the industry name and ID mappings.", industryName));
            }
        }

        Dictionary<string, string> stockSymbolCompanyNames = new Dictionary<string,string>();

        /// <summary>
        /// Get the company name of the given stock symbol.
        /// </summary>
        /// <param name="symbol">The given stock symbol.</param>
        /// <returns>Company name.</returns>
        public override string GetCompanyNameByStockSymbol(string symbol)
        {
            string companyName = null;
            // Firstly, try to find it in the current company list.
            if (this.stockSymbolCompanyNames.Count != 0 && this.stockSymbolCompanyNames.ContainsKey(symbol))
            {
                companyName = this.stockSymbolCompanyNames[symbol];
            }
            else
            {
                // Find it from yahoo website.
                string url = YahooProviderConfig.Instance.BuildStockFundamentalDataUrl(symbol);
                // The URL is cut right after "f=", so the request carries an empty field list. The
                // body, with quotes trimmed, is taken as the name. The configured URL must contain
                // "f=", or Substring throws ArgumentOutOfRangeException.
                url = url.Substring(0, url.IndexOf("f="));
                url += "f=";

                companyName = HttpRequestUtil.GetWebPageSource(url).Trim('"');
            }
            return companyName;
        }

        /// <summary>
        /// Gets all the stock symbols by given company name.
        /// </summary>
        /// <param name="companyName">The given company name.</param>
        /// <returns>All the stock symbols.</returns>
        public override string[] GetStockSymbolsByCompanyName(string companyName)
        {
            List<string> stockSymbols = new List<string>();
            // Only the cache filled by GetAllStockSymbolsByIndustry is searched, using an exact,
            // case-sensitive match. The result is empty when nothing is cached.
            if (this.stockSymbolCompanyNames.ContainsValue(companyName))
            {
                foreach (KeyValuePair<string, string> stockSymbolCompanyName in this.stockSymbolCompanyNames)
                {
                    if (stockSymbolCompanyName.Value == companyName)
                    {
                        stockSymbols.Add(stockSymbolCompanyName.Key);
                    }
                }
            }
            return stockSymbols.ToArray();
        }

        /// <summary>
        /// Gets all the available stock symbols by given index symbol.
        /// </summary>
        /// <param name="indexSymbol">index symbol.</param>
        /// <returns>All the available stock symbols.</returns>
        public override string[] GetAllStockSymbolsByIndex(string indexSymbol)
        {
            List<string> allStockSymbols = new List<string>();

            // The symbol is sent with an "@" prefix. {PANGECOUNTER} is a row offset that advances
            // in steps of 50.
            string indexUrl = @"http://download.finance.yahoo.com/d/quotes.csv?s=@{INDEXSYMBOL}&f=s&e=.csv&h={PANGECOUNTER}";
            indexUrl = indexUrl.Replace("{INDEXSYMBOL}", indexSymbol.StartsWith("^") ? indexSymbol.Replace("^", "%5E") : indexSymbol); // Because the page can't show index symbol which start with "^".
            bool isFinish = false;
            int counter = 0;
            while (!isFinish)
            {
                List<string> stockSymbols = new List<string>();
                string pagedUrl = indexUrl.Replace("{PANGECOUNTER}", counter.ToString());
                string page = HttpRequestUtil.GetWebPageSource(pagedUrl);
                page = page.Trim();
                // Splitting on CR, LF and the quote character leaves one symbol per entry.
                foreach (string stockSymbol in page.Split(new char[] { '\r', '\n', '"' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (stockSymbol != string.Empty)
                    {
                        stockSymbols.Add(stockSymbol);
                    }
                }

                {
                    int scount = stockSymbols.Count;
                    // Paging stops when a page has fewer than 50 symbols, or when its last symbol
                    // was already collected, which catches a repeated final page. For example, 120
                    // symbols are fetched at offsets 0, 50 and 100, and the 20-symbol third page
                    // ends the loop.
                    if (stockSymbols.Count < 50 ||
                        (scount > 0 && allStockSymbols.Contains(stockSymbols[scount-1])))
                    {
                        isFinish = true;  
                    }

                    // Processed any valid data points?
                    if (scount > 0 && stockSymbols[0] != "@" + indexSymbol)
                    {
                        allStockSymbols.AddRange(stockSymbols);
                    }
                    counter += 50;
                }
            }
            return allStockSymbols.ToArray();
        }

        /// <summary>
        /// Gets all the index names.
        /// </summary>
        /// <returns>All the index names.</returns>
        public override string[] GetAllIndexSymbols()
        {
            return KeyMapForIndex.Keys.ToArray<string>();
        }

        /// <summary>
        /// Get all index symbol and name pairs.
        /// </summary>
        /// <returns>All index symbol and name pairs.</returns>
        public override Dictionary<string, string> GetAllIndexSymbolsAndNames()
        {
            Dictionary<string, string> indexSymbolsAndNames = new Dictionary<string, string>();
            // One page is requested per fixed category ID, substituted into {INDEXID}.
            string[] indexIDs = new string[] { "dow_jones", "new_york", "nasdaq", "sp", "other", "treasury", "commodities", "futures" };
            foreach (var indexID in indexIDs)
            {
                // Download page
                string mktsumm = HttpRequestUtil.GetWebPageSource(YahooProviderConfig.Instance.IndexURL.Replace("{INDEXID}", indexID));
                // Parse page content for data
                string listRegex = YahooProviderConfig.Instance.IndexPattern.Trim().Replace(@"\n", "\n");
                MatchCollection tmpMatchResult = Regex.Matches(mktsumm, listRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                for (int i = 0; i < tmpMatchResult.Count; i++)
                {
                    // The captured symbol may carry a "?s=" query prefix, which is stripped here.
                    string indexSymbol = tmpMatchResult[i].Groups["INDEXSYMBOL"].Value.Replace(@"?s=", "");
                    string indexName = tmpMatchResult[i].Groups["INDEXNAME"].Value;
                    // Uses indexer assignment, so a symbol listed in several categories keeps the
                    // name from the last category instead of throwing.
                    indexSymbolsAndNames[indexSymbol] = indexName;
                }
            }

            return indexSymbolsAndNames;
        }

        /// <summary>
        /// Returns the name of the given index symbol.
        /// </summary>
        /// <param name="symbol">The given index symbol.</param>
        /// <returns>The name of the given index symbol.</returns>
        public override string GetIndexNameBySymbol(string symbol)
        {
            string indexName = null;
            // Dictionary keys are unique, so at most one key matches. Returns null if the symbol
            // is unknown.
            foreach (string key in KeyMapForIndex.Keys)
            {
                if (key == symbol)
                {
                    indexName = KeyMapForIndex[key];
                }
            }
            return indexName;
        }

        /// <summary>
        /// Return the index symbol of the given index name.
        /// </summary>
        /// <param name="indexName">The given index name.</param>
        /// <returns>The index symbol of the given index name.</returns>
        public override string GetIndexSymbolByName(string indexName)
        {
            string indexSymbol = null;
            // Names may repeat. The loop does not stop, so the last matching key in enumeration
            // order wins. Returns null if nothing matches.
            foreach (string key in KeyMapForIndex.Keys)
            {
                if (indexName == KeyMapForIndex[key])
                {
                    indexSymbol = key;
                }
            }
            return indexSymbol;
        }

        /// <summary>
        /// Gets the historical end-of-day data of given index.
        /// </summary>
        /// <param name="symbol">Given index</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        /// <returns>Historical end-of-day data of given index.</returns>
        public override Bar[] GetIndexHistoricalEndOfDayQuotes(string symbol, DateTime startDate, DateTime endDate)
        {
            // Indices use the same historical endpoint and the same "^" encoding as stocks.
            return GetStockHistoricalEndOfDayQuotes(symbol, startDate, endDate);
        }

        /// <summary>
        /// Gets the historical end-of-day data of given stock.
        /// </summary>
        /// <param name="symbol">The given stock symbol.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        /// <returns>The historical end-of-day data of given stock.</returns>
        public override Bar[] GetStockHistoricalEndOfDayQuotes(string symbol, DateTime startDate, DateTime endDate)
        {
            List<Bar> quotes = new List<Bar>();
            string url = YahooProviderConfig.Instance.HistoricalQuoteURL;
            url = url.Replace("{SYMBOL}", symbol.StartsWith("^")? symbol.Replace("^","%5E") : symbol); // Because the page can't show index symbol which start with "^".
            // Fix downloading start date and end date.
            url = FixStartEndDateURL(url, endDate, startDate);
            // Download historical data page.
            string page = HttpRequestUtil.GetWebPageSource(url);
            page = page.Trim();
            string[] quoteRecords = page.Split(new char[] { '\n' });
            int counter;
            for (counter = quoteRecords.Length - 1; counter >= 1; counter--)
            {
                string record = quoteRecords[counter];
                record = record.Trim();
                // Every line must have at least seven comma-separated fields, or the indexing
                // below throws IndexOutOfRangeException.
                string[] recordFields = record.Split(new char[] { ',' });
                string time = recordFields[0];
                string open = recordFields[1];
                string high = recordFields[2];
                string low = recordFields[3];
                string close = recordFields[4];
                string volume = recordFields[5];
                string adj_close = recordFields[6];
                // Skip a day whose date or prices are not available.
                if (processDateTimeField(time) == null || new[] { open, close, adj_close, high, low }.Any(field => processDoubleField(field) == null))
                {
                    continue;
                }
                Bar quote = new Bar();
                quote.Open = (double)processDoubleField(open);
                quote.Close = (double)processDoubleField(close);
                quote.Adj_Close = (double)processDoubleField(adj_close);
                quote.High = (double)processDoubleField(high);
                quote.Low = (double)processDoubleField(low);
                if (!string.IsNullOrEmpty(volume))
                {
                    // Volume is parsed as a double and truncated to uint. "N/A" or unparseable
                    // text becomes 0.
                    quote.Volume = (uint)(processDoubleField(volume) ?? 0); // Because the volume of index is empty, So add a if clause to fix it.
                }
                else
                {
                    quote.Volume = 0;
                }
                quote.Time = (DateTime)processDateTimeField(time);
                quotes.Add(quote);
            }
            
            return quotes.ToArray();
        }

        /// <summary>
        /// Fixes the start and end date in the yahoo file from the given URL, both set to current date.
        /// </summary>
        /// <param name="url">Given URL.</param>
        /// <returns>A URL which start and end date are fixed.</returns>
        private string FixStartEndDateURL(string url)
        {
            // The end date is the local current time, and the chained overload sets the start to 1
            // Jan 1900.
            DateTime endDate = DateTime.Now;
            return FixStartEndDateURL(url, endDate);
        }

        /// <summary>
        /// Fixes only the end date in the yahoo file from the given URL.
        /// The start date is hard coded to 1 Jan 1900
        /// </summary>
        /// <param name="url">Given URL.</param>
        /// <returns>A URL which end date is fixed.</returns>
        private string FixStartEndDateURL(string url, DateTime end)
        {
            DateTime startDate = new DateTime(1900,1,1);
            return FixStartEndDateURL(url, end, startDate);
        }

        /// <summary>
        /// Fixes the start and end dates in the yahoo file from the given URL.
        /// </summary>
        /// <param name="url">Given URL.</param>
        /// <returns>A URL which start and end date are fixed.</returns>
        private string FixStartEndDateURL(string url, DateTime end, DateTime start)
        {
            string result = string.Empty;

            // Fix end date.
            string endMonth;
            string endDate;
            string endYear;
            endMonth = ( end.Month - 1 ).ToString(); // Operate "-1" on month, because yahoo csv months start with "0". E.g. Jan is "0" and Feb is "1"  etc.
            endDate = end.Day.ToString();
            endYear = end.Year.ToString();

            string startMonth;
            string startDate;
            string startYear;
            startMonth = (start.Month - 1).ToString(); // Operate "-1" on month, because yahoo csv months start with "0". E.g. Jan is "0" and Feb is "1"  etc.
            startDate = start.Day.ToString();
            startYear = start.Year.ToString();

            // Example: an end date of 15 Mar 2010 gives {ENDMONTH0}=2, {ENDDATE}=15,
            // {ENDYEAR}=2010. Day and month are not zero-padded. Placeholders absent from the URL
            // are left unchanged.
            url = url.Replace("{ENDMONTH0}", endMonth);
            url = url.Replace("{ENDDATE}", endDate);
            url = url.Replace("{ENDYEAR}", endYear);
            url = url.Replace("{STARTMONTH0}", startMonth);
            url = url.Replace("{STARTDATE}", startDate);
            url = url.Replace("{STARTYEAR}", startYear);

            return url;
        }

        /// <summary>
        /// Gets fundamental data for given stock symbol.
        /// </summary>
        /// <param name="symbol">The given stock symbol.</param>
        /// <returns>StockFundamentalData structure.</returns>
        public override StockFundamentalData GetStockFundamentalData(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                throw new ArgumentNullException("symbol", "Stock symbol can not be null.");
            }
            // Build up stock fundamental data downloading URL.
            string page = YahooProviderConfig.Instance.BuildStockFundamentalDataUrl(symbol);
            // Download fundamental data page
            string csvFilePath = HttpRequestUtil.GetWebPageSource(page);
            // A single symbol must yield exactly one line, or the call throws.
            int lineCount = StringUtil.GetLineCount(csvFilePath, '\n', true);
            //Line count in csv file doesn't equal to stock count.
            if (lineCount != 1)
            {
                throw new ApplicationException("The downloaded datasheet doesn't have the same amount of records as the original requested stock symbol list.");
            }
            // Got CSV page, Function that supplies the string and expects a StockFundamentalData object in return
            return buildStockFundamentalDataFromStringData(csvFilePath);
        }
        
        /// <summary>
        /// Builds StockFundamentalData object from the supplied string.
        /// </summary>
        /// <param name="fundementalData">A part of fundamental data file content which contain a stock fundamental data record.</param>
        /// <returns>StockFundamentalData object.</returns>
        private static StockFundamentalData buildStockFundamentalDataFromStringData(string fundementalData)
        {
            // A plain comma split breaks quoted numbers apart. That is why float shares is rebuilt
            // from every column between 14 and the last two.
            string[] rsfs = fundementalData.Split(new char[] { ',' });

            if (rsfs.Length < 18)
            {
                throw new ApplicationException(string.Format("Supplied string ({0}) doesn't have enough column of data.", fundementalData));
            }

            StockFundamentalData result = new StockFundamentalData();
            result.Dividend_Per_Share = processDoubleField(rsfs[0]);
            result.Earnings_Per_Share = processDoubleField(rsfs[1]);
            result.EPS_Estimate_Current_Year = processDoubleField(rsfs[2]);
            result.EPS_Estimate_Next_Quarter = processDoubleField(rsfs[3]);
            result.EPS_Estimate_Next_Year = processDoubleField(rsfs[4]);
            result.EBITDA = processLongField(rsfs[5]);
            result.More_Info = processStringField(rsfs[6]);
            result.Notes = processStringField(rsfs[7]);
            result.Price_Book_Ratio = processDoubleField(rsfs[8]);
            result.Price_Sales_Ratio = processDoubleField(rsfs[9]);
            result.Ex_Dividend_Date = processDateTimeField(rsfs[10]);
            result.Dividend_Pay_Date = processDateTimeField(rsfs[11]);
            result.PEG_Ratio = processDoubleField(rsfs[12]);
            result.Short_Ratio = processDoubleField(rsfs[13]);
            result.One_Year_Target_Price = processDoubleField(rsfs[14]);
            string floatShares = string.Empty;
            // Example: with 20 columns, pieces 15, 16 and 17 ("1", "234", "567") join into
            // "1234567", and 18 and 19 are the exchange and the last trade time. With the minimum
            // of 18 columns, only column 15 is used.
            for (int i = 15; i < rsfs.Length - 2; i++)
            {
                floatShares += rsfs[i];
            }
            result.Float_Shares = processULongField(floatShares);
            // The last column holds only a time, so today's date is prepended to it.
            result.Last_Trade_Date = processLastTradeDateField(rsfs[rsfs.Length - 1]);
            result.Stock_Exchange = processStringField(rsfs[rsfs.Length - 2]);
            // The timestamp is the local download moment, not a time supplied by the source.
            result.Time = DateTime.Now;
            return result;
        }

        /// <summary>
        /// Gets the stock dividend data for uspecified symbol.
        /// </summary>
        /// <param name="symbol">The given stock symbol.</param>
        /// <returns>All stock dividend data for uspecified symbol.</returns>
        public override StockDividendData[] GetStockDividendData(string symbol)
        {
            List<StockDividendData> stockDividend = new List<StockDividendData>();
            // Download historical dividend data.
            string url = YahooProviderConfig.Instance.DividendURL;
            url = url.Replace("{SYMBOL}", symbol);
            // Fix end date.
            url = FixStartEndDateURL(url);

            // The CSV is saved to a file and read through CSVUtil with SQL, using the file name as
            // the table name.
            string csvFilePath = HttpRequestUtil.GetWebPageSourceFile(url);
            string csvFileConnectionString = CSVUtil.GetConnectionString(csvFilePath, true);
            DatabaseUtil csvHelper = new CSVUtil(csvFileConnectionString);
            string querySqlString = "SELECT * FROM " + Path.GetFileName(csvFilePath);
            IDataReader reader = csvHelper.ExecSQLReader(querySqlString);
            try
            {
                while (reader.Read())
                {
                    string dividendDateStr = reader[0].ToString();
                    string dividendStr = reader[1].ToString();
                    // DateTime.Parse and double.Parse throw on a malformed row and abort the call.
                    // The finally block still closes the reader and deletes the file.
                    StockDividendData dividendRecord = new StockDividendData(DateTime.Parse(dividendDateStr), double.Parse(dividendStr));
                    // Inserting at index 0 reverses the file's row order.
                    stockDividend.Insert(0, dividendRecord);
                }
            }
            finally
            {
                reader.Close();

                // Delete csv file.
                File.Delete(csvFilePath);
            }
            return stockDividend.ToArray();
        }

        /// <summary>
        /// Gets StockRealTimeData by given stock symbol.
        /// </summary>
        /// <param name="symbol">The given stock symbol.</param>
        /// <returns>StockRealTimeData object.</returns>
        public override StockRealTimeData GetStockRealTimeData(string symbol)
        {
            StockRealTimeData realTimeData = null;
            //Download real time data.
            string url = YahooProviderConfig.Instance.RealTimeQuoteURL;
            url = url.Replace("{SYMBOLS}", symbol.StartsWith("^") ? symbol.Replace("^", "%5E") : symbol);
            
            StringBuilder allFormatVara = new StringBuilder();
            List<string> tmpFormatVarList = YahooProviderConfig.Instance.RealTimeQuoteFormatVars;
            for (int i = 0; i < tmpFormatVarList.Count; i++)
            {
                // The format variables are joined with the configured delimiter and no trailing
                // delimiter, for example "a", "b", "c" with "," gives "a,b,c".
                allFormatVara.Append(tmpFormatVarList[i]);
                if (i != tmpFormatVarList.Count - 1)
                {
                    allFormatVara.Append(YahooProviderConfig.Instance.RealTimeQuoteDelimitor);
                }
            }
            
            string fixedUrl = url.Replace("{FORMATVARIABLES}", allFormatVara.ToString());
            string page = HttpRequestUtil.GetWebPageSource(fixedUrl);

            // Parse CSV page String
            string[] sr = page.Split(new string[] { ",\"" + symbol + "\"," }, StringSplitOptions.RemoveEmptyEntries);
            if (sr.GetLength(0) != 11 || sr[9].IndexOf("-") < 1)
            {
                // Parsing error condition
                return null;
            }
            realTimeData = new StockRealTimeData();
            // Quotes are removed and commas become spaces, so the date and time parts parse as one
            // value.
            string lastTradeTime = sr[0].Replace("\"", "").Replace(",", " ").Trim();
            realTimeData.Last_Trade_Time = processDateTimeField(lastTradeTime);
            realTimeData.Ask = processDoubleField(sr[1]);
            realTimeData.Ask_Realtime = processDoubleField(sr[2]);
            realTimeData.Ask_Size = processULongField(sr[3]);
            realTimeData.Bid = processDoubleField(sr[4]);
            realTimeData.Bid_Realtime = processDoubleField(sr[5]);
            realTimeData.Bid_Size = processULongField(sr[6]);
            realTimeData.Average_Daily_Volume = processULongField(sr[7]);
            realTimeData.Last_Trade_Price = processDoubleField(sr[8]);
            // Keeps the text before the character that precedes "-". Example: "\"12.34 - x" gives
            // "\"12.34", then trimming gives "12.34".
            string last_Trade_Price_Str = sr[9].Substring(0, sr[9].IndexOf("-") - 1).Trim('"' , ' ');
            realTimeData.Last_Trade_Price_Realtime = processDoubleField( last_Trade_Price_Str );
            realTimeData.Last_Trade_Size = processULongField(sr[10]);

            return realTimeData;
        }
     
        /// <summary>
        /// Gets the StockRatingData by given stock symbol.
        /// </summary>
        /// <param name="symbol">Gien stock symbol.</param>
        /// <returns>StockRatingData object.</returns>
        public override StockRatingData GetStockRatingData(string symbol)
        {
            if(string.IsNullOrEmpty(symbol))
            {
                throw new ArgumentNullException("symbol","Stock symbol can not be null.");
            }
            // Build up stock fundamental data downloading URL.
            string url = YahooProviderConfig.Instance.BuildStockRatingUrl(symbol);
            // Download fundamental data page
            string page = HttpRequestUtil.GetWebPageSource(url);

            // Parse page content for data
            Regex rx = new Regex(YahooProviderConfig.Instance.StockRatingPattern,
                RegexOptions.Multiline | RegexOptions.CultureInvariant);
            // Find match
            Match ratingMatch = rx.Match(page);
            if (ratingMatch.Success)
            {
                string rating = ratingMatch.Groups["StockRating"].Value;
                if (!string.IsNullOrEmpty(rating) && !string.IsNullOrEmpty(rating))
                {
                    string trimmedIndRating = rating.Trim();
                    float actualRating = 0.0f;
                    // float.TryParse uses the current culture. A missing match or unparseable text
                    // makes the method return null.
                    if (float.TryParse(trimmedIndRating, out actualRating))
                    {
                        StockRatingData stockRatingData = new StockRatingData();
                        stockRatingData.Date = DateTime.Now.Date;
                        stockRatingData.Rating = actualRating;
                        stockRatingData.RatingSource = "Yahoo";
                        return stockRatingData;
                    }
                }
            }

            //No data
            return null;
        }

        /// <summary>
        /// Gets stock symbol and name change history from given date to today.
        /// </summary>
        /// <param name="startDate">Start date.</param>
        /// <returns>StockSymbolChange object array.</returns>
        public override SymbolChangeHistory[] GetAllSymbolChangeHistory(DateTime startDate)
        {
            List<SymbolChangeHistory> symbolChangeHistory = new List<SymbolChangeHistory>();

            // Download page. There are two types of urls to show symbol and name change histories.
            string baseUrl = @"http://www.nasdaq.com/asp/symbolchangehistory.asp?SortBy=EFFECTIVE&Descending=N&PrevSortBy=EFFECTIVE";
            string nexPageBaseUrl = @"http://www.nasdaq.com/asp/symbolchangehistory.asp?SortBy=EFFECTIVE&PrevSortBy=EFFECTIVE&Descending=Y&skip={PAGECOUNT}";
            bool isFinish = false;
            int pageCounter = 0;
            // Stops at the first page with no matches, or at the first date earlier than
            // startDate. That stop relies on rows arriving newest first. Rows whose date does not
            // parse are skipped and do not end paging.
            while (!isFinish)
            {
                string url;
                if (pageCounter == 0)
                {
                    url = baseUrl;
                }
                else
                {
                    // The skip parameter receives the page counter itself: 1, 2, 3 and so on.
                    url = nexPageBaseUrl.Replace("{PAGECOUNT}", pageCounter.ToString());
                }

                string page = HttpRequestUtil.GetWebPageSource(url);
                Regex rx = new Regex(YahooProviderConfig.Instance.SymbolChangeHistoryPattern,
                RegexOptions.Multiline | RegexOptions.CultureInvariant);
                MatchCollection matches = rx.Matches(page);
                if (matches.Count == 0)
                {
                    isFinish = true;
                    break;
                }
                foreach (Match match in matches)
                {
                    GroupCollection groups = match.Groups;
                    string oldSymbol = groups["OldSymbol"].Value;
                    string newSymbol = groups["NewSymbol"].Value;
                    string effectiveDate = groups["EffectiveDate"].Value;
                    DateTime? changeDate = processDateTimeField(effectiveDate);
                    if (changeDate == null)
                    {
                        continue;
                    }
                    if (changeDate < startDate)
                    {
                        isFinish = true;
                        // This break leaves only the foreach loop. isFinish then ends the while
                        // loop after pageCounter is incremented.
                        break;
                    }
                    
                    symbolChangeHistory.Add(new SymbolChangeHistory(oldSymbol.Trim(),
                                newSymbol.Trim(), (DateTime)changeDate));
                }
                
                pageCounter++;
            }


            return symbolChangeHistory.ToArray();
        }

        /// <summary>
        /// Gets the next page url.
        /// </summary>
        /// <param name="previousPageContent">Previous page content.</param>
        /// <returns>Next page url.</returns>
        private static string getNextPageUrl(string previousPageContent)
        {
            //Parse next page url from previous page content.
            Regex rx = new Regex(YahooProviderConfig.Instance.SymbolChangeHistoryNextPagePattern,
                 RegexOptions.Multiline | RegexOptions.CultureInvariant);
            Match nextPageUrlMatch = rx.Match(previousPageContent);
            if (nextPageUrlMatch.Success)
            {
                string nextPageUrl = nextPageUrlMatch.Groups["NextPageUrl"].Value;
                if (!string.IsNullOrEmpty(nextPageUrl) && !string.IsNullOrEmpty(nextPageUrl))
                {
                    string trimmedNextPageUrl = nextPageUrl.Trim();
                    return YahooProviderConfig.Instance.BuildSymbolChangeHistoryNextPageUrl(trimmedNextPageUrl);
                }
            }

            //No data
            return null;
        }

        /// <summary>
        /// Collects the stock symbol change histories of one page and reports whether the next page is needed.
        /// </summary>
        /// <param name="symbolChangeHistoryPageContent">The symbol change history page content.</param>
        /// <param name="symbolChangeHistory">Stock symbol change history container.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="isContinueNextPage">Whether the next page should be read.</param>
        private static void getOnePageStockSymbolChangeHistory(string symbolChangeHistoryPageContent, 
            List<SymbolChangeHistory> symbolChangeHistory,
            DateTime startDate, 
            out bool isContinueNextPage)
        {
            isContinueNextPage = true;
            // Parse page content for data
            Regex rx = new Regex(YahooProviderConfig.Instance.SymbolChangeHistoryPattern,
                RegexOptions.Multiline | RegexOptions.CultureInvariant);
            // Find matches
            MatchCollection matches = rx.Matches(symbolChangeHistoryPageContent);
            foreach (Match match in matches)
            {
                GroupCollection groups = match.Groups;
                string oldSymbol = groups["OldSymbol"].Value;
                string newSymbol = groups["NewSymbol"].Value;
                string effectiveDate = groups["EffectiveDate"].Value;
                DateTime? changeDate = convertStringToDateTime(effectiveDate);
                // A row needs a non-blank old symbol, a non-empty new symbol and a parseable date.
                // Other rows are skipped without ending the page.
                if (!string.IsNullOrEmpty(oldSymbol) && !string.IsNullOrEmpty(oldSymbol.Trim())
                    && !string.IsNullOrEmpty(newSymbol) && !string.IsNullOrEmpty(newSymbol)
                    && changeDate != null)
                {
                    if (changeDate < startDate)
                    {
                        isContinueNextPage = false;
                        break;
                    }
                    symbolChangeHistory.Add(new SymbolChangeHistory(oldSymbol.Trim(),
                        newSymbol.Trim(), (DateTime)changeDate));
                }
            }
        }

        /// <summary>
        /// Gets sector value by given sector name.
        /// </summary>
        /// <param name="sectorName">Given sector name.</param>
        /// <returns>IndustryValue structure.</returns>
        public override SectorOrIndustryValue GetSectorValue(string sectorName)
        {
            return GetSectorOrIndustryValue(sectorName, YahooProviderConfig.Instance.SectorValueURL);
        }

        /// <summary>
        /// Gets the value of the given sector or industry.
        /// </summary>
        /// <param name="sectorOrIndustryName">Name of the given sector or industry.</param>
        /// <param name="url">Download url of sector or industry.</param>
        /// <returns>SectorOrIndustryValue object of the given sector or industry.</returns>
        private SectorOrIndustryValue GetSectorOrIndustryValue(string sectorOrIndustryName, string url)
        {
            SectorOrIndustryValue sectorOrIndustryValue = null;
            //Download sector or industry page.
            string page = HttpRequestUtil.GetWebPageSourceFile(url);
            string csvFileConnectionString = CSVUtil.GetConnectionString(page, true);
            DatabaseUtil csvHelper = new CSVUtil(csvFileConnectionString);
            string querySqlString = "SELECT * FROM " + Path.GetFileName(page);
            IDataReader reader = csvHelper.ExecSQLReader(querySqlString);
            while (reader.Read())
            {
                string sectorOrIndustryNameColumn = reader[0].ToString();
                if(sectorOrIndustryNameColumn.Trim() == sectorOrIndustryName)
                {
                    sectorOrIndustryValue = new SectorOrIndustryValue();
                    sectorOrIndustryValue.PriceTime = DateTime.Now;
                    sectorOrIndustryValue.One_Day_Price_Change_Percent = processDoubleField(reader[1].ToString());
                    string marketCapStr = reader[2].ToString();
                    // Market cap is stored in billions. "12.5B" gives 12.5, and "2500000000" gives
                    // 2.5.
                    double? marketCap = processDoubleField(marketCapStr.Replace("B", ""));
                    if(!marketCapStr.Trim().EndsWith("B"))
                    {
                        marketCap = marketCap/1000000000;
                    }
                    sectorOrIndustryValue.Market_Cap = marketCap;
                    sectorOrIndustryValue.PE_Ratio = processDoubleField(reader[3].ToString());
                    sectorOrIndustryValue.ROE_Percent = processDoubleField(reader[4].ToString());
                    sectorOrIndustryValue.Div_Yield_Percent = processDoubleField(reader[5].ToString());
                    sectorOrIndustryValue.Long_Term_Debt_To_Equity = processDoubleField(reader[6].ToString());
                    sectorOrIndustryValue.Price_To_Book_Value = processDoubleField(reader[7].ToString());
                    sectorOrIndustryValue.Net_Profit_Margin_Percent_mrq = processDoubleField(reader[8].ToString());
                    sectorOrIndustryValue.Price_To_Free_Cash_Flow_mrq = processDoubleField(reader[9].ToString());
                    break;
                }
            }

            reader.Close();
            //Delete csv file.
            File.Delete(page);

            return sectorOrIndustryValue;
        }

        /// <summary>
        /// Gets industry value by given industry name.
        /// </summary>
        /// <param name="industryName">Given industry name.</param>
        /// <returns>IndustryValue structure.</returns>
        public override SectorOrIndustryValue GetIndustryValue(string industryName)
        {
            // Finding the sector downloads the industry list of each sector in turn until a match
            // is found. Returns null if no sector contains the industry.
            string sectorName = GetSectorNameForIndustry( industryName );
            if (sectorName == null)
            {
                return null;
            }
            string sectorID = KeyMapForSectors[sectorName];
            string url = YahooProviderConfig.Instance.IndustryValueURL;
            // Industry values are read from the page of the industry's sector.
            url = url.Replace("{SECTORID}", sectorID);
            return GetSectorOrIndustryValue(industryName, url);
        }

        /// <summary>
        /// Get the name of the sector that the given industry belongs to.
        /// </summary>
        /// <param name="industryName">The given industry name.</param>
        /// <returns>The name of the sector that the given industry belongs to.</returns>
        private string GetSectorNameForIndustry(string industryName)
        {
            string name = null;
            string[] sectorNames = GetAllSectorNames();
            foreach(var sectorName in sectorNames)
            {
                string[] industryNames = GetAllIndustryNamesBySector( sectorName );
                if(industryNames.Contains(industryName))
                {
                    name = sectorName;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// Gets the index value of the given index symbol.
        /// </summary>
        /// <param name="indexSymbol">Given index symbol.</param>
        /// <returns>The index value of the given index symbol.</returns>
        public override IndexValue GetIndexValue(string indexSymbol)
        {
            IndexValue indexValue = null;
            // Download index value.
            string url = YahooProviderConfig.Instance.IndexValueURL;
            url = url.Replace("{SYMBOLS}", indexSymbol.StartsWith("^") ? indexSymbol.Replace("^", "%5E") : indexSymbol);
            StringBuilder allFormatVara = new StringBuilder();
            List<string> tmpFormatVarList = YahooProviderConfig.Instance.IndexValueFormatVars;
            for (int i = 0; i < tmpFormatVarList.Count; i++)
            {
                allFormatVara.Append(tmpFormatVarList[i]);
                if (i != tmpFormatVarList.Count - 1)
                {
                    allFormatVara.Append(YahooProviderConfig.Instance.IndexValueDelimitor);
                }
            }
            var fixedUrl = url.Replace("{FORMATVARIABLES}", allFormatVara.ToString());
            string page = HttpRequestUtil.GetWebPageSource(fixedUrl);

            // Parse CSV page String
            string[] sr = page.Split(new string[] { ",\"" + indexSymbol + "\"," }, StringSplitOptions.RemoveEmptyEntries);
            // Exactly 8 pieces are required after splitting on the quoted symbol, otherwise null
            // is returned.
            if (sr.GetLength(0) != 8)
            {
                // Parsing error condition
                indexValue = null;
            }
            else
            {
                indexValue = new IndexValue();
                string lastTradeTime = sr[0].Replace("\"", "").Replace(",", " ").Trim();
                indexValue.Last_Trade_Time = processDateTimeField(lastTradeTime);
                indexValue.Last_Trade_Price = processDoubleField(sr[1]);
                indexValue.Open = processDoubleField(sr[2]);
                indexValue.Day_Low = processDoubleField(sr[3]);
                indexValue.Day_High = processDoubleField(sr[4]);
                indexValue.Fifty_Two_Week_Low = processDoubleField(sr[5]);
                indexValue.Fifty_Two_Week_High = processDoubleField(sr[6]);
                indexValue.Previous_Close = processDoubleField(sr[7]);
            }

            return indexValue;
        }

        /// <summary>
        /// Gets the metadata of all sectors.
        /// </summary>
        /// <returns>A List object which contains all stcok symbols, with their company name, industry name and sector name.</returns>
        public override System.Collections.Generic.IList<string[]> GetSectorMetadata()
        {
            // Each row is symbol, company, industry, sector. Listing an industry fills the company
            // cache first, so the company lookups below usually need no extra request.
            IList<string[]> metadata = new List<string[]>();
            string[] sectorNames = GetAllSectorNames();
            for (int i = 0; i < sectorNames.GetLength(0); i++)
            {
                var industryNames = GetAllIndustryNamesBySector(sectorNames[i]);
                for (int j = 0; j < industryNames.GetLength(0); j++)
                {
                    var stockSymbols = GetAllStockSymbolsByIndustry(industryNames[j]);

                    for (int k = 0; k < stockSymbols.GetLength(0); k++)
                    {
                        var companyName = GetCompanyNameByStockSymbol(stockSymbols[k]);
                        metadata.Add(new string[] { stockSymbols[k], companyName, industryNames[j], sectorNames[i] });
                    }

                }

            }
            return metadata;
        }

        /// <summary>
        /// Gets the metadata of all index.
        /// </summary>
        /// <returns> register information.</returns>
        public override IList<string[]> GetIndexMetadata()
        {
            // Each row is index symbol, index name, member symbol. An index with no members adds
            // no rows.
            IList<string[]> metadata = new List<string[]>();
            string[] indexSymbols = GetAllIndexSymbols();
            for (int i = 0; i < indexSymbols.GetLength(0); i++)
            {
                string indexName = GetIndexNameBySymbol(indexSymbols[i]);
                var stockSymbols = GetAllStockSymbolsByIndex(indexSymbols[i]);

                for (int k = 0; k < stockSymbols.GetLength(0); k++)
                {
                        metadata.Add(new string[] { indexSymbols[i], indexName, stockSymbols[k]});
                }
            }
            return metadata;
        }
        #region Utilities.
        /// <summary>
        /// Process string field.
        /// </summary>
        /// <param name="originalFieldValue">Original field value(string).</param>
        /// <returns>Processed field value(string).</returns>
        private static string processStringField(string originalFieldValue)
        {
            // Quotes are removed before the check, so "\"N/A\"" also counts as unavailable.
            string processedFieldValue = StringUtil.RemoveQuotes(originalFieldValue);

            if (!IsDataNotAvaliable(processedFieldValue))
            {
                return processedFieldValue;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Process long field.
        /// </summary>
        /// <param name="originalFieldValue">Original field value(string).</param>
        /// <returns>Processed field value(long).</returns>
        private static long? processLongField(string originalFieldValue)
        {
            long? processedFieldValue = null;
            if (!IsDataNotAvaliable(originalFieldValue))
            {
                long tempNum = 0;
                // "N/A" and anything long.TryParse rejects both give null.
                if (long.TryParse(originalFieldValue, out tempNum))
                {
                    processedFieldValue = tempNum;
                }
            }
            
            return processedFieldValue;
        }

        /// <summary>
        /// Process ulong field.
        /// </summary>
        /// <param name="originalFieldValue">Original field value(string).</param>
        /// <returns>Processed field value(ulong).</returns>
        private static ulong? processULongField(string originalFieldValue)
        {
            ulong? processedFieldValue = null;
            if (!IsDataNotAvaliable(originalFieldValue))
            {
                ulong tempNum = 0;
                // Thousands separators are stripped first, so "1,234" gives 1234.
                if (ulong.TryParse(originalFieldValue.Replace(",", "").Trim(), out tempNum))
                {
                    processedFieldValue = tempNum;
                }
            }
            return processedFieldValue;
        }

        /// <summary>
        /// Process double field.
        /// </summary>
        /// <param name="originalFieldValue">Original field value(string).</param>
        /// <returns>Processed field value(double).</returns>
        private static double? processDoubleField(string originalFieldValue)
        {
            double? processedFieldValue = null;
            if (!IsDataNotAvaliable(originalFieldValue))
            {
                double tempNum = 0;
                // double.TryParse uses the current culture's number format.
                if (double.TryParse(originalFieldValue, out tempNum))
                {
                    processedFieldValue = tempNum;
                }
            }
            return processedFieldValue;
        }

        /// <summary>
        /// Process datetime field.
        /// </summary>
        /// <param name="originalFieldValue">Original field value(string).</param>
        /// <returns>Processed field value(datetime).</returns>
        private static DateTime? processDateTimeField(string originalFieldValue)
        {
            originalFieldValue = StringUtil.RemoveQuotes(originalFieldValue);
            if (!IsDataNotAvaliable(originalFieldValue))
            {
                return convertStringToDateTime(originalFieldValue);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Converts string to DateTime object.
        /// </summary>
        /// <param name="dateTimeString">Datatime string.</param>
        /// <returns>DateTime object</returns>
        private static DateTime? convertStringToDateTime(string dateTimeString)
        {
            if (string.IsNullOrEmpty(dateTimeString) || string.IsNullOrEmpty(dateTimeString.Trim()))
            {
                return null;
            }

            DateTime tmpTime = DateTime.MinValue;
            // DateTime.TryParse uses the current culture, so the same text can parse differently
            // on another machine.
            if (DateTime.TryParse(dateTimeString.Trim(), out tmpTime))
            {
                return tmpTime;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Process last trade date field.
        /// </summary>
        /// <param name="originalFieldValue">Original field value(string).</param>
        /// <returns>Processed field value(datetime).</returns>
        private static DateTime? processLastTradeDateField(string originalFieldValue)
        {
            string processedStr = originalFieldValue.Trim();
            processedStr = StringUtil.RemoveQuotes(processedStr);
            if (!IsDataNotAvaliable(processedStr))
            {
                DateTime dateTime = DateTime.Now;// Only return time string without date, So we need to join with a current date string.
                // Example: "4:00pm" becomes today's short date plus " 4:00pm". The date is written
                // and parsed back with the same culture.
                processedStr = dateTime.Date.ToShortDateString() + " " + processedStr;
                return convertStringToDateTime(processedStr);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Check if the data is available.
        /// </summary>
        /// <param name="data">Data to be checked.</param>
        /// <returns>Yes or No.</returns>
        public static bool IsDataNotAvaliable(string data)
        {
            foreach (string notAvailableDataLiteral in notAvailableDataLiterals)
            {
                // The comparison ignores case, so "n/a" matches. data must not be null.
                if (notAvailableDataLiteral.ToUpper() == data.ToUpper())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Not available data literals.
        /// </summary>
        private static string[] notAvailableDataLiterals
        {
            get
            {
                // A new array is built on every access.
                return new string[] { "N/A", };
            }
        }
        #endregion Utilities.
    }
}
