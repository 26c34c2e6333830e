/*
 * Loads daily price bars from CSV data into a TimeSeries. GetTimeSeries maps two recognised
 * identifiers to fixed web addresses and passes them to InitHistoricalQuotesFromCSVFile. That
 * method reads over HTTP or from a local path, turns each row into a Bar, and records the earliest
 * and latest dates as the series bounds.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using QuantFramework.Common;

namespace Managers
{
	public class PlatformTimeSeriesManager
	{
        public static TimeSeries<Bar> GetTimeSeries( DateTime start, DateTime end, TimeSeriesFrequency frequency, string identifier )
        {
            // Matching is case-insensitive through ToUpper, so lowercase identifiers select the
            // same source; any other identifier returns null.
            if ( identifier.ToUpper() == "AAPL" )
            {
                string strServerURL = "http://www.quotes-host.example/aapl.csv";
                return InitHistoricalQuotesFromCSVFile( strServerURL );
            }
            if (identifier.ToUpper() == "DJI")
            {
                string strServerURL = "http://www.quotes-host.example/dji.csv";
                return InitHistoricalQuotesFromCSVFile(strServerURL);
            }

            return null;

        }

        public static TimeSeries<Bar> InitHistoricalQuotesFromCSVFile( string strFileName )
        {
            TimeSeries<Bar> timeSeries = new TimeSeries<Bar>();

            WebResponse webResponse = null;
            Stream responseStream = null;            
            StreamReader reader = null;
            string line = null;
            // Starting from the extreme values lets the first parsed date set both bounds; if no
            // row parses, they stay MaxValue and MinValue.
            DateTime startTime = DateTime.MaxValue;
            DateTime endTime = DateTime.MinValue;

            try
            {
                // A name beginning with http in any letter case is fetched over the web; anything
                // else is opened as a file path.
                if ( strFileName.ToLower().StartsWith( "http" ) )
                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create( strFileName );

                    webResponse = httpWebRequest.GetResponse();

                    responseStream = webResponse.GetResponseStream();

                    reader = new StreamReader( responseStream );                    
                }
                else
                {
                    reader = new StreamReader( strFileName );
                }
                while ( ( line = reader.ReadLine() ) != null )
                {
                    Bar bar = new Bar();
                    // Commas and spaces both separate fields and empty entries are dropped, so a
                    // row needs date, open, high, low, close and volume.
                    string[] words = line.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries );
                    // parse only valid daily bars

                    if ( words.Count() >= 6 )
                    {
                        //decide whether ymd format or mdy format
                        string[] dates = words[0].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                        // A date that splits into three parts on neither slash nor dash, such as a
                        // header's Date column, skips the row.
                        if (dates.Count() != 3) {
                            dates = words[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                            if (dates.Count() != 3)
                                continue;
                        }

                        int p1 = Convert.ToInt32(dates[0]);
                        int p2 = Convert.ToInt32(dates[1]);
                        int p3 = Convert.ToInt32(dates[2]);
                        
                        //mdy format will make month > 12 impossible
                        DateTime d;
                        // A first part above 12 cannot be a month, so it is read as
                        // year-month-day: 2010-03-15 gives 15 March 2010, while 03/15/2010 starts
                        // with 3 and is read as month-day-year.
                        if (p1 > 12) {
                            d = new DateTime(p1, p2, p3); 
                        }
                        else {
                            d = new DateTime(p3, p1, p2);  
                        }
                        
                        if ( d < startTime )
                        {
                            startTime = d;
                        }
                        if ( d > endTime )
                        {
                            endTime = d;
                        }

                        bar.Time = d;
                        // Fields 1 to 4 are open, high, low and close; volume is then stored in
                        // thousands, rounded to nearest, so 1,234,567 shares becomes 1235.
                        bar.Open = Convert.ToDouble( words[1] );
                        bar.High = Convert.ToDouble( words[2] );
                        bar.Low = Convert.ToDouble( words[3] );
                        bar.Close = Convert.ToDouble( words[4] );
                        // record volume in units of 1000 shares
                        bar.Volume = Convert.ToUInt32( Convert.ToDouble( words[5] ) / 1000.0 );
                        // A seventh field, when present, is taken as the adjusted close; otherwise
                        // Adj_Close keeps the Bar's default.
                        if ( words.Count() >= 7 )
                        {
                            bar.Adj_Close = Convert.ToDouble( words[6] );
                        }

                        timeSeries.DataArray.Add( bar );
                    }
                }

                timeSeries.StartTime = startTime;
                timeSeries.EndTime = endTime;
                timeSeries.Frequency = TimeSeriesFrequency.Daily;

            }
            catch ( IOException )
            {
                // Only IOException becomes a null result; parse errors such as a non-numeric field
                // propagate after the finally block closes the streams.
                timeSeries = null;
            }
            finally
            {
                if ( reader != null )
                {
                    reader.Close();
                }
                if ( responseStream != null )
                {
                    responseStream.Close();
                }
                if ( webResponse != null )
                {
                    webResponse.Close();
                }
            }

            return timeSeries;
        }
	}
}
