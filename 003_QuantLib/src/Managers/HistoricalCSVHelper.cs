/*
 * Reads a historical CSV's first and last dates without loading the whole file.
 * GetFirstAndLastLines scans forward byte by byte to the first data line after the header and
 * backward from the end to the last nonblank line. The GetStartEndDates overloads chain into the
 * five-argument one, which parses the second comma field of each line. The non-nullable overload
 * throws when either date is missing, while the nullable ones return null instead.
 */
using System;
using System.Text;
using System.IO;

namespace Managers
{
    public class HistoricalCSVHelper
    {
        public static void GetStartEndDates(string fileName, out DateTime startDate, out DateTime endDate)
        {
            string firstLine;
            string lastLine;
            DateTime? start = null;
            DateTime? end = null;
            GetStartEndDates(fileName, out start, out end, out firstLine, out lastLine);
            if (start == null || end == null)
            {
                // The message includes both raw lines so a bad file can be diagnosed.
                throw new InvalidOperationException(string.Format("Can't get start or end date of the historical file {0}, first line: {1}, last line: {2}", fileName,firstLine,lastLine));
            }
            startDate = start.Value;
            endDate = end.Value;
        }

        public static void GetStartEndDates(string fileName, out DateTime? startDate, out DateTime? endDate)
        {
            string firstLine;
            string lastLine;
            GetStartEndDates(fileName, out startDate, out endDate, out firstLine, out lastLine);
        }

        public static void GetStartEndDates(string fileName, out DateTime? startDate, out DateTime? endDate, out string firstLine, out string lastLine)
        {
            GetFirstAndLastLines(fileName, true, out firstLine, out lastLine);
            // An empty file, or one with no line break in the bytes checked, gives null dates
            // instead of an exception.
            if (string.IsNullOrEmpty(firstLine) || string.IsNullOrEmpty(lastLine))
            {
                startDate = null;
                endDate = null;
                return;
            }
            string[] bits = firstLine.Split(new char[] { ',' });
            string[] bits2 = lastLine.Split(new char[] { ',' });
            try
            {
                // Substring drops the first and last character of the field, the surrounding
                // quotes, so "d" in quotes becomes d. Only FormatException is caught, so a line
                // with fewer than two fields throws.
                startDate = (DateTime.Parse(bits[1].Substring(1, bits[1].Length - 2)));
                endDate = (DateTime.Parse(bits2[1].Substring(1, bits2[1].Length - 2)));
            }
            catch (FormatException)
            {
                startDate = null;
                endDate = null;
            }
        }

        private static void GetFirstAndLastLines(string fileName, bool hasHeader, out string firstLine, out string lastLine)
        {
            // A newline is one ASCII byte, so newLineByteCount is 1 and fileStreamLength equals
            // the file's byte length.
            string lineEnd = "\n";
            long lastPosition = 0;
            ASCIIEncoding encoding = new ASCIIEncoding();
            int newLineByteCount = encoding.GetByteCount(lineEnd);
            byte[] lineBytes = new byte[newLineByteCount];
            // FileShare.ReadWrite lets the file be opened while another process still has it open
            // for writing.
            using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long fileStreamLength = fileStream.Length / newLineByteCount; //number of possible lines
                //go forward until the first line (usually skip first line, since it's the header)
                int headerOffsetValue = hasHeader ? 1 : 0;
                long linesIdx = 0;
                firstLine = string.Empty;
                lastPosition = 0;
                // For "H\nA\nB\n", the newline at byte 1 ends the header "H\n", which is
                // discarded. The next newline ends "A\n", which is kept, with its newline. The
                // final byte is never read in this loop.
                for (long i = newLineByteCount; i < fileStreamLength; i += newLineByteCount)
                {
                    fileStream.Read(lineBytes, 0, lineBytes.Length);
                    if (encoding.GetString(lineBytes) == lineEnd)
                    {
                        byte[] firstBytes = new byte[fileStream.Position - lastPosition];
                        fileStream.Seek(lastPosition, SeekOrigin.Begin);
                        fileStream.Read(firstBytes, 0, firstBytes.Length);
                        firstLine = encoding.GetString(firstBytes);
                        lastPosition = fileStream.Position;
                        linesIdx++;
                        if (linesIdx > headerOffsetValue)
                        {
                            break;
                        }
                        else
                        {
                            firstLine = string.Empty;
                        }
                    }
                }
                lastPosition = fileStreamLength;
                //go backwards until first newline character is found --> last line
                lastLine = string.Empty;
                // Walking back in the same file, the newline at byte 5 gives an empty slice, which
                // is skipped. The newline at byte 3 gives "B\n" from byte 4 to the end, which is
                // nonblank and so becomes the last line.
                for (long i = newLineByteCount; i < fileStreamLength; i += newLineByteCount)
                {
                    fileStream.Seek(-i, SeekOrigin.End);
                    fileStream.Read(lineBytes, 0, lineBytes.Length);
                    if (encoding.GetString(lineBytes) == lineEnd)
                    {
                        byte[] lastBytes = new byte[lastPosition - fileStream.Position];
                        lastPosition = fileStream.Position;
                        fileStream.Read(lastBytes, 0, lastBytes.Length);
                        lastLine = encoding.GetString(lastBytes);
                        if (lastLine.Trim() != string.Empty)
                        {
                            break;
                        }
                    }
                }
                // For "H\nA\n" the forward scan stops before the data line's newline, so the first
                // line is taken from the last line and both dates come from the same row.
                if (firstLine == string.Empty && lastLine != string.Empty)
                {
                    firstLine = lastLine;
                }
            }
        }
    }
}
