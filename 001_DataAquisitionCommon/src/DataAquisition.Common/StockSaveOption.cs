/*
 * Names two targets for saving stock data: a database or the file system.
 */
namespace DataAquisition.Common
{
    public enum StockDataSaveOption
    {
        Database, FileSystem 
    }
}
