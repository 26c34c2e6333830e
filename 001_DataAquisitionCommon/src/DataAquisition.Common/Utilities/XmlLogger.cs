/*
 * Appends timestamped log entries as child elements of a single root Log element in an XML file.
 * One lock serialises Start, Stop, every write and the Started check. Start creates the file and
 * writes the opening root tag. Each public Write method funnels into write, which drops the entry
 * silently unless the logger is started. Stop writes the closing root tag and closes the file, so
 * the document is well formed only after Stop.
 */
using System;
using System.Globalization;
using System.Xml;

namespace DataAquisition.Common.Utilities
{
    /// <summary>
    /// Writes log entries, one element each with its time, into an XML file.
    /// Safe to share between threads; entries are written while the logger is started.
    /// </summary>
    public class XmlLogger
    {
        /// <summary>
        /// The writer's existence is the started state, so every access to writer goes through this
        /// lock.
        /// </summary>
        private readonly object lockObject = new object();
        private string fileName;
        private XmlWriter writer;

        public XmlLogger(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// True between Start and Stop.
        /// </summary>
        public bool Started
        {
            get
            {
                lock (lockObject)
                {
                    return writer != null;
                }
            }
        }

        /// <summary>
        /// Creates the log file, replacing an earlier one, and starts writing.
        /// </summary>
        public void Start()
        {
            lock (lockObject)
            {
                // A second Start while running is ignored, so the open file is kept rather than
                // recreated.
                if (writer != null)
                {
                    return;
                }
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                writer = XmlWriter.Create(fileName, settings);
                writer.WriteStartElement("Log");
                // Flushing here puts the opening root tag on disk before any entry is written.
                writer.Flush();
            }
        }

        /// <summary>
        /// Closes the log file.
        /// </summary>
        public void Stop()
        {
            lock (lockObject)
            {
                if (writer == null)
                {
                    return;
                }
                // Closing the root element before the writer completes the document.
                writer.WriteEndElement();
                writer.Close();
                // Clearing the writer makes later writes no-ops. A later Start recreates the file
                // and replaces what was logged before.
                writer = null;
            }
        }

        public void WriteInfo(string message)
        {
            write("Info", null, message, null, null);
        }

        public void WriteWarning(string message, string category)
        {
            write("Warning", category, message, null, null);
        }

        public void WriteNoData(string message, string category)
        {
            write("NoData", category, message, null, null);
        }

        public void WriteException(string message, Exception ex)
        {
            write("Exception", null, message, ex, null);
        }

        public void WriteException(string message, string category, Exception ex)
        {
            write("Exception", category, message, ex, null);
        }

        public void WriteTimeInfo(string name, string category, double milliseconds)
        {
            write("TimeInfo", category, name, null, milliseconds);
        }

        private void write(string level, string category, string message, Exception ex, double? milliseconds)
        {
            lock (lockObject)
            {
                // Entries written before Start or after Stop are dropped without an exception.
                if (writer == null)
                {
                    return;
                }
                writer.WriteStartElement(level);
                // The round-trip "o" format keeps the local time with its offset and fractional
                // seconds, in a form that parses back exactly.
                writer.WriteAttributeString("Time", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
                if (category != null)
                {
                    writer.WriteAttributeString("Category", category);
                }
                if (milliseconds.HasValue)
                {
                    // The invariant culture writes 12.5 as "12.5" under any locale, never "12,5".
                    writer.WriteAttributeString("Milliseconds", milliseconds.Value.ToString(CultureInfo.InvariantCulture));
                }
                writer.WriteElementString("Message", message);
                if (ex != null)
                {
                    writer.WriteElementString("Exception", ex.ToString());
                }
                writer.WriteEndElement();
                // Flushing after each entry puts it on disk even if the process ends before Stop,
                // though the root element is then left unclosed.
                writer.Flush();
            }
        }
    }
}
