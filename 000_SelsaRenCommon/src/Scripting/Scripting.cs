using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace SelsaRen.Common.Scripting
{
    /// <summary>
    /// What a loaded database structure offers
    /// </summary>
    public interface IScripting
    {
        List<SqlTable> Tables { get; }

        List<SqlView> Views { get; }
    }

    /// <summary>
    /// SQL script files to read a database structure from
    /// </summary>
    public class MetadataSource
    {
        public MetadataSource(string[] files)
        {
            Files = files;
        }

        public string[] Files { get; private set; }

        /// <summary>
        /// Raised for each statement of the scripts that cannot be read
        /// </summary>
        public event Action<string> OnParseError;

        internal void RaiseParseError(string error)
        {
            OnParseError?.Invoke(error);
        }
    }

    /// <summary>
    /// Loads a database structure (tables, columns, keys, checks, triggers, views) as the Load options ask
    /// </summary>
    public class Scripting : IScripting
    {
        private MetadataSource m_source;
        private SqlConnection m_connection;

        public Scripting()
        {
            FormatProvider = new FormatProvider();
            Tables = new List<SqlTable>();
            Views = new List<SqlView>();
            Databases = new List<SqlDatabase>();
        }

        public FormatProvider FormatProvider { get; private set; }

        public List<SqlTable> Tables { get; private set; }

        public List<SqlView> Views { get; private set; }

        public List<SqlDatabase> Databases { get; private set; }

        /// <summary>
        /// The database loaded
        /// </summary>
        public SqlDatabase Description
        {
            get { return Databases.FirstOrDefault(); }
        }

        /// <summary>
        /// Progress text while Reload runs
        /// </summary>
        public event Action<string> OnIncrementProgress;

        /// <summary>
        /// Reads the structure from script files: the USE in force at the first table names the database, else the first file's name
        /// </summary>
        public void Init(MetadataSource source)
        {
            m_source = source;
        }

        /// <summary>
        /// Reads the schema of the connection's database
        /// </summary>
        public void Init(SqlConnection connection)
        {
            m_connection = connection;
        }

        public void Reload()
        {
            var load = FormatProvider.Options.Load;
            SqlDatabase db;
            ScriptReader reader;
            Dictionary<string, long> rows = null;
            if (m_connection != null)
            {
                db = new SqlDatabase { Name = m_connection.Database, ServerName = m_connection.DataSource };
                reader = new ScriptReader(db, FormatProvider, error => { });
                OnIncrementProgress?.Invoke(db.Name);
                bool open = m_connection.State == ConnectionState.Open;
                if (!open)
                    m_connection.Open();
                try
                {
                    reader.Read(LiveSchema.Script(m_connection, out rows));
                }
                finally
                {
                    if (!open)
                        m_connection.Close();
                }
            }
            else
            {
                db = new SqlDatabase
                {
                    Name = Path.GetFileNameWithoutExtension(m_source.Files.FirstOrDefault() ?? string.Empty),
                    ServerName = "(script)"
                };
                reader = new ScriptReader(db, FormatProvider, m_source.RaiseParseError);
                foreach (string file in m_source.Files)
                {
                    OnIncrementProgress?.Invoke(file);
                    reader.Read(File.ReadAllText(file));
                }
            }
            foreach (SqlTable table in rows == null ? new List<SqlTable>() : reader.Tables)
            {
                long count;
                if (rows.TryGetValue(table.Owner + "." + table.Name, out count))
                    table.RowCount = count;
            }
            Databases.Clear();
            Databases.Add(db);
            Tables = load[SqlObjClass.Table] || load[SqlObjClass.Tables] ? reader.Tables : new List<SqlTable>();
            Views = load[SqlObjClass.View] ? reader.Views : new List<SqlView>();
        }
    }
}
