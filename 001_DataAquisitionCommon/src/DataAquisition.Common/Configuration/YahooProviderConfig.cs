/*
 * Loads a flat XML file of named settings once per process and serves each setting as a string or
 * a comma-separated list, plus helpers that fill placeholders in address templates. The first read
 * of Instance builds the single object under a lock from the XML file beside the assembly. Every
 * property and Build method then looks its key up in the dictionary on each call and throws when
 * the key is absent, so a missing setting shows up only when that member is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DataAquisition.Common.Configuration
{
    /// <summary>
    /// Settings of the Yahoo Finance provider: addresses, patterns and format variables,
    /// read from YahooProviderConfig.xml beside this assembly.
    /// </summary>
    public class YahooProviderConfig
    {
        public const string ConfigFileName = "YahooProviderConfig.xml";

        /// <summary>
        /// Guards the lazy creation of instance so concurrent first readers build only one object.
        /// </summary>
        private static readonly Object objLock = new Object();
        private static YahooProviderConfig instance = null;

        private Dictionary<string, string> settings;

        public static YahooProviderConfig Instance
        {
            get
            {
                lock (objLock)
                {
                    // If the constructor throws, for example because the file is missing or
                    // malformed, instance stays null and the next read tries the load again.
                    if (instance == null)
                    {
                        // CodeBase is where the assembly was loaded from, also when a host runs a shadow copy of it
                        string folder = Path.GetDirectoryName(new Uri(typeof(YahooProviderConfig).Assembly.CodeBase).LocalPath);
                        instance = new YahooProviderConfig(Path.Combine(folder, ConfigFileName));
                    }
                    return instance;
                }
            }
        }

        private YahooProviderConfig(string fileName)
        {
            // Each child of the root becomes one entry keyed by its local name, so namespaces and
            // attributes are ignored and the text is trimmed. Two elements with the same name make
            // ToDictionary throw, so each setting may appear only once.
            settings = XDocument.Load(fileName).Root.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value.Trim());
        }

        private string get(string name)
        {
            string value;
            // The error names both the key and the file, so a gap in the configuration points
            // straight at what to add.
            if (!settings.TryGetValue(name, out value))
            {
                throw new InvalidOperationException(string.Format("Setting {0} is missing from {1}.", name, ConfigFileName));
            }
            return value;
        }

        private List<string> getList(string name)
        {
            // Example: " a, b,,c " splits into " a", " b" and "c " (the empty piece between the
            // commas is dropped), which are trimmed to "a", "b" and "c". A piece holding only
            // spaces survives the split and ends up as an empty string after Trim.
            return get(name).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToList();
        }

        public string SectorURL { get { return get("SectorURL"); } }
        public string SectorPattern { get { return get("SectorPattern"); } }
        public string IndustryURL { get { return get("IndustryURL"); } }
        public string IndustryPattern { get { return get("IndustryPattern"); } }
        public string CompanyPattern { get { return get("CompanyPattern"); } }
        public string IndexURL { get { return get("IndexURL"); } }
        public string IndexPattern { get { return get("IndexPattern"); } }
        public string HistoricalQuoteURL { get { return get("HistoricalQuoteURL"); } }
        public string DividendURL { get { return get("DividendURL"); } }
        public string RealTimeQuoteURL { get { return get("RealTimeQuoteURL"); } }
        /// <summary>
        /// Each read splits the setting again and returns a new list, so a caller can change its
        /// copy without affecting later reads.
        /// </summary>
        public List<string> RealTimeQuoteFormatVars { get { return getList("RealTimeQuoteFormatVars"); } }
        public string RealTimeQuoteDelimitor { get { return get("RealTimeQuoteDelimitor"); } }
        public string IndexValueURL { get { return get("IndexValueURL"); } }
        public List<string> IndexValueFormatVars { get { return getList("IndexValueFormatVars"); } }
        public string IndexValueDelimitor { get { return get("IndexValueDelimitor"); } }
        public string StockRatingPattern { get { return get("StockRatingPattern"); } }
        public string SectorValueURL { get { return get("SectorValueURL"); } }
        public string IndustryValueURL { get { return get("IndustryValueURL"); } }
        public string SymbolChangeHistoryPattern { get { return get("SymbolChangeHistoryPattern"); } }
        public string SymbolChangeHistoryNextPagePattern { get { return get("SymbolChangeHistoryNextPagePattern"); } }

        /// <summary>
        /// Address of the company list page of an industry.
        /// </summary>
        public string BuildIndusryCompanyListPageUrl(string industryID)
        {
            // Replace substitutes every occurrence of the placeholder with the raw ID and applies
            // no URL encoding.
            return get("CompanyListURL").Replace("{INDUSTRYID}", industryID);
        }

        /// <summary>
        /// Address of the fundamental data of a stock.
        /// </summary>
        public string BuildStockFundamentalDataUrl(string symbol)
        {
            // The format variables are joined with no separator: a setting "x, y" becomes "xy" in
            // place of {FORMATVARIABLES}.
            return get("FundamentalDataURL").Replace("{SYMBOL}", symbol).Replace("{FORMATVARIABLES}", string.Concat(getList("FundamentalDataFormatVars")));
        }

        /// <summary>
        /// Address of the analyst rating page of a stock.
        /// </summary>
        public string BuildStockRatingUrl(string symbol)
        {
            return get("StockRatingURL").Replace("{SYMBOL}", symbol);
        }

        /// <summary>
        /// Address of a next page of the symbol change history.
        /// </summary>
        public string BuildSymbolChangeHistoryNextPageUrl(string nextPageUrl)
        {
            // The whole next-page address is inserted as given, with no encoding.
            return get("SymbolChangeHistoryNextPageURL").Replace("{NEXTPAGEURL}", nextPageUrl);
        }
    }
}
