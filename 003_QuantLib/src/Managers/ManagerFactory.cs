/*
 * Maps a PlatForm value to an ITimeSeriesManager. Only FileSystem yields an instance, built with
 * two empty strings and a null argument, while SqlServer and any other value throw.
 */
using System;

namespace Managers
{
    public enum PlatForm
    {
        FileSystem = 0,
        SqlServer = 1,
    }

    public enum ClientStockCollections
    {
        SP500 = 0,
        R3000 = 1,
        All = 2,
        None = 3,
        Error = 4
    }
    
	public class ManagerFactory
    {
        public static ITimeSeriesManager CreateTimeSeriesManager(PlatForm platForm)
        {
            switch (platForm)
            {
                case PlatForm.FileSystem:
                    return new FileSystemTimeSeriesManager("", "", null);
                case PlatForm.SqlServer:
                    throw new NotImplementedException("SqlServer");
                default:
                    // Reached by values cast from integers outside the enum, such as (PlatForm)5.
                    throw new InvalidOperationException(string.Format("PlatForm type {0} is not supported", platForm));
            }
        }
	}
}
