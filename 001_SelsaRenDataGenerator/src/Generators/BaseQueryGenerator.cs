/*
 * Supplies a column's values by running a SQL query on a SQL Server connection and keeping the
 * first column of its result. GetQueryData runs Query, or the text of the file QueryFile names,
 * opens the connection when it is not open, collects at most count values and passes them through
 * ProcessShuffle. FillSrcValues stores that array in srcValues, and GetValue turns each item into
 * T. A query that throws a SqlException sets HasWarning, is logged and rethrown; a new Query text
 * clears the flag. The subclasses add no members and only fix T for each SQL Server type.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.Generators.DataSource;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Values from the first column of a query's result (Query, or the text of QueryFile)
    /// </summary>
    [Serializable]
    public abstract class BaseQueryGenerator<T> : BaseDataSourceGenerator<T, object>, IQueryGenerator
    {
        /// <summary>
        /// Returned by GetValue in place of DBNull items.
        /// </summary>
        protected T defaultValue;
        protected string query;

        /// <summary>
        /// Not serialized; a project file keeps the connection as the session XML of CurrentSession
        /// instead.
        /// </summary>
        [NonSerialized]
        private SqlConnection m_connection;

        public string AliasName { get; set; }

        [XmlIgnore]
        public SqlConnection Connection
        {
            get { return m_connection; }
            set
            {
                // Listeners hear of a change only when a different connection object is assigned.
                if (m_connection != value)
                {
                    m_connection = value;
                    RaisePropertyChanged("Connection");
                }
            }
        }

        public virtual string Query
        {
            get { return query; }
            set
            {
                if (query != value)
                {
                    query = value;
                    // The failure flag belonged to the old text, so it is cleared until
                    // GetQueryData runs the new one.
                    HasWarning = false;
                    RaisePropertyChanged("Query");
                }
            }
        }

        public string QueryFile { get; set; }

        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// The connection as a session's XML (for project files)
        /// </summary>
        public string CurrentSession
        {
            get
            {
                // Without a connection the session is an empty string.
                if (m_connection == null)
                    return string.Empty;
                // The session is rebuilt from the parts of the connection string: server,
                // database, integrated security, user and password.
                var builder = new SqlConnectionStringBuilder(m_connection.ConnectionString);
                return new Common.Db.CurrentSession(builder.DataSource, builder.InitialCatalog, builder.IntegratedSecurity, builder.UserID, builder.Password).AsXml;
            }
            set
            {
                // Assigning through Connection notifies listeners; the new connection is not
                // opened here.
                var session = new Common.Db.CurrentSession { AsXml = value };
                Connection = new SqlConnection(session.ConnectionString);
            }
        }

        /// <summary>
        /// The query failed the last time it ran
        /// </summary>
        public bool HasWarning { get; set; }

        /// <summary>
        /// Up to Count values of the query's first column
        /// </summary>
        public object[] GetQueryData()
        {
            var result = new List<object>();
            // Query takes precedence, and QueryFile is read only when Query is null or empty and a
            // file name is set. This read is outside the try block, so a file error does not set
            // HasWarning.
            string text = string.IsNullOrEmpty(query) && !string.IsNullOrEmpty(QueryFile) ? File.ReadAllText(QueryFile) : query;
            try
            {
                // An already open connection is reused, and it is left open afterwards.
                if (m_connection.State != System.Data.ConnectionState.Open)
                    m_connection.Open();
                using (SqlCommand command = new SqlCommand(text, m_connection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Only column 0 is kept, and reading stops once count values are collected
                    // even if rows remain; with count 0 nothing is added.
                    while (reader.Read() && result.Count < count)
                        result.Add(reader[0]);
                }
                HasWarning = false;
            }
            catch (SqlException ex)
            {
                // Only a SqlException sets the flag and is logged; other exceptions pass through
                // without changing HasWarning.
                HasWarning = true;
                Log.d(string.Format("The query of a query generator failed: {0}", ex.Message), LogLevel.Warning, ex);
                throw;
            }
            return ProcessShuffle(result);
        }

        protected override void FillSrcValues()
        {
            srcValues = GetQueryData();
        }

        protected override T GetValue(object item)
        {
            // DBNull is replaced before any cast, because unboxing DBNull to a value type T would
            // throw.
            if (item == DBNull.Value)
                return defaultValue;
            // Falls back to the project's selected column. With neither column set, the item is
            // cast straight to T, so its boxed type must be exactly T, for example an int for
            // IntQueryGenerator.
            if (SelectedColumn == null)
                SelectedColumn = DataGeneratorProject.SelectedColumn;
            return SelectedColumn == null ? (T)item : Parsing.Do<T>(SelectedColumn, item);
        }

        public override string ToString()
        {
            return "SQL query";
        }
    }

    [Serializable]
    public class BigIntQueryGenerator : BaseQueryGenerator<long>
    {
    }

    [Serializable]
    public class BitQueryGenerator : BaseQueryGenerator<bool>
    {
    }

    [Serializable]
    public class DateTimeOffsetQueryGenerator : BaseQueryGenerator<DateTimeOffset>
    {
    }

    [Serializable]
    public class DateTimeQueryGenerator : BaseQueryGenerator<DateTime>
    {
    }

    [Serializable]
    public class DecimalQueryGenerator : BaseQueryGenerator<SqlDecimal>
    {
    }

    [Serializable]
    public class FloatQueryGenerator : BaseQueryGenerator<double>
    {
    }

    [Serializable]
    public class GeographyQueryGenerator : BaseQueryGenerator<Microsoft.SqlServer.Types.SqlGeography>
    {
    }

    [Serializable]
    public class GeometryQueryGenerator : BaseQueryGenerator<Microsoft.SqlServer.Types.SqlGeometry>
    {
    }

    [Serializable]
    public class HierarchyIdQueryGenerator : BaseQueryGenerator<Microsoft.SqlServer.Types.SqlHierarchyId>
    {
    }

    [Serializable]
    public class ImageQueryGenerator : BaseQueryGenerator<byte[]>
    {
    }

    [Serializable]
    public class IntQueryGenerator : BaseQueryGenerator<int>
    {
    }

    [Serializable]
    public class MoneyQueryGenerator : BaseQueryGenerator<double>
    {
    }

    [Serializable]
    public class RealQueryGenerator : BaseQueryGenerator<float>
    {
    }

    [Serializable]
    public class SmallIntQueryGenerator : BaseQueryGenerator<short>
    {
    }

    [Serializable]
    public class SmallMoneyQueryGenerator : BaseQueryGenerator<float>
    {
    }

    [Serializable]
    public class SqlVariantQueryGenerator : BaseQueryGenerator<object>
    {
    }

    [Serializable]
    public class TimeQueryGenerator : BaseQueryGenerator<TimeSpan>
    {
    }

    [Serializable]
    public class TinyIntQueryGenerator : BaseQueryGenerator<byte>
    {
    }

    [Serializable]
    public class UniqueIdentifierQueryGenerator : BaseQueryGenerator<Guid>
    {
    }

    [Serializable]
    public class VarBinaryQueryGenerator : BaseQueryGenerator<byte[]>
    {
    }

    [Serializable]
    public class VarCharQueryGenerator : BaseQueryGenerator<string>
    {
    }

    [Serializable]
    public class XmlQueryGenerator : BaseQueryGenerator<XmlDocument>
    {
    }
}
