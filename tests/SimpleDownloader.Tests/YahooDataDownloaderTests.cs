/*
 * Exercises YahooDataDownloader's lookups of sectors, industries, companies and indices, along
 * with its quotes, dividends, fundamentals, real-time, rating and symbol-change data, values and
 * metadata. Results are checked against fixed values or against the CSV bar files under the
 * fixture's data folder. The dataLines helper reads those files so that expected bars come from
 * the same source the downloader answers from. The last test goes through
 * PlatformTimeSeriesManager and StockInstrument instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using DataAquisition.DataDownloaders;
using Managers;
using Xunit;

namespace SimpleDownloader.Tests
{
    [Collection("StandIn")]
    public class YahooDataDownloaderTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test method, so every test gets its own
        /// downloader.
        /// </summary>
        private readonly YahooDataDownloader downloader = new YahooDataDownloader();

        private static string[] dataLines(string symbol)
        {
            // Skip(1) drops the header row, leaving one bar per line that starts with its
            // yyyy-MM-dd date and is split on commas by the tests.
            return File.ReadAllLines(Path.Combine(StandInFixture.DataFolder, "bars", symbol + ".csv")).Skip(1).ToArray();
        }

        [Fact]
        public void SectorsIndustriesAndCompanies()
        {
            // The arrays are compared in order, so the downloader's listing order matters as well
            // as its contents.
            Assert.Equal(new[] { "Technology", "Financial" }, downloader.GetAllSectorNames());
            Assert.Equal(new[] { "Personal Computers", "Application Software" }, downloader.GetAllIndustryNamesBySector("Technology"));
            Assert.Equal(new[] { "AAPL", "DELL", "MSFT", "ORCL" }, downloader.GetAllStockSymbolsBySector("Technology"));
            Assert.Equal("Oracle Corporation", downloader.GetCompanyNameByStockSymbol("ORCL"));
            Assert.Equal(new[] { "MSFT" }, downloader.GetStockSymbolsByCompanyName("Microsoft Corporation"));
            // not listed yet, so asked from the server
            Assert.Equal("JPMorgan Chase & Co.", downloader.GetCompanyNameByStockSymbol("JPM"));
        }

        [Fact]
        public void UnknownSectorOrIndustryIsRefused()
        {
            // Unknown sector or industry names throw, while an unknown index below gives an empty
            // list instead.
            Assert.Throws<ApplicationException>(() => downloader.GetAllIndustryNamesBySector("Utilities"));
            Assert.Throws<ApplicationException>(() => downloader.GetAllStockSymbolsByIndustry("Gold"));
        }

        [Fact]
        public void IndicesAndTheirMembers()
        {
            Assert.Equal(new[] { "^DJI", "^IXIC", "^GSPC" }, downloader.GetAllIndexSymbols());
            Assert.Equal("NASDAQ Composite", downloader.GetIndexNameBySymbol("^IXIC"));
            Assert.Equal("^GSPC", downloader.GetIndexSymbolByName("S&P 500 INDEX"));
            Assert.Equal(new[] { "AAPL", "MSFT", "JPM" }, downloader.GetAllStockSymbolsByIndex("^DJI"));
            Assert.Empty(downloader.GetAllStockSymbolsByIndex("^XYZ"));
        }

        [Fact]
        public void HistoricalQuotesOfTheRangeOldestFirst()
        {
            var bars = downloader.GetStockHistoricalEndOfDayQuotes("AAPL", new DateTime(2026, 12, 1), new DateTime(2026, 12, 4));
            // Ordinal comparison works on the leading yyyy-MM-dd text, so the inclusive end day is
            // kept by using the following day as the exclusive bound.
            var expected = dataLines("AAPL").Where(l => string.CompareOrdinal(l, "2026-12-01") >= 0 && string.CompareOrdinal(l, "2026-12-05") < 0).ToArray();
            Assert.Equal(expected.Length, bars.Length);
            for (int i = 0; i < bars.Length; i++)
            {
                // Field 0 is the date, 4 the close and 5 the volume.
                string[] f = expected[i].Split(',');
                Assert.Equal(f[0], bars[i].Time.ToString("yyyy-MM-dd"));
                Assert.Equal(double.Parse(f[4]), bars[i].Close);
                Assert.Equal(uint.Parse(f[5]), bars[i].Volume);
            }
            // With no range given, the index query returns every bar in the file.
            Assert.Equal(dataLines("^DJI").Length, downloader.GetIndexHistoricalEndOfDayQuotes("^DJI").Length);
            // An unknown stock symbol surfaces as a WebException rather than an empty result.
            Assert.Throws<WebException>(() => downloader.GetStockHistoricalEndOfDayQuotes("ZZZZ"));
            // a day without prices is left out, a day without volume kept with none
            var gap = downloader.GetStockHistoricalEndOfDayQuotes("GAP");
            Assert.Equal(new[] { new DateTime(2026, 12, 7), new DateTime(2026, 12, 9) }, gap.Select(b => b.Time));
            // The kept day without volume reads 0.
            Assert.Equal(new[] { 5120334u, 0u }, gap.Select(b => b.Volume));

            var dividends = downloader.GetStockDividendData("MSFT");
            // Dividends come back oldest first.
            Assert.Equal(new[] { new DateTime(2026, 8, 20), new DateTime(2026, 11, 19) }, dividends.Select(d => d.Date.Value));
            Assert.Equal(0.91, dividends[1].DividendValue);
        }

        [Fact]
        public void FundamentalRealTimeAndRatingData()
        {
            var fundamental = downloader.GetStockFundamentalData("AAPL");
            Assert.Equal(6.95, fundamental.Earnings_Per_Share);
            Assert.Equal(14840390000ul, fundamental.Float_Shares);
            Assert.Equal("NasdaqNM", fundamental.Stock_Exchange);
            Assert.Equal(new DateTime(2026, 11, 10), fundamental.Ex_Dividend_Date);
            Assert.Null(fundamental.Notes);

            string[] last = dataLines("AAPL").Last().Split(',');
            var realTime = downloader.GetStockRealTimeData("AAPL");
            Assert.Equal(232.45, realTime.Ask);
            Assert.Equal(double.Parse(last[4]), realTime.Last_Trade_Price_Realtime);
            // The real-time last trade is checked against the close and date of the newest CSV
            // line.
            Assert.Equal(DateTime.Parse(last[0]).Date, realTime.Last_Trade_Time.Value.Date);
            // an empty reply has none of the fields
            Assert.Null(downloader.GetStockRealTimeData(""));

            Assert.Equal(2.1f, downloader.GetStockRatingData("AAPL").Rating);
            // An unknown symbol gives a null rating, while an empty symbol for fundamentals and a
            // null one for ratings throw ArgumentNullException.
            Assert.Null(downloader.GetStockRatingData("ZZZZ"));
            Assert.Throws<ArgumentNullException>(() => downloader.GetStockFundamentalData(""));
            Assert.Throws<ArgumentNullException>(() => downloader.GetStockRatingData(null));
        }

        [Fact]
        public void SymbolChangesAndValues()
        {
            var changes = downloader.GetAllSymbolChangeHistory();
            Assert.Equal(new[] { "ORCLE", "DELLC", "JPMC" }, changes.Select(c => c.OldSymbol));
            Assert.Equal(new DateTime(2026, 11, 2), changes[2].EffectiveDate);

            var sector = downloader.GetSectorValue("Technology");
            Assert.Equal(4210.7, sector.Market_Cap);
            var industry = downloader.GetIndustryValue("Money Center Banks");
            // Compared to six decimal places, so a small floating-point difference still passes.
            Assert.Equal(742.6, industry.Market_Cap.Value, 6);
            Assert.Null(industry.Price_To_Free_Cash_Flow_mrq);

            string[] lines = dataLines("^DJI");
            var index = downloader.GetIndexValue("^DJI");
            Assert.Equal(double.Parse(lines.Last().Split(',')[4]), index.Last_Trade_Price);
            // The previous close is the close of the second-to-last bar.
            Assert.Equal(double.Parse(lines[lines.Length - 2].Split(',')[4]), index.Previous_Close);
        }

        [Fact]
        public void SectorAndIndexMetadata()
        {
            var sectors = downloader.GetSectorMetadata();
            // Each entry is one stock as symbol, company name, industry and sector.
            Assert.Equal(5, sectors.Count);
            Assert.Equal(new[] { "JPM", "JPMorgan Chase & Co.", "Money Center Banks", "Financial" }, sectors.Last());

            var indices = downloader.GetIndexMetadata();
            // Each entry pairs an index symbol and name with one member symbol, so an index
            // appears once per member.
            Assert.Equal(12, indices.Count);
            Assert.Equal(new[] { "^IXIC", "NASDAQ Composite", "DELL" }, indices[4]);
        }

        [Fact]
        public void PlatformTimeSeriesFromTheQuotesHost()
        {
            var aapl = PlatformTimeSeriesManager.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequencyDaily, "AAPL");
            Assert.Equal(dataLines("AAPL").Length, aapl.DataSize);
            Assert.Equal(new DateTime(2026, 12, 9), aapl.EndTime);
            // The lowercase name "dji" without the caret still resolves to the ^DJI data.
            Assert.Equal(dataLines("^DJI").Length, PlatformTimeSeriesManager.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequencyDaily, "dji").DataSize);
            // A symbol with no series on the quotes host gives null.
            Assert.Null(PlatformTimeSeriesManager.GetTimeSeries(DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequencyDaily, "MSFT"));

            var stock = new StockInstrument("AAPL", DateTime.MinValue, DateTime.MaxValue, TimeSeriesFrequencyDaily);
            // The instrument holds one stock data instance per bar of the same series.
            Assert.Equal(aapl.DataSize, stock.StockDataInstances.Length);
        }

        private const QuantFramework.Common.TimeSeriesFrequency TimeSeriesFrequencyDaily = QuantFramework.Common.TimeSeriesFrequency.Daily;
    }
}
