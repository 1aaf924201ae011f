/*
 * Turns the files of a folder into column values. Reset lists the matching files and sorts them,
 * FillValues reads them in that order, and each subclass's GetGeneratedObject makes a value from a
 * file's bytes. GetGeneratedDataWithoutNulls records the count, calls Reset, and hands FillValues
 * and Reset to a CachedEnumerator. With Loop the files repeat until Count values are given;
 * without it each file gives at most one value.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using SelsaRen.DataGenerator.Enumerators;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// One value a file of a folder: the file's bytes turned into a value by GetGeneratedObject
    /// </summary>
    [Serializable]
    public abstract class BaseDirectoryGenerator : BaseGenerator, IDirectoryGenerator
    {
        private string m_directoryPath;
        private string m_filePattern = "*.*";
        private bool m_includeSubfolder;
        private bool m_loop = true;
        /// <summary>
        /// Sorted paths from the last Reset, which FillValues indexes modulo their length.
        /// </summary>
        private string[] m_files;
        /// <summary>
        /// Values given since the last Reset; FillValues adds each batch, and it decides which file
        /// is next.
        /// </summary>
        private int m_generated;
        /// <summary>
        /// Copied from count when generation starts, because GetGeneratedData restores count in its
        /// finally block once the enumerator exists.
        /// </summary>
        [NonSerialized]
        private int m_count;

        public string DirectoryPath
        {
            get { return m_directoryPath; }
            set
            {
                if (m_directoryPath != value)
                {
                    m_directoryPath = value;
                    RaisePropertyChanged("DirectoryPath");
                }
            }
        }

        public string FilePattern
        {
            get { return m_filePattern; }
            set
            {
                if (m_filePattern != value)
                {
                    m_filePattern = value;
                    RaisePropertyChanged("FilePattern");
                }
            }
        }

        public bool IncludeSubfolder
        {
            get { return m_includeSubfolder; }
            set
            {
                if (m_includeSubfolder != value)
                {
                    m_includeSubfolder = value;
                    RaisePropertyChanged("IncludeSubfolder");
                }
            }
        }

        public bool Loop
        {
            get { return m_loop; }
            set
            {
                if (m_loop != value)
                {
                    m_loop = value;
                    RaisePropertyChanged("Loop");
                }
            }
        }

        /// <summary>
        /// A file held more than the column takes and was cut
        /// </summary>
        public bool IsOutOfBounds { get; set; }

        public abstract object GetGeneratedObject(byte[] data);

        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            m_count = count;
            Reset();
            return new CachedEnumerator<object>(FillValues, Reset);
        }

        private void Reset()
        {
            m_generated = 0;
            IsOutOfBounds = false;
            // An empty pattern falls back to "*.*". Ordinal sorting keeps the file order the same
            // from run to run, whatever the order the file system returns.
            m_files = Directory.GetFiles(DirectoryPath, string.IsNullOrEmpty(FilePattern) ? "*.*" : FilePattern,
                IncludeSubfolder ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        private int FillValues(object[] values)
        {
            // With Count 5 and 3 files, Loop gives left = 5 and reads files 0,1,2,0,1. Without
            // Loop it gives min(5,3) = 3. With no files, left is 0 - m_generated either way, so
            // the modulo below never divides by zero.
            int left = (m_loop && m_files.Length > 0 ? m_count : Math.Min(m_count, m_files.Length)) - m_generated;
            int n = Math.Max(0, Math.Min(values.Length, left));
            for (int i = 0; i < n; i++)
                values[i] = GetGeneratedObject(File.ReadAllBytes(m_files[(m_generated + i) % m_files.Length]));
            m_generated += n;
            // GetGeneratedData sets ActualCount to 0 before it asks for the enumerator, so this
            // totals the run.
            ActualCount += n;
            return n;
        }

        public override string ToString()
        {
            return "Directory";
        }
    }

    [Serializable]
    public class ImageDirectoryGenerator : BaseDirectoryGenerator
    {
        /// <summary>
        /// The file's bytes are the value, unchanged.
        /// </summary>
        public override object GetGeneratedObject(byte[] data)
        {
            return data;
        }
    }

    [Serializable]
    public class SqlVariantDirectoryGenerator : BaseDirectoryGenerator
    {
        public override object GetGeneratedObject(byte[] data)
        {
            return data;
        }
    }

    /// <summary>
    /// Each file an XML document
    /// </summary>
    [Serializable]
    public class XmlDirectoryGenerator : BaseDirectoryGenerator
    {
        public override object GetGeneratedObject(byte[] data)
        {
            // Load throws if a file is not well-formed XML.
            var document = new XmlDocument();
            using (var stream = new MemoryStream(data))
                document.Load(stream);
            return document;
        }
    }
}
