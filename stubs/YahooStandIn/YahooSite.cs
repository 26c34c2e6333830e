// Stand-in for Yahoo Finance, www.nasdaq.com and www.quotes-host.example (and the router to the update service stand-in): every answer is computed from the
// csv files of the data folder and from the request (symbols, date ranges, format variables, pages).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace YahooStandIn
{
    public class SiteAnswer
    {
        public int Status;
        public string ContentType;
        public string Text;

        public static SiteAnswer Ok(string text, string contentType)
        {
            return new SiteAnswer { Status = 200, ContentType = contentType, Text = text };
        }

        public static SiteAnswer NotFound()
        {
            return new SiteAnswer { Status = 404, ContentType = "text/html", Text = "<html><body>Not Found</body></html>" };
        }
    }

    public class YahooSite
    {
        private const int indexMembersPageSize = 50;
        private const int symbolChangesPageSize = 25;
        private static readonly string[] valueColumns = { "OneDayChange", "MarketCap", "PE", "ROE", "DivYield", "DebtToEquity", "PriceToBook", "NetProfitMargin", "PriceToFreeCashFlow" };
        private static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

        private readonly string dataFolder;
        private readonly List<Dictionary<string, string>> sectors, industries, companies, indices, members, dividends, changes;

        public YahooSite(string dataFolder)
        {
            this.dataFolder = dataFolder;
            sectors = readTable("sectors.csv");
            industries = readTable("industries.csv");
            companies = readTable("companies.csv");
            indices = readTable("indices.csv");
            members = readTable("members.csv");
            dividends = readTable("dividends.csv");
            changes = readTable("changes.csv");
        }

        private List<Dictionary<string, string>> readTable(string fileName)
        {
            string[] lines = File.ReadAllLines(Path.Combine(dataFolder, fileName)).Where(l => l.Trim().Length > 0).ToArray();
            string[] header = lines[0].Split(',');
            return lines.Skip(1).Select(l => l.Split(',').Select((v, i) => new { v, i }).ToDictionary(x => header[x.i], x => x.v)).ToList();
        }

        private static Dictionary<string, string> find(List<Dictionary<string, string>> table, string column, string value)
        {
            return table.FirstOrDefault(r => string.Equals(r[column], value, StringComparison.OrdinalIgnoreCase));
        }

        public SiteAnswer Answer(Uri url, string body)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(url.Query);
            string path = url.AbsolutePath;
            switch (url.Host.ToLowerInvariant())
            {
                case "biz.yahoo.com":
                    return bizPage(path);
                case "finance.yahoo.com":
                    if (path == "/indices")
                        return indexPage(query["e"]);
                    if (path == "/q/ao")
                        return ratingPage(query["s"]);
                    break;
                case "ichart.finance.yahoo.com":
                    if (path == "/table.csv")
                        return historicalTable(query);
                    break;
                case "download.finance.yahoo.com":
                    if (path == "/d/quotes.csv")
                        return quotes(query);
                    break;
                case "www.nasdaq.com":
                    if (path == "/asp/symbolchangehistory.asp")
                        return symbolChanges(query);
                    break;
                case "www.quotes-host.example":
                    return quotesHostFile(path);
                case "updates.example":
                    return UpdateService.Answer(path, body);
            }
            return SiteAnswer.NotFound();
        }

        #region biz.yahoo.com: sectors, industries, companies and their values

        private SiteAnswer bizPage(string path)
        {
            Match match = Regex.Match(path, @"^/p/(?<csv>csv/)?(?<id>s_|\d+)conameu\.(html|csv)$");
            if (!match.Success)
                return SiteAnswer.NotFound();
            string id = match.Groups["id"].Value;
            bool isCsv = match.Groups["csv"].Success;

            if (id == "s_")
                return isCsv ? valuesCsv(sectors) : linkPage(sectors.Select(s => link(s["Id"], s["Name"])));

            Dictionary<string, string> sector = find(sectors, "Id", id);
            if (sector != null)
            {
                var sectorIndustries = industries.Where(i => i["SectorId"] == id).ToList();
                return isCsv ? valuesCsv(sectorIndustries) : linkPage(sectorIndustries.Select(i => link(i["Id"], i["Name"])));
            }
            if (!isCsv && find(industries, "Id", id) != null)
            {
                return linkPage(companies.Where(c => c["IndustryId"] == id).Select(c => string.Format(
                    "<a href=\"http://biz.yahoo.com/p/{0}/{1}.html\"><font face=arial size=-1>{2}</font></a> (<a href=\"http://finance.yahoo.com/q?s={1}\">{3}</a>)",
                    c["Symbol"].Substring(0, 1).ToLowerInvariant(), c["Symbol"].ToLowerInvariant(), c["Name"], c["Symbol"])));
            }
            return SiteAnswer.NotFound();
        }

        private static string link(string id, string name)
        {
            return string.Format("<a href=\"{0}conameu.html\"><font face=arial size=-1>{1}</font></a>", id, name);
        }

        private static SiteAnswer linkPage(IEnumerable<string> cells)
        {
            StringBuilder page = new StringBuilder("<html><body><table>\n");
            foreach (string cell in cells)
                page.Append("<tr><td>").Append(cell).Append("</td></tr>\n");
            return SiteAnswer.Ok(page.Append("</table></body></html>\n").ToString(), "text/html");
        }

        private static SiteAnswer valuesCsv(IEnumerable<Dictionary<string, string>> rows)
        {
            StringBuilder csv = new StringBuilder("Name,1-Day Price Chg %,Market Cap,P/E,ROE %,Div. Yield %,Long-Term Debt to Equity,Price to Book Value,Net Profit Margin (mrq),Price to Free Cash Flow (mrq)\n");
            foreach (var row in rows)
                csv.Append('"').Append(row["Name"]).Append('"').Append(',').Append(string.Join(",", valueColumns.Select(c => row[c]))).Append('\n');
            return SiteAnswer.Ok(csv.ToString(), "text/csv");
        }

        #endregion

        #region finance.yahoo.com: index lists and analyst ratings

        private SiteAnswer indexPage(string category)
        {
            StringBuilder page = new StringBuilder("<html><body><table>\n");
            foreach (var index in indices.Where(i => i["Category"] == category))
                page.AppendFormat("<tr><td class=\"first\"><b><a href=\"/q?s={0}\">{0}</a></b></td><td class=\"second name\">{1}</td></tr>\n", index["Symbol"], index["Name"]);
            return SiteAnswer.Ok(page.Append("</table></body></html>\n").ToString(), "text/html");
        }

        private SiteAnswer ratingPage(string symbol)
        {
            Dictionary<string, string> company = find(companies, "Symbol", symbol ?? "");
            string content = company == null
                ? "<p>There is no Analyst Opinion data available for " + HttpUtility.HtmlEncode(symbol) + ".</p>"
                : "<table><tr><td class=\"yfnc_tablehead1\" width=\"74%\">Mean Recommendation (this week):</td><td class=\"yfnc_tabledata1\">" + company["Rating"] + "</td></tr></table>";
            return SiteAnswer.Ok("<html><body>" + content + "</body></html>\n", "text/html");
        }

        #endregion

        #region ichart.finance.yahoo.com: historical quotes and dividends

        private class DailyBar
        {
            public DateTime Date;
            public double Open, High, Low, Close, AdjClose;
            public long Volume;
            public string Line;
        }

        /// <summary>
        /// The bars file of a symbol, or null when the data has none.
        /// </summary>
        private string barsFile(string symbol)
        {
            string file = Path.Combine(dataFolder, "bars", symbol + ".csv");
            return Path.GetFileName(symbol) == symbol && File.Exists(file) ? file : null;
        }

        private List<DailyBar> barsOf(string symbol)
        {
            string file = barsFile(symbol);
            if (file == null)
                return null;
            // a field "N/A" in the data (a day without that value) is served as it stands
            Func<string, double> value = v => v == "N/A" ? double.NaN : double.Parse(v, invariant);
            return File.ReadAllLines(file).Skip(1).Where(l => l.Trim().Length > 0).Select(l =>
            {
                string[] f = l.Split(',');
                return new DailyBar
                {
                    Date = DateTime.ParseExact(f[0], "yyyy-MM-dd", invariant),
                    Open = value(f[1]),
                    High = value(f[2]),
                    Low = value(f[3]),
                    Close = value(f[4]),
                    Volume = (long)value(f[5]),
                    AdjClose = value(f[6]),
                    Line = l
                };
            }).OrderBy(b => b.Date).ToList();
        }

        private SiteAnswer historicalTable(NameValueCollection query)
        {
            string symbol = query["s"] ?? "";
            List<DailyBar> bars = barsOf(symbol);
            if (bars == null)
                return SiteAnswer.NotFound();
            DateTime start = new DateTime(int.Parse(query["c"]), int.Parse(query["a"]) + 1, int.Parse(query["b"]));
            DateTime end = new DateTime(int.Parse(query["f"]), int.Parse(query["d"]) + 1, int.Parse(query["e"]));

            StringBuilder csv = new StringBuilder();
            if (query["g"] == "v")
            {
                csv.Append("Date,Dividends\n");
                foreach (var dividend in dividends.Where(d => d["Symbol"] == symbol).OrderByDescending(d => d["Date"]))
                {
                    DateTime date = DateTime.ParseExact(dividend["Date"], "yyyy-MM-dd", invariant);
                    if (date >= start && date <= end)
                        csv.Append(dividend["Date"]).Append(',').Append(dividend["Dividend"]).Append('\n');
                }
            }
            else
            {
                csv.Append("Date,Open,High,Low,Close,Volume,Adj Close\n");
                foreach (DailyBar bar in bars.Where(b => b.Date >= start && b.Date <= end).Reverse())
                    csv.Append(bar.Line).Append('\n');
            }
            return SiteAnswer.Ok(csv.ToString(), "text/csv");
        }

        #endregion

        #region download.finance.yahoo.com: quote fields and index members

        private SiteAnswer quotes(NameValueCollection query)
        {
            string symbols = query["s"] ?? "";
            string format = query["f"] ?? "";
            if (symbols.StartsWith("@"))
                return indexMembers(symbols.Substring(1), int.Parse(query["h"] ?? "0"));

            StringBuilder csv = new StringBuilder();
            foreach (string symbol in symbols.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // a quote is worked out from the days that have all their values
                List<DailyBar> bars = barsOf(symbol)?.Where(b => !b.Line.Contains("N/A")).ToList();
                if (format.Length == 0)
                {
                    // no format variable: the name alone
                    csv.Append(field(symbol, "n", bars));
                    continue;
                }
                csv.Append(string.Join(",", Regex.Matches(format, "[a-z][0-9]?").Cast<Match>().Select(m => field(symbol, m.Value, bars)))).Append("\r\n");
            }
            return SiteAnswer.Ok(csv.ToString(), "text/csv");
        }

        private SiteAnswer indexMembers(string indexSymbol, int first)
        {
            if (find(indices, "Symbol", indexSymbol) == null)
                return SiteAnswer.Ok("\"@" + indexSymbol + "\"\r\n", "text/csv");
            StringBuilder csv = new StringBuilder();
            foreach (var member in members.Where(m => m["IndexSymbol"] == indexSymbol).Skip(first).Take(indexMembersPageSize))
                csv.Append('"').Append(member["StockSymbol"]).Append("\"\r\n");
            return SiteAnswer.Ok(csv.ToString(), "text/csv");
        }

        private static string quoted(string value)
        {
            return "\"" + value + "\"";
        }

        private static string number(double value)
        {
            return value.ToString("0.##", invariant);
        }

        /// <summary>
        /// The value of one Yahoo format variable for a symbol with its bars; N/A where the data has none.
        /// </summary>
        private string field(string symbol, string tag, List<DailyBar> bars)
        {
            Dictionary<string, string> company = find(companies, "Symbol", symbol);
            Dictionary<string, string> index = find(indices, "Symbol", symbol);
            DailyBar last = bars == null ? null : bars[bars.Count - 1];
            Func<string, string> column = c => company == null ? "N/A" : company[c];

            switch (tag)
            {
                case "s": return quoted(symbol);
                case "n": return quoted(company != null ? company["Name"] : index != null ? index["Name"] : "N/A");
                case "d1": return quoted(last == null ? "N/A" : last.Date.ToString("M/d/yyyy", invariant));
                // t1 is answered with the fixed time 4:00pm for any symbol that has bars, where
                // Yahoo's t1 gives the time of the last trade.
                case "t1": return quoted(last == null ? "N/A" : "4:00pm");
                // k1 likewise pairs the latest close with that fixed 4:00pm, not with the time of
                // the last trade.
                case "k1": return quoted(last == null ? "N/A - N/A" : number(last.Close) + " - 4:00pm");
                case "a": case "b2": return column("Ask");
                case "b": case "b3": return column("Bid");
                case "a5": return column("AskSize");
                case "b6": return column("BidSize");
                case "k3": return column("LastTradeSize");
                case "d": return column("DividendPerShare");
                case "e": return column("EPS");
                case "e7": return column("EPSCurrentYear");
                case "e9": return column("EPSNextQuarter");
                case "e8": return column("EPSNextYear");
                case "j4": return column("EBITDA");
                case "p6": return column("PriceBook");
                case "p5": return column("PriceSales");
                case "r5": return column("PEG");
                case "s7": return column("ShortRatio");
                case "t8": return column("TargetPrice");
                case "i": return quoted(column("MoreInfo"));
                case "x": return quoted(column("Exchange"));
                case "f6": return company == null ? "N/A" : long.Parse(company["FloatShares"], invariant).ToString("N0", invariant);
                case "q":
                    var paid = dividends.Where(d => d["Symbol"] == symbol).Select(d => DateTime.ParseExact(d["Date"], "yyyy-MM-dd", invariant)).ToList();
                    return quoted(paid.Count == 0 ? "N/A" : paid.Max().ToString("M/d/yyyy", invariant));
            }
            if (last == null)
                return "N/A";
            switch (tag)
            {
                case "l1": return number(last.Close);
                case "o": return number(last.Open);
                case "g": return number(last.Low);
                case "h": return number(last.High);
                case "p": return bars.Count < 2 ? "N/A" : number(bars[bars.Count - 2].Close);
                // j and k, the 52-week low and high among Yahoo's format variables, are taken here
                // over every day of the file that has all its values, however many weeks that
                // spans, not over the last 52 weeks.
                case "j": return number(bars.Min(b => b.Low));
                case "k": return number(bars.Max(b => b.High));
                case "a2": return ((long)bars.Average(b => b.Volume)).ToString(invariant);
            }
            return "N/A";
        }

        #endregion

        #region www.nasdaq.com and www.quotes-host.example

        private SiteAnswer symbolChanges(NameValueCollection query)
        {
            int page = int.Parse(query["skip"] ?? "0");
            var rows = changes.OrderBy(c => DateTime.ParseExact(c["EffectiveDate"], "M/d/yyyy", invariant)).ToList();
            if (query["Descending"] == "Y")
                rows.Reverse();
            StringBuilder html = new StringBuilder("<html><body><table>\n");
            foreach (var row in rows.Skip(page * symbolChangesPageSize).Take(symbolChangesPageSize))
                html.AppendFormat("<tr><td class=\"body2\">{0}</td><td class=\"body2\">{1}</td><td class=\"body2\">{2}</td></tr>\n", row["OldSymbol"], row["NewSymbol"], row["EffectiveDate"]);
            return SiteAnswer.Ok(html.Append("</table></body></html>\n").ToString(), "text/html");
        }

        private SiteAnswer quotesHostFile(string path)
        {
            Match match = Regex.Match(path, @"^/(?<name>[A-Za-z]+)\.csv$");
            if (!match.Success)
                return SiteAnswer.NotFound();
            string name = match.Groups["name"].Value.ToUpperInvariant();
            string file = barsFile(name) ?? barsFile("^" + name);
            if (file == null)
                return SiteAnswer.NotFound();
            return SiteAnswer.Ok(File.ReadAllText(file), "text/csv");
        }

        #endregion
    }
}
