/*
 * Supplies column values by reading them from a SQL Server table or view, or from the values
 * another table's generator has produced when no connection is set. Connection details are saved
 * and restored as XML through CurrentSession, whose setter rebuilds the SqlConnection.
 * FillSrcValues calls GetTableData, which quotes the column and object names, runs a SELECT,
 * passes each row through the overridable ReadElement and stops at the generator's count. GetValue
 * then converts each raw item to T. The typed subclasses at the end override ReadElement or
 * GetValue where a database type needs special conversion, and read failures are turned into an
 * empty result.
 */
using SelsaRen.Common.UI;
using SelsaRen.DataGenerator.Generators.DataSource;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// T is the value type handed out by the generator, while rows read from the database are kept
    /// as plain objects in srcValues until GetValue converts them.
    /// </summary>
    [Serializable]
    public abstract class BaseTableGenerator<T> : BaseDataSourceGenerator<T, object>, ITableGenerator
    {
        /// <summary>
        /// Set default value
        /// </summary>
        protected T defaultValue;

        #region instance members
        /// <summary>
        /// Backing field for AliasName; when it is null or empty the getter shows a placeholder
        /// instead.
        /// </summary>
        string aliasName;

        protected List<Table> m_tableList = null;

        protected List<View> m_viewList = null;

        protected bool m_dirtyConnection = false;

        /// <summary>
        /// When this is null, GetTableData does not query the server but takes values from a
        /// dependent table's generator.
        /// </summary>
        protected SqlConnection connection = null;

        /// <summary>
        /// Used when Source is Table, and also to find the dependent table when there is no
        /// connection, in which case brackets are stripped before matching.
        /// </summary>
        protected string tableName;

        protected string viewName;

        /// <summary>
        /// Dotted, possibly bracketed name; without a connection GetTableData uses only the part
        /// after the first dot, so it must contain at least one dot in that case.
        /// </summary>
        protected string columnName;

        protected string serverName;

        protected string dbName;

        protected string authentication;

        protected string user;

        protected string password;

        protected bool rememberPassword;
        #endregion

        #region public members
        /// <summary>
        /// Gets or sets SQL Server connection
        /// </summary>
        /// <returns>SQL Server connection</returns>
        [XmlIgnore]
        public SqlConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                // Notifies only on a real change, so assigning the same reference again raises no
                // event; the other notifying setters follow the same rule.
                if (connection != value)
                {
                    connection = value;
                    RaisePropertyChanged("Connection");
                }
            }
        }

        /// <summary>
        /// Gets or sets table names
        /// </summary>
        /// <returns>Table names</returns>
        [XmlIgnore]
        public List<string> TableNames { get; set; }

        /// <summary>
        /// Gets or sets view names
        /// </summary>
        /// <returns>View names</returns>
        [XmlIgnore]
        public List<string> ViewNames { get; set; }

        /// <summary>
        /// Gets or sets table name
        /// </summary>
        /// <returns>Table name</returns>
        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                if (tableName != value)
                {
                    tableName = value;
                    RaisePropertyChanged("TableName");
                }
            }
        }

        /// <summary>
        /// Gets or sets view name
        /// </summary>
        /// <returns>View name</returns>
        public string ViewName
        {
            get
            {
                return viewName;
            }
            set
            {
                if (viewName != value)
                {
                    viewName = value;
                    RaisePropertyChanged("ViewName");
                }
            }
        }

        /// <summary>
        /// Gets or sets column name
        /// </summary>
        /// <returns>Column name</returns>
        public string ColumnName
        {
            get
            {
                return columnName;
            }
            set
            {
                if (columnName != value)
                {
                    columnName = value;
                    RaisePropertyChanged("ColumnName");
                }
            }
        }

        /// <summary>
        /// Gets or sets alias name
        /// </summary>
        /// <returns>Alias name</returns>
        public string AliasName
        {
            get
            {
                // Display placeholder: callers reading AliasName never get null, though the field
                // itself may still hold null or empty.
                if (string.IsNullOrEmpty(aliasName))
                    return "Choose alias";
                return aliasName;
            }
            set
            {
                if (aliasName != value)
                {
                    aliasName = value;
                    RaisePropertyChanged("AliasName");
                }
            }
        }

        /// <summary>
        /// Gets or sets table list
        /// </summary>
        /// <returns>Table list</returns>
        [XmlArray]
        public List<Table> Tables
        {
            get
            {
                return m_tableList;
            }
            set
            {
                if (m_tableList != value)
                {
                    m_tableList = value;
                    RaisePropertyChanged("Tables");
                }
            }
        }

        /// <summary>
        /// Chooses whether GetTableData queries tableName or viewName, and which label ToString
        /// returns.
        /// </summary>
        public SourceType Source { get; set; }

        /// <summary>
        /// Gets or sets view list
        /// </summary>
        /// <returns>View list</returns>
        [XmlIgnore]
        public List<View> Views
        {
            get
            {
                return m_viewList;
            }
            set
            {
                // Unlike Tables, this setter raises no change notification.
                m_viewList = value;
            }
        }

        public bool DirtyConnection
        {
            get
            {
                return m_dirtyConnection;
            }
            set
            {
                m_dirtyConnection = value;
            }
        }

        /// <summary>
        /// Gets or sets server name
        /// </summary>
        /// <returns>Server name</returns>
        public string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                if (serverName != value)
                {
                    serverName = value;
                    RaisePropertyChanged("ServerName");
                }
            }
        }

        /// <summary>
        /// Gets or sets database name
        /// </summary>
        /// <returns>Database name</returns>
        public string DatabaseName
        {
            get
            {
                return dbName;
            }
            set
            {
                if (dbName != value)
                {
                    dbName = value;
                    RaisePropertyChanged("DatabaseName");
                }
            }
        }

        /// <summary>
        /// Gets or sets authentication type
        /// </summary>
        /// <returns>Authentication type</returns>
        public string Authentication
        {
            get
            {
                return authentication;
            }
            set
            {
                if (authentication != value)
                {
                    authentication = value;
                    RaisePropertyChanged("Authentication");
                }
            }
        }

        /// <summary>
        /// Gets or sets user name
        /// </summary>
        /// <returns>User name</returns>
        public string User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
            }
        }

        /// <summary>
        /// Gets or sets password
        /// </summary>
        /// <returns>Password</returns>
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        /// <summary>
        /// Gets or sets remembering a password
        /// </summary>
        public bool RememberPassword
        {
            get
            {
                return rememberPassword;
            }
            set
            {
                rememberPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets connection type
        /// </summary>
        /// <returns>Connection type</returns>
        public ConnectionType ConnectionType { get; set; }

        string m_session;
        /// <summary>
        /// Reading builds XML from the live connection, and writing rebuilds the connection from
        /// that XML; since Connection is XmlIgnore, this is the member that carries connection
        /// details through serialization.
        /// </summary>
        public string CurrentSession
        {
            get
            {
                // No connection gives an empty string, which the setter below treats as "keep no
                // connection".
                if (connection == null)
                    return string.Empty;

                SqlCredential credential = connection.Credential;

                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connection.ConnectionString);

                // The session counts as trusted only when no SqlCredential is attached and the
                // connection string asks for integrated security.
                bool isTrusted = credential == null && builder.IntegratedSecurity;

                string userId = builder.UserID;
                string password = builder.Password;
                
                // An attached SqlCredential takes precedence over the user and password in the
                // connection string; NetworkCredential turns its SecureString password into plain
                // text.
                if (credential != null)
                {
                    userId = credential.UserId;
                    password = new System.Net.NetworkCredential(string.Empty, credential.Password).Password;
                }

                SelsaRen.Common.Db.CurrentSession session = new SelsaRen.Common.Db.
                    CurrentSession(connection.DataSource, connection.Database,
                    isTrusted, userId, password);

                m_session = session.AsXml;
                return m_session;
            }
            set
            {
                // a generator saved without a connection keeps none
                if (string.IsNullOrEmpty(value))
                    return;
                SelsaRen.Common.Db.CurrentSession session = new SelsaRen.Common.Db.CurrentSession();
                session.AsXml = value;

                // Assigned through the Connection property, so the change event fires for the
                // rebuilt connection.
                Connection = new SqlConnection(session.ConnectionString);
                m_session = value;
            }
        }

        /// <summary>
        /// Reads a element from row depending on the type of that element
        /// </summary>
        /// <param name="reader">Sql Server data reader</param>
        /// <returns>New element from database</returns>
        protected virtual object ReadElement(SqlDataReader reader)
        {
            // Returns the first column of the current row unchanged; DBNull stays DBNull, so
            // GetValue can map it to defaultValue.
            return reader[0];
        }

        /// <summary>
        /// Wraps one part of an object name in brackets
        /// </summary>
        private static string QuoteIdentifier(string part)
        {
            // Outer brackets are removed and "]]" is unescaped before re-escaping, so already
            // bracketed input is not wrapped twice: " [a]]b] " becomes "a]b", then "[a]]b]", and a
            // plain "Orders" becomes "[Orders]".
            string name = part.Trim();
            if (name.Length > 1 && name.StartsWith("[") && name.EndsWith("]"))
                name = name.Substring(1, name.Length - 2).Replace("]]", "]");
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Wraps every part of a multi-part object name in brackets
        /// </summary>
        private static string QuoteMultipartName(string name)
        {
            // Null passes through. Every dot is a separator, so "dbo.Orders" becomes
            // "[dbo].[Orders]", and a dot inside a bracketed part is split as well.
            if (name == null)
                return null;

            StringBuilder sb = new StringBuilder();
            foreach (string part in name.Split('.'))
            {
                if (sb.Length > 0) sb.Append(".");
                sb.Append(QuoteIdentifier(part));
            }
            return sb.ToString();
        }

        /// <returns>Returnes array of objects</returns>
        internal object[] GetTableData()
        {
            // Each handled failure path returns an empty array, never null, so FillSrcValues
            // always gets an array.
            try
            {
                List<object> srcList = new List<object>();
                if (this.connection != null)
                {
                    // The connection is opened only when needed and is left open after the read.
                    if (connection.State != System.Data.ConnectionState.Open)
                        connection.Open();
                    SqlCommand command = connection.CreateCommand();

                    StringBuilder sb = new StringBuilder();
                    // Quotes the column part by part in the same way as QuoteMultipartName, e.g.
                    // "Orders.Id" becomes "[Orders].[Id]".
                    foreach (string item in columnName.Split('.'))
                    {
                        if (sb.Length > 0) sb.Append(".");
                        sb.Append(QuoteIdentifier(item));
                    }

                    // Selects one column with no filter or ordering, so values arrive in the order
                    // the server returns them.
                    command.CommandText = string.Format("SELECT {0} FROM {1}", sb.ToString(), QuoteMultipartName(this.Source == SourceType.Table ? tableName : viewName));

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // If ReadElement throws, the row is still added as null, so one entry
                            // is kept per row read.
                            object item = null;
                            try
                            {
                                item = ReadElement(reader);
                            }
                            catch (Exception)
                            {
                            }

                            srcList.Add(item);

                            // The equality test means a count of 0 or less never matches, and then
                            // every row is read; with count 5, reading stops after the fifth row.
                            if (srcList.Count
                                == this.count)
                                break;
                        }
                        reader.Close();
                    }
                }
                else
                {
                    // Data from dependent table
                    Table table = ForeignKeyHelper.Tables.FirstOrDefault<Table>(t => t.ToString().CompareTo(this.tableName.Replace("[", "").Replace("]", "")) == 0);

                    // An unknown dependent table gives an empty result rather than an error.
                    if (table == null)
                        return new object[0];

                    // Takes the second dotted part with its brackets removed, e.g. "Orders.[Id]"
                    // gives "Id".
                    string columnname = this.columnName.Split('.')[1].Replace("[", "").Replace("]", "");

                    // Passes -1 to GetGeneratedData and drains the whole enumerator. If no column
                    // matches, FirstOrDefault yields null and the NullReferenceException handler
                    // below returns an empty array.
                    IEnumerator itor = table.Generator.Columns.FirstOrDefault(c => { return c.ToString().CompareTo(columnname) == 0; }).Generator.GetGeneratedData(-1);
                    while (itor.MoveNext())
                        srcList.Add(itor.Current);
                }
                return srcList.ToArray();
            }
            catch (System.TimeoutException tex)
            {
                // Timeouts are shown to the user in a message box.
                MetroMessages.Exception(tex);
                return new object[0];
            }
            catch (SqlException ex)
            {
                // SQL errors such as a wrong object name are only logged as warnings, and no
                // dialog is shown.
                Log.d(string.Format("Failed to generate data in GetTableData. Please check table/view/column name (include schema name and brackets)! Exception: {0}", ex), LogLevel.Warning);

                return new object[0];
            }
            catch (NullReferenceException)
            {                
                // Covers null names and a missing dependent column; the result is silently empty.
                return new object[0];
            }
            catch (Exception)
            {
                // Any other failure shows a fixed warning dialog and returns an empty array.
                MetroMessages.Warning("Database is currently in use\r\n\r\nPlease close all connections and try again", MessageBoxButtons.OK);
                return new object[0];
            }
            
        }

        /// <summary>
        /// Passes Seed to StaticValues.ShuffleArray; the array is passed by ref, so the callee may
        /// reorder it or replace it.
        /// </summary>
        protected virtual void ShuffleList(ref object[] list)
        {
            StaticValues.ShuffleArray<object>(ref list, Seed);
        }
        #endregion

        /// <summary>
        /// Each fill runs GetTableData again, re-querying the server or re-reading the dependent
        /// generator.
        /// </summary>
        protected override void FillSrcValues()
        {
            srcValues = GetTableData();
        }

        protected override T GetValue(object item)
        {
            // DBNull rows become defaultValue instead of being converted.
            if (item != DBNull.Value)
            {
                // With no selected column on either this generator or the project, the item is
                // unboxed directly, so its runtime type must be exactly T, or T's underlying type
                // when T is nullable.
                if (DataGeneratorProject.SelectedColumn == null && SelectedColumn == null) return (T)item;

                // Takes over the project's selected column once and keeps it for later calls.
                if (SelectedColumn == null) SelectedColumn = DataGeneratorProject.SelectedColumn;

                return DataSource.Parsing.Do<T>(SelectedColumn, item);
            }
            return defaultValue;
        }

        /// <summary>
        /// Uses reflection, so the generator must expose public Loop and Shuffle properties;
        /// otherwise GetProperty returns null and the SetValue call throws.
        /// </summary>
        public override void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique)
        {
            base.SetValuesFromParent(generator, table, isNullable, isDbUnique);

            // Loop is copied from the table only for columns that are not unique in the database,
            // while Shuffle is copied in every case.
            if (!isDbUnique)
                generator.GetType().GetProperty("Loop").SetValue(generator, table.Loop);

            generator.GetType().GetProperty("Shuffle").SetValue(generator, table.Shuffle);
        }

        public override string ToString()
        {
            // Any other Source value falls through to an empty string.
            switch (Source)
            {
                case SourceType.Table:
                    return "SQL table";

                case SourceType.View:
                    return "SQL view";
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Empty subclasses like this one only fix T for a SQL type and keep the base ReadElement and
    /// GetValue.
    /// </summary>
    [Serializable]
    public class VarBinaryTableGenerator : BaseTableGenerator<byte[]>
    {
    }

    [Serializable]
    public class VarCharTableGenerator : BaseTableGenerator<string>
    {
    }

    [Serializable]
    public class DateTimeTableGenerator : BaseTableGenerator<DateTime?>
    {
    }

    [Serializable]
    public class TimeTableGenerator : BaseTableGenerator<TimeSpan>
    {
    }

    [Serializable]
    public class TimeStampTableGenerator : BaseTableGenerator<byte[]>
    {
        /// <summary>
        /// Byte arrays longer than 8 bytes are cut to their first 8, so a 10-byte value keeps bytes
        /// 0 to 7; shorter arrays pass unchanged.
        /// </summary>
        protected override byte[] GetValue(object item)
        {
            if (item != DBNull.Value)
            {
                byte[] ba = (byte[])item;

                if (ba.Length > 8)
                {
                    byte[] baNew = new byte[8];
                    Array.Copy(ba, baNew, 8);
                    ba = baNew;
                }

                return ba;
            }
            return defaultValue;
        }
    }

    [Serializable]
    public class BigIntTableGenerator : BaseTableGenerator<long>
    {
    }

    [Serializable]
    public class BitTableGenerator : BaseTableGenerator<bool>
    {
    }

    [Serializable]
    public class FloatTableGenerator : BaseTableGenerator<double>
    {
    }

    [Serializable]
    public class IntTableGenerator : BaseTableGenerator<int>
    {
    }

    [Serializable]
    public class MoneyTableGenerator : BaseTableGenerator<double>
    {
        static double minValue = -922337203685477.5808;
        static double maxValue = 922337203685477.5807;

        protected override double GetValue(object item)
        {
            if (item != DBNull.Value)
            {
                // The item must be a boxed decimal; after conversion to double, values outside
                // minValue and maxValue are clamped to the nearer bound.
                double value = (double)((decimal)item);

                if (value > maxValue) value = maxValue;
                if (value < minValue) value = minValue;

                return value;
            }
            return defaultValue;
        }
    }

    [Serializable]
    public class RealTableGenerator : BaseTableGenerator<float>
    {
    }

    [Serializable]
    public class SmallIntTableGenerator : BaseTableGenerator<short>
    {
    }

    [Serializable]
    public class SmallMoneyTableGenerator : BaseTableGenerator<float>
    {
        static float minValue = -214748.3648f;
        static float maxValue = 214748.3647f;

        protected override float GetValue(object item)
        {
            if (item != DBNull.Value)
            {
                // Same clamping as the money generator, but in float: a decimal 300000 is read and
                // returned as maxValue.
                float value = (float)((decimal)item);

                if (value > maxValue) value = maxValue;
                if (value < minValue) value = minValue;

                return value;
            }
            return defaultValue;
        }
    }

    [Serializable]
    public class TinyIntTableGenerator : BaseTableGenerator<byte>
    {
        protected override byte GetValue(object item)
        {
            if (item != DBNull.Value)
            {
                // Accepts a boxed short as well as a byte; the short is narrowed with an unchecked
                // cast, so 300 becomes 44 (300 − 256).
                if (item is short)
                {
                    return (byte)(short)item;
                }
                return (byte)item;
            }
            return defaultValue;
        }
    }

    [Serializable]
    public class GeographyTableGenerator : BaseTableGenerator<Microsoft.SqlServer.Types.SqlGeography>
    {
        protected override object ReadElement(SqlDataReader reader)
        {
            // Rebuilds the value from the column's raw bytes through its binary Read; if this
            // throws, GetTableData stores the row as null.
            var item = new Microsoft.SqlServer.Types.SqlGeography();
            item.Read(new System.IO.BinaryReader(reader.GetSqlBytes(0).Stream));
            return item;
        }
    }

    [Serializable]
    public class GeometryTableGenerator : BaseTableGenerator<Microsoft.SqlServer.Types.SqlGeometry>
    {
        protected override object ReadElement(SqlDataReader reader)
        {
            var item = new Microsoft.SqlServer.Types.SqlGeometry();
            item.Read(new System.IO.BinaryReader(reader.GetSqlBytes(0).Stream));
            return item;
        }
    }

    [Serializable]
    public class HierarchyIdTableGenerator : BaseTableGenerator<Microsoft.SqlServer.Types.SqlHierarchyId>
    {
        protected override object ReadElement(SqlDataReader reader)
        {
            var item = new Microsoft.SqlServer.Types.SqlHierarchyId();
            item.Read(new System.IO.BinaryReader(reader.GetSqlBytes(0).Stream));
            return item;
        }
    }

    [Serializable]
    public class SqlVariantTableGenerator : BaseTableGenerator<object>
    {
    }

    [Serializable]
    public class UniqueIdentifierTableGenerator : BaseTableGenerator<Guid>
    {
    }

    [Serializable]
    public class XmlTableGenerator : BaseTableGenerator<XmlDocument>
    {
        protected override XmlDocument GetValue(object item)
        {
            if (item != DBNull.Value)
            {
                var xd = new XmlDocument();
                // A null XmlResolver stops LoadXml from fetching external DTDs or entities; the
                // item must be a string, or the cast throws.
                xd.XmlResolver = null;
                xd.LoadXml((string)item);
                return xd;
            }
            return defaultValue;
        }
    }
}
