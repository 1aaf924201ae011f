// The SQL Server stand-in's state: each database is a SQLite database (Mono.Data.Sqlite) whose tables are created from
// the CREATE statements of a T-SQL script, read with the program's own script reader. T-SQL batches are turned into
// SQLite's dialect (two-part names, TOP, NEWID, GETDATE) and run there; constraints are SQLite's own.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using SelsaRen.Common.Scripting;

namespace SqlServer
{
    public class Result
    {
        public List<string> Columns { get; set; }

        public List<object[]> Rows { get; } = new List<object[]>();

        public int RowsAffected { get; set; }
    }

    public class StoreException : Exception
    {
        public StoreException(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; private set; }
    }

    public class Store
    {
        private readonly Dictionary<string, SqliteConnection> m_databases = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<SqlTable>> m_tables = new Dictionary<string, List<SqlTable>>(StringComparer.OrdinalIgnoreCase);
        private readonly object m_lock = new object();

        public string DefaultDatabase { get; private set; }

        public bool HasDatabase(string name)
        {
            return m_databases.ContainsKey(name);
        }

        /// <summary>
        /// Creates the database and the tables of a script of CREATE statements
        /// </summary>
        public void Load(string scriptFile)
        {
            var scripting = new Scripting();
            scripting.Init(new MetadataSource(new[] { scriptFile }));
            scripting.Reload();
            string name = scripting.Databases[0].Name;
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            Run(connection, "PRAGMA foreign_keys = ON");
            foreach (SqlTable table in scripting.Tables)
                Run(connection, CreateTable(table));
            Catalog.Create(connection, scripting.Tables);
            m_databases[name] = connection;
            m_tables[name] = scripting.Tables.ToList();
            DefaultDatabase = DefaultDatabase ?? name;
        }

        internal static void Run(SqliteConnection connection, string sql)
        {
            using (var command = new SqliteCommand(sql, connection))
                command.ExecuteNonQuery();
        }

        private static string Affinity(SqlColumn column)
        {
            string type = column.NativeTypeName;
            if (type.Contains("int") || type == "bit")
                return "INTEGER";
            if (type == "float" || type == "real" || type == "decimal" || type == "numeric" || type.Contains("money"))
                return "REAL";
            if (type.Contains("binary") || type == "image" || type == "timestamp" || type == "rowversion")
                return "BLOB";
            return "TEXT";
        }

        internal static string Name(string owner, string name)
        {
            return "[" + owner + "." + name + "]";
        }

        /// <summary>
        /// The table as SQLite creates it: its columns, NOT NULL, keys, unique columns, checks and foreign keys
        /// </summary>
        private static string CreateTable(SqlTable table)
        {
            var lines = new List<string>();
            var key = table.Columns.Where(c => c.InPrimaryKey).ToList();
            bool identityKey = key.Count == 1 && key[0].IsIdentity;
            foreach (SqlColumn column in table.Columns.Where(c => !c.IsComputed))
            {
                string line = "[" + column.Name + "] " + Affinity(column);
                if (identityKey && column.InPrimaryKey)
                    line += " PRIMARY KEY AUTOINCREMENT";
                if (!column.IsNullable && !column.IsIdentity)
                    line += " NOT NULL";
                if (column.DefaultValue != null && !column.DefaultValue.Contains("("))
                    line += " DEFAULT " + column.DefaultValue;
                lines.Add(line);
            }
            if (key.Count > 0 && !identityKey)
                lines.Add("PRIMARY KEY (" + string.Join(", ", key.Select(c => "[" + c.Name + "]")) + ")");
            foreach (SqlColumn column in table.Columns.Where(c => c.InUniqueKey && !c.InPrimaryKey))
                lines.Add("UNIQUE ([" + column.Name + "])");
            foreach (SqlCheckConstraint check in table.Checks)
                lines.Add("CHECK " + check.Body);
            foreach (SqlForeignKey fk in table.ForeignKeys)
            {
                lines.Add(string.Format("FOREIGN KEY ({0}) REFERENCES {1} ({2})", string.Join(", ", fk.FKColumns.Select(c => "[" + c.Name + "]")),
                    Name(fk.RefTable.Owner, fk.RefTable.Name), string.Join(", ", fk.RefColumns.Select(c => "[" + c.Name + "]"))));
            }
            return "CREATE TABLE " + Name(table.Owner, table.Name) + " (" + string.Join(", ", lines) + ")";
        }

