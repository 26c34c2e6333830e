using System;

namespace DataAquisition.Common.Utilities
{
    /// <summary>
    /// String helpers for the downloaded text.
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// Removes the double quotes from a value.
        /// </summary>
        /// <param name="value">The value, quoted or not.</param>
        /// <returns>The value without its quotes.</returns>
        public static string RemoveQuotes(string value)
        {
            return value.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Counts the lines of a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="separator">The character that ends a line.</param>
        /// <param name="ignoreEmptyLines">True to leave out the lines that hold only white space.</param>
        /// <returns>The number of lines.</returns>
        public static int GetLineCount(string text, char separator, bool ignoreEmptyLines)
        {
            int count = 0;
            foreach (string line in text.Split(separator))
            {
                if (!ignoreEmptyLines || line.Trim().Length > 0)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
