/*
 * Tests the update-service client and the listSymbol row, which is built either from a
 * DownloadStatus or from a Symbol. The updater test checks the service URL and that serial numbers
 * repeat for the same email and differ between emails. It also checks that logging activity
 * returns an empty message. The row tests check the Yes/No flag texts and when a symbol counts as
 * current.
 */
using System;
using System.Net;
using Managers;
using QuantFramework.Common;
using ToyChart;
using Xunit;

namespace SimpleDownloader.Tests
{
    /// <summary>
    /// Grouped in the "StandIn" collection, as the Yahoo downloader tests are.
    /// </summary>
    [Collection("StandIn")]
    public class UpdaterTests
    {
        [Fact]
        public void SerialNumberAndActivityThroughTheUpdateService()
        {
            var updater = new ToyChart.com.zalrevex.Updater();
            Assert.Equal("http://updates.example/updater.asmx", updater.Url);

            string serial = updater.GetSerialNumber("1.1", "user@example.org");
            Assert.StartsWith("SD-", serial);
            Assert.Equal(serial, updater.GetSerialNumber("1.1", "user@example.org"));
            Assert.NotEqual(serial, updater.GetSerialNumber("1.1", "other@example.org"));

            // an empty message: no newer version
            Assert.Equal("", updater.LogActivity(serial, "1.1"));
        }
    }

    public class ListSymbolTests
    {
        [Fact]
        public void FlagsAndCurrentFromADownloadStatus()
        {
            var status = new DownloadStatus
            {
                Symbol = "AAPL",
                LastDayInHistory = new DateTime(2026, 12, 9),
                LastSuccessfulHistoryDownloadTime = DateTime.Now,
                LastFundamentalDataDownloadStatus = DownloadCompletionStatus.Missing,
                LastDividendDowloadStatus = DownloadCompletionStatus.Success
            };
            var row = new listSymbol(status, "Apple Inc.");
            Assert.Equal("No", row.IsFundamendatalDataExist);
            Assert.Equal("Yes", row.IsHasDividenDataExist);
            // A row built from a status has no start date and gives an empty string.
            Assert.Equal("", row.StartDate);
            Assert.True(row.Current);

            status.LastDividendDowloadStatus = DownloadCompletionStatus.Fail;
            // A last download made yesterday makes the row no longer current, while one made just
            // now counts as current.
            status.LastSuccessfulHistoryDownloadTime = DateTime.Today.AddDays(-1);
            row = new listSymbol(status, "Apple Inc.");
            Assert.Equal("No", row.IsHasDividenDataExist);
            Assert.False(row.Current);
        }

        [Fact]
        public void SymbolIsCurrentWhenItEndsOnTheLastWeekday()
        {
            // Steps back one day from Saturday and two days from Sunday, so on a weekend the
            // expected end date is the Friday before; a Sunday gives the Friday two days earlier.
            DateTime lastWeekday = DateTime.Today.AddDays(DateTime.Today.DayOfWeek == DayOfWeek.Saturday ? -1 : DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? -2 : 0);

            var row = new listSymbol(new Symbol { Name = "MSFT", EndDate = lastWeekday, HasDividenData = true });
            Assert.True(row.Current);
            // The dividend flag follows HasDividenData, and fundamental data not set reads "No".
            Assert.Equal("Yes", row.IsHasDividenDataExist);
            Assert.Equal("No", row.IsFundamendatalDataExist);

            // An end date a week earlier, or no end date at all, does not count as current.
            Assert.False(new listSymbol(new Symbol { Name = "MSFT", EndDate = lastWeekday.AddDays(-7) }).Current);
            Assert.False(new listSymbol(new Symbol { Name = "MSFT" }).Current);
        }
    }
}
