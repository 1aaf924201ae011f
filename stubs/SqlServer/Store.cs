// The SQL Server stand-in's state: each database is a SQLite database (Mono.Data.Sqlite) whose tables are created from
// the CREATE statements of a T-SQL script, read with the program's own script reader, and filled by its INSERT batches.
// T-SQL batches are turned into SQLite's dialect (two-part names, TOP, NEWID, GETDATE) and run there; constraints are
// SQLite's own.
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
    /// <summary>
    /// Holds one in-memory SQLite connection per loaded database and runs the batches it is handed.
    /// Execute switches database on USE and returns nothing for insert bulk, whose rows come
    /// through InsertBulk. It answers the batches Special recognizes and translates the rest for
    /// SQLite. Errors come back as StoreException numbers: 208 for an unknown table, 911 for an
    /// unknown database, 547 for constraint failures and 102 otherwise.
    /// </summary>
    public class Result
    {
        public List<string> Columns { get; set; }

        /// <summary>
        /// The columns' SQL types, when the result has them (a table's metadata)
        /// </summary>
        public List<string> Types { get; set; }

        public List<int> Scales { get; set; }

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
            foreach (string batch in Regex.Split(File.ReadAllText(scriptFile), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                if (Regex.IsMatch(batch, @"^\s*INSERT\s", RegexOptions.IgnoreCase))
                    Execute(ref name, batch);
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
            // decimal, numeric and money are stored as floating-point REAL, not as exact values as
            // in SQL Server.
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
                // Only a lone identity primary key column gets generated values, while SQL Server
                // numbers every identity column.
                if (identityKey && column.InPrimaryKey)
                    line += " PRIMARY KEY AUTOINCREMENT";
                if (!column.IsNullable && !column.IsIdentity)
                    line += " NOT NULL";
                // Any default containing a parenthesis is left out, so it is not applied as SQL
                // Server would apply it.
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
                // without an alias, the table's own name qualifies its columns ([Table].[Column])
                sql = Regex.Replace(sql, @"\b(FROM|JOIN)\s+" + Regex.Escape(Name(table.Owner, table.Name)) + @"(?=\s*(?:$|;|\)|\bWHERE\b|\bORDER\b|\bGROUP\b))",
                    "$1 " + Name(table.Owner, table.Name) + " AS [" + table.Name + "]", RegexOptions.IgnoreCase);
            }
            sql = Regex.Replace(sql, @"\b(sys|INFORMATION_SCHEMA)\s*\.\s*(\w+)\b", m => "[" + m.Groups[1].Value.ToLowerInvariant().Replace("information_schema", "INFORMATION_SCHEMA") + "." + m.Groups[2].Value + "]", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            sql = Regex.Replace(sql, @"\bTRUNCATE\s+TABLE\b", "DELETE FROM", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"@@trancount", "0", RegexOptions.IgnoreCase);
            // RANDOM() gives an integer, not a uniqueidentifier, and datetime('now') gives UTC
            // text where GETDATE gives the server's local time.
            sql = Regex.Replace(sql, @"\bNEWID\s*\(\s*\)", "RANDOM()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(?:GETDATE|SYSDATETIME)\s*\(\s*\)", "datetime('now')", RegexOptions.IgnoreCase);
            // Only the first SELECT TOP is rewritten, and its LIMIT goes at the end of the whole
            // batch.
            Match top = Regex.Match(sql, @"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "SELECT ").TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
            return sql;
        }

        /// <summary>
        /// Runs a batch: its result sets, or the rows it changed
        /// </summary>
        private SqlTable Table(string database, string name)
        {
            Match parts = Regex.Match(name.Trim(), @"^(?:\[?(?<o>[^\].]+)\]?\.)?\[?(?<n>[^\]]+)\]?$");
            string owner = parts.Groups["o"].Success ? parts.Groups["o"].Value : "dbo";
            SqlTable table = m_tables[database].FirstOrDefault(t => string.Equals(t.Owner, owner, StringComparison.OrdinalIgnoreCase)
                && string.Equals(t.Name, parts.Groups["n"].Value, StringComparison.OrdinalIgnoreCase));
            if (table == null)
                throw new StoreException(208, string.Format("Invalid object name '{0}'.", name));
            return table;
        }

        private static Result Single(string column, string type, object value)
        {
            var result = new Result { Columns = new List<string> { column }, Types = new List<string> { type } };
            result.Rows.Add(new[] { value });
            return result;
        }

        /// <summary>
        /// What SqlBulkCopy asks first: the transaction count, the table's columns (no rows) and their collations
        /// </summary>
        private List<Result> BulkProbe(string database, string name)
        {
            SqlTable table = Table(database, name);
            var columns = table.Columns.Where(c => !c.IsComputed).ToList();
            var metadata = new Result { Columns = columns.Select(c => c.Name).ToList(), Types = columns.Select(c => c.NativeTypeName).ToList(), Scales = columns.Select(c => c.Scale).ToList() };
            var collations = new Result { Columns = new List<string> { "colid", "name", "tds_collation", "collation_name" }, Types = new List<string> { "int", "nvarchar", "varbinary", "nvarchar" } };
            for (int i = 0; i < columns.Count; i++)
            {
                bool text = Tokens.ColumnType.Of(columns[i].NativeTypeName).Code == 0xE7;
                collations.Rows.Add(new object[] { i + 1, columns[i].Name, text ? new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 } : null, text ? "SQL_Latin1_General_CP1_CI_AS" : null });
            }
            return new List<Result> { Single("trancount", "int", 0), metadata, collations };
        }

        /// <summary>
        /// The rows of a bulk load into the table the insert bulk statement named; checks apply when it asked for them
        /// </summary>
        public int InsertBulk(string database, string statement, List<string> names, List<object[]> rows)
        {
            Match insert = Regex.Match(statement, @"^\s*insert\s+bulk\s+(?<t>(?:\[[^\]]+\]|\w+)(?:\.(?:\[[^\]]+\]|\w+))?)", RegexOptions.IgnoreCase);
            SqlTable table = Table(database, insert.Groups["t"].Value);
            bool checks = Regex.IsMatch(statement, @"\bCHECK_CONSTRAINTS\b", RegexOptions.IgnoreCase);
            lock (m_lock)
            {
                SqliteConnection connection = m_databases[database];
                // Without CHECK_CONSTRAINTS, SQL Server skips check and foreign key constraints in
                // a bulk load, but here foreign keys are still enforced.
                Run(connection, "PRAGMA ignore_check_constraints = " + (checks ? "0" : "1"));
                try
                {
                    // a batch goes in whole or not at all, as SQL Server rolls back a failed bulk load batch
                    using (SqliteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (object[] row in rows)
                        {
                            using (var command = new SqliteCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", Name(table.Owner, table.Name),
                                string.Join(", ", names.Select(n => "[" + n + "]")), string.Join(", ", names.Select((n, i) => "@p" + i))), connection, transaction))
                            {
                                for (int i = 0; i < names.Count; i++)
                                    command.Parameters.AddWithValue("@p" + i, row[i]);
                                command.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                }
                catch (SqliteException e)
                {
                    throw new StoreException(547, string.Format("The statement conflicted with a constraint of table \"{0}.{1}\": {2} (the batch of {3} rows is rolled back)", table.Owner, table.Name, e.Message, rows.Count));
                }
                finally
                {
                    Run(connection, "PRAGMA ignore_check_constraints = 0");
                }
                return rows.Count;
            }
        }

        /// <summary>
        /// The statements SQLite has no twin for: the bulk copy probe, DBCC CHECKIDENT, NOCHECK/CHECK CONSTRAINT,
        /// DISABLE/ENABLE TRIGGER and BACKUP DATABASE; null for any other batch
        /// </summary>
        private List<Result> Special(string database, string sql)
        {
            Match match = Regex.Match(sql, @"select\s+@@trancount;\s*SET\s+FMTONLY\s+ON\s+select\s+\*\s+from\s+(?<t>.+?)\s+SET\s+FMTONLY\s+OFF", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (match.Success)
                return BulkProbe(database, match.Groups["t"].Value);
            var none = new List<Result> { new Result() };
            match = Regex.Match(sql, @"^\s*DBCC\s+CHECKIDENT\s*\(\s*'(?<t>[^']+)'\s*,\s*RESEED\s*,\s*(?<n>-?\d+)\s*\)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                SqlTable table = Table(database, match.Groups["t"].Value);
                lock (m_lock)
                {
                    string name = table.Owner + "." + table.Name;
                    // The increment is not used: the next row gets one more than the reseed value
                    // or than the largest existing key, while SQL Server adds the increment.
                    Run(m_databases[database], string.Format("DELETE FROM sqlite_sequence WHERE name = '{0}'; INSERT INTO sqlite_sequence (name, seq) VALUES ('{0}', {1})",
                        name.Replace("'", "''"), long.Parse(match.Groups["n"].Value, CultureInfo.InvariantCulture)));
                }
                return none;
            }
            match = Regex.Match(sql, @"^\s*ALTER\s+TABLE\s+(?<t>\S+)\s+(?<w>WITH\s+CHECK\s+|WITH\s+NOCHECK\s+)?(?<c>NOCHECK|CHECK)\s+CONSTRAINT\s+", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                Table(database, match.Groups["t"].Value);
                lock (m_lock)
                    Run(m_databases[database], "PRAGMA ignore_check_constraints = " + (match.Groups["c"].Value.Equals("NOCHECK", StringComparison.OrdinalIgnoreCase) ? "1" : "0"));
                return none;
            }
            match = Regex.Match(sql, @"^\s*(?:DISABLE|ENABLE)\s+TRIGGER\s+.+?\s+ON\s+(?<t>\S+)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (match.Success)
            {
                // Nothing changes here, while in SQL Server this stops or restarts the trigger.
                Table(database, match.Groups["t"].Value);
                return none;
            }
            match = Regex.Match(sql, @"^\s*BACKUP\s+DATABASE\s+\[?(?<d>\w+)\]?\s+TO\s+DISK\s*=\s*N?'(?<f>[^']+)'", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                if (File.Exists(match.Groups["f"].Value))
                    File.Delete(match.Groups["f"].Value);
                lock (m_lock)
                    Run(m_databases[match.Groups["d"].Value], "VACUUM INTO '" + match.Groups["f"].Value.Replace("'", "''") + "'");
                return none;
            }
            return null;
        }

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
            if (Regex.IsMatch(sql, @"^\s*insert\s+bulk\s", RegexOptions.IgnoreCase))
                return new List<Result>();
            List<Result> special = Special(database, sql);
            if (special != null)
                return special;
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
                    // Number 102 is SQL Server's syntax error, used here for every non-constraint
                    // failure.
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