        /// <summary>
        /// The batch in SQLite's dialect
        /// </summary>
        private string Translate(string database, string sql)
        {
            foreach (SqlTable table in m_tables[database])
            {
                string pattern = string.Format(@"(?:\[{0}\]|\b{0})\s*\.\s*(?:\[{1}\]|\b{1}\b)", Regex.Escape(table.Owner), Regex.Escape(table.Name));
                sql = Regex.Replace(sql, pattern, Name(table.Owner, table.Name), RegexOptions.IgnoreCase);
            }
            sql = Regex.Replace(sql, @"\b(sys|INFORMATION_SCHEMA)\s*\.\s*(\w+)\b", m => "[" + m.Groups[1].Value.ToLowerInvariant().Replace("information_schema", "INFORMATION_SCHEMA") + "." + m.Groups[2].Value + "]", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            sql = Regex.Replace(sql, @"\bNEWID\s*\(\s*\)", "RANDOM()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(?:GETDATE|SYSDATETIME)\s*\(\s*\)", "datetime('now')", RegexOptions.IgnoreCase);
            Match top = Regex.Match(sql, @"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "SELECT ").TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
            return sql;
        }

        /// <summary>
        /// Runs a batch: its result sets, or the rows it changed
        /// </summary>
        public List<Result> Execute(ref string database, string sql)
        {
            Match use = Regex.Match(sql.Trim(), @"^USE\s+\[?(\w+)\]?\s*;?$", RegexOptions.IgnoreCase);
            if (use.Success)
            {
                if (!HasDatabase(use.Groups[1].Value))
                    throw new StoreException(911, string.Format("Database '{0}' does not exist.", use.Groups[1].Value));
                database = use.Groups[1].Value;
                return new List<Result>();
            }
            lock (m_lock)
            {
                var results = new List<Result>();
                try
                {
                    using (var command = new SqliteCommand(Translate(database, sql), m_databases[database]))
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0)
                                continue;
                            var result = new Result { Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList() };
                            while (reader.Read())
                            {
                                var row = new object[reader.FieldCount];
                                reader.GetValues(row);
                                result.Rows.Add(row);
                            }
                            results.Add(result);
                        }
                        while (reader.NextResult());
                        if (results.Count == 0)
                            results.Add(new Result { RowsAffected = Math.Max(0, reader.RecordsAffected) });
                    }
                }
                catch (SqliteException e)
                {
                    throw new StoreException(e.Message.Contains("constraint") ? 547 : 102, e.Message);
                }
                return results;
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// SqlServer.exe /port:N /user:U /password:P /script:schema.sql [/script:more.sql]
        /// </summary>
        public static int Main(string[] args)
        {
            Func<string, string> value = name => args.Where(a => a.StartsWith("/" + name + ":", StringComparison.OrdinalIgnoreCase))
                .Select(a => a.Substring(name.Length + 2)).FirstOrDefault();
            var store = new Store();
            foreach (string script in args.Where(a => a.StartsWith("/script:", StringComparison.OrdinalIgnoreCase)))
                store.Load(Path.GetFullPath(script.Substring(8)));
            if (store.DefaultDatabase == null || value("user") == null || value("password") == null)
            {
                Console.Error.WriteLine("SqlServer.exe /port:N /user:U /password:P /script:schema.sql");
                return 2;
            }
            using (var server = new TdsServer(int.Parse(value("port") ?? "1433", CultureInfo.InvariantCulture), value("user"), value("password"), store))
            {
                server.Start();
                Console.WriteLine("SQL Server stand-in on 127.0.0.1,{0}: database {1}", server.Port, store.DefaultDatabase);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
