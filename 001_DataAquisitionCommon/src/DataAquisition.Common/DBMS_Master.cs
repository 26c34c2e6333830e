/*
 * Enumerates three database engines: SQL Server, Oracle and MySQL.
 */
namespace DataAquisition.Common
{
    public enum DBMSType
    {
        SQLServer, Oracle, MySQL
    }
}
