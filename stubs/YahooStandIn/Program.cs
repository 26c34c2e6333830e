// Stand-in for the servers Simple Downloader talks to and that cannot be had here (Yahoo Finance's
// pages and CSV services, www.nasdaq.com, www.quotes-host.example). Not the real services: a small
// HTTP proxy on 127.0.0.1 that answers their addresses from the data folder beside it.
using System;
using System.IO;
using System.Threading;

namespace YahooStandIn
{
    public class Program
    {
        /// <summary>
        /// Usage: mono YahooStandIn.exe PORT [DATAFOLDER]
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono YahooStandIn.exe PORT [DATAFOLDER]");
                Environment.Exit(2);
            }
            string dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            StandInServer server = new StandInServer(new YahooSite(dataFolder));
            server.Start(int.Parse(args[0]));
            Console.WriteLine("Stand-in listening on 127.0.0.1:{0}; set http_proxy=http://127.0.0.1:{0}", server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
