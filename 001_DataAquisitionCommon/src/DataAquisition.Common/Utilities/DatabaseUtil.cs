using System.Data;

namespace DataAquisition.Common.Utilities
{
    /// <summary>
    /// Runs queries against a data source named by a connection string.
    /// </summary>
    public abstract class DatabaseUtil
    {
        private string connectionString;

        protected DatabaseUtil(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// The connection string of the data source.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
        }

        /// <summary>
        /// Runs a query and returns a reader over its rows.
        /// </summary>
        /// <param name="sql">The query.</param>
        /// <returns>The reader; the caller closes it.</returns>
        public abstract IDataReader ExecSQLReader(string sql);
    }
}
