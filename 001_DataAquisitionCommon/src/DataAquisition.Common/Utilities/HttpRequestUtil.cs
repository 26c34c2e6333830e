using System;
using System.IO;
using System.Net;

namespace DataAquisition.Common.Utilities
{
    /// <summary>
    /// Downloads web pages and files over HTTP, through the default proxy.
    /// </summary>
    public class HttpRequestUtil
    {
        /// <summary>
        /// Downloads the text of a web page.
        /// </summary>
        /// <param name="url">Address of the page.</param>
        /// <returns>The text of the response.</returns>
        public static string GetWebPageSource(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Downloads a web page into a new local csv file.
        /// </summary>
        /// <param name="url">Address of the page.</param>
        /// <returns>Path of the csv file; the caller deletes it.</returns>
        public static string GetWebPageSourceFile(string url)
        {
            string filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(filePath, GetWebPageSource(url));
            return filePath;
        }
    }
}
