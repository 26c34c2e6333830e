/*
 * An xunit collection fixture: one instance serves the test data folder over local HTTP and
 * installs itself as the WebRequest default proxy for every class in the StandIn collection, so
 * downloads reach it instead of the network; Dispose restores the earlier proxy and stops the
 * server.
 */
using System;
using System.IO;
using System.Net;
using Xunit;
using YahooStandIn;

namespace SimpleDownloader.Tests
{
    /// <summary>
    /// Starts the Yahoo stand-in on a free port of 127.0.0.1 and makes it the default web proxy.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        private readonly IWebProxy previousProxy = WebRequest.DefaultWebProxy;
        private readonly StandInServer server;

        public StandInFixture()
        {
            server = new StandInServer(new YahooSite(DataFolder));
            // Port 0 lets the system pick a free port, read back through Port.
            server.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", server.Port);
        }

        public static string DataFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"); }
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = previousProxy;
            server.Stop();
        }
    }

    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
