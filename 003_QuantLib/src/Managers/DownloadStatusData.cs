/*
 * Keeps an in-memory table of DownloadStatus records keyed by trimmed, upper-cased symbol, with
 * every read and write of that table done under one lock, and can fill the table from a text file
 * or write it back one record per line. Update and Get pass records through Copy on the way in and
 * on the way out. The file-name constructor reads every line through DownloadStatus.Parse and
 * Update, and remembers the path so Persist rewrites that same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuantFramework.Common;

namespace Managers
{
    public class DownloadStatusData : IDownloadStatusDataAccessObject
    {                
        #region Member Variables
        /// <summary>
        /// Shared by Update, Get, SaveToFile and Count, so loading, lookups, saving and counting
        /// cannot interleave on the dictionary.
        /// </summary>
        private readonly object m_Lock = new object();
        /// <summary>
        /// Keys come from FormatSymbol, so " msft " and "MSFT" land on one entry and the later
        /// Update replaces the earlier record.
        /// </summary>
        private Dictionary<string, DownloadStatus> m_StatusDictionary;
        private string statusFileName = string.Empty;
        #endregion 

        #region Properties
        public string StatusFileName
        {
            set { statusFileName = value; }
            get { return statusFileName; }
        }
        #endregion
                        
        public DownloadStatusData()
        {
            m_StatusDictionary = new Dictionary<string, DownloadStatus>();
        }

        public DownloadStatusData(string fileName)
        {
            m_StatusDictionary = new Dictionary<string, DownloadStatus>();
            LoadFile(fileName);
        }

        #region IDownloadStatusDataAccessObject implementation

        /// <summary>
        /// update (or insert) a DownloadStatus object into the status store
        /// </summary>
        /// <param name="Status"></param>
        public void Update(DownloadStatus status)
        {            
                if (status == null)
                {
                    throw new ArgumentNullException("status");
                }

                // Formatting runs before the lock is taken; a null Symbol fails inside Trim here.
                string formattedSymbol = FormatSymbol(status.Symbol);
                lock (m_Lock)
                {
                    if (m_StatusDictionary.ContainsKey(formattedSymbol))
                    {
                        /// update
                        m_StatusDictionary[formattedSymbol] = status.Copy();
                    }
                    else
                    {
                        /// insert
                        m_StatusDictionary.Add(formattedSymbol, status.Copy());
                    }
                }            
        }        

        /// <summary>
        /// Trims surrounding whitespace and then upper-cases with the current culture, so " spy\t"
        /// becomes "SPY".
        /// </summary>
        private static string FormatSymbol(string symbol)
        {
            return symbol.Trim().ToUpper();

        }

        /// <summary>
        /// returns NULL if no record exists
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public DownloadStatus Get(string symbol)
        {
            string formattedSymbol = FormatSymbol(symbol);
            lock (m_Lock)
            {
                if (m_StatusDictionary.ContainsKey(formattedSymbol))
                {
                    DownloadStatus value = m_StatusDictionary[FormatSymbol(symbol)].Copy();
                    return value;
                }
                else
                {
                    // An unknown symbol returns null rather than throwing, so callers must check
                    // the result.
                    return null;
                }
            }           
        }

        /// <summary>
        /// Will erase any data already in the file
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveToFile(string fileName)
        {
            // Passing false truncates the file as soon as the writer opens, before the lock is
            // taken.
            using (StreamWriter writer = new StreamWriter(fileName, false))
            {
                lock (m_Lock)
                {
                    foreach (KeyValuePair<string, DownloadStatus> kvPair in m_StatusDictionary)
                    {
                        // WriteLine(object) writes each record's ToString text, and LoadFile reads
                        // these lines back through DownloadStatus.Parse, one record per line;
                        // lines come out in dictionary enumeration order.
                        writer.WriteLine(kvPair.Value);
                    }
                }
            }
        }
        
        private void LoadFile(string fileName)
        {
            // A missing file is treated as an error rather than as an empty store.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            // The path is stored before any line is read, so Persist writes back to this file.
            statusFileName = fileName;

            using (StreamReader reader = new StreamReader(fileName))
            {
                string line;
                while((line = reader.ReadLine()) != null)
                {
                    // If a symbol appears on several lines, the last of them wins because Update
                    // replaces the existing entry.
                    Update(DownloadStatus.Parse(line));
                }
            }
        }

        public int Count
        {
            get
            {
                lock (m_Lock)
                {
                    return m_StatusDictionary.Count;
                }
            }
        }

        /// <summary>
        /// Uses the path from LoadFile or from the StatusFileName setter; with the parameterless
        /// constructor that path stays empty until it is set.
        /// </summary>
        public void Persist()
        {
            SaveToFile(statusFileName);
        }

        #endregion

	}
}
