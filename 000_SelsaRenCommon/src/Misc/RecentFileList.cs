/*
 * Keeps recently used file paths, newest first. Adding a path removes any entry with the same
 * path, ignoring case, and inserts the new entry at the front. The RecentFile overload appends
 * entries in stored order. GetArraySortedByPin moves pinned entries ahead, and because the sort is
 * stable each group keeps its recency order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SelsaRen.Common.Misc
{
    /// <summary>
    /// A recently opened file; pinned files stay at the top
    /// </summary>
    public class RecentFile
    {
        public string FilePath { get; set; }

        /// <summary>
        /// Serialized as an XML attribute rather than an element.
        /// </summary>
        [XmlAttribute]
        public bool Pinned { get; set; }

        public DateTime LastUsed { get; set; }
    }

    /// <summary>
    /// The most recently used files, newest first
    /// </summary>
    public class RecentFileList : IEnumerable<RecentFile>
    {
        private readonly List<RecentFile> m_files = new List<RecentFile>();

        public void Add(string filePath)
        {
            Remove(filePath);
            // The new entry starts unpinned even if the removed entry was pinned.
            m_files.Insert(0, new RecentFile { FilePath = filePath, LastUsed = DateTime.Now });
        }

        /// <summary>
        /// Used by the XML serializer
        /// </summary>
        public void Add(RecentFile file)
        {
            m_files.Add(file);
        }

        public void Remove(string filePath)
        {
            // Paths compare ignoring case, so C:\A.txt and c:\a.txt count as the same file.
            m_files.RemoveAll(f => string.Equals(f.FilePath, filePath, StringComparison.OrdinalIgnoreCase));
        }

        public RecentFile[] GetArraySortedByPin()
        {
            return m_files.OrderByDescending(f => f.Pinned).ToArray();
        }

        public IEnumerator<RecentFile> GetEnumerator()
        {
            return m_files.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
