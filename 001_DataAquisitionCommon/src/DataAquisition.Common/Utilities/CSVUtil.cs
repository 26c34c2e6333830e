using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DataAquisition.Common.Utilities
{
    /// <summary>
    /// Reads the csv files of a folder as tables: "SELECT * FROM [file.csv]".
    /// </summary>
    public class CSVUtil : DatabaseUtil
    {
        private const string dataSourceKey = "Data Source";
        private const string headerKey = "HDR";

        public CSVUtil(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Builds the connection string for the folder of a csv file.
        /// </summary>
        /// <param name="csvFilePath">Path of the csv file.</param>
        /// <param name="hasHeader">True when the first line holds the column names.</param>
        /// <returns>The connection string.</returns>
        public static string GetConnectionString(string csvFilePath, bool hasHeader)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder[dataSourceKey] = Path.GetDirectoryName(Path.GetFullPath(csvFilePath));
            builder[headerKey] = hasHeader ? "Yes" : "No";
            return builder.ConnectionString;
        }

        /// <summary>
        /// Reads every row of the file named in the query's FROM clause.
        /// </summary>
        /// <param name="sql">The query, "SELECT * FROM file.csv" or "SELECT * FROM [file.csv]".</param>
        /// <returns>A reader whose columns are read by name or by index.</returns>
        public override IDataReader ExecSQLReader(string sql)
        {
            Match match = Regex.Match(sql, @"\bFROM\s+(\[(?<file>[^\]]+)\]|(?<file>\S+))", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ArgumentException("The query names no file: " + sql, "sql");
            }

            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString;
            string filePath = Path.Combine((string)builder[dataSourceKey], match.Groups["file"].Value);
            bool hasHeader = !builder.ContainsKey(headerKey) || string.Equals((string)builder[headerKey], "Yes", StringComparison.OrdinalIgnoreCase);

            DataTable table = new DataTable(Path.GetFileName(filePath));
            using (StreamReader reader = new StreamReader(filePath))
            {
                string line;
                bool isFirstLine = true;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    List<string> fields = SplitLine(line);
                    if (isFirstLine)
                    {
                        for (int i = 0; i < fields.Count; i++)
                        {
                            table.Columns.Add(hasHeader ? fields[i].Trim() : "F" + (i + 1));
                        }
                        isFirstLine = false;
                        if (hasHeader)
                        {
                            continue;
                        }
                    }
                    while (table.Columns.Count < fields.Count)
                    {
                        table.Columns.Add("F" + (table.Columns.Count + 1));
                    }
                    table.Rows.Add(fields.ToArray());
                }
            }
            return table.CreateDataReader();
        }

        /// <summary>
        /// Splits a csv line into its fields; a quoted field may hold commas and doubled quotes.
        /// </summary>
        private static List<string> SplitLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (inQuotes)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        inQuotes = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    inQuotes = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
