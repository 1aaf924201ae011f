/*
 * Reads a live SQL Server database's structure and turns it into a T-SQL script. Each catalog
 * query runs once into memory. Tables are keyed by object_id, and their columns, keys, checks,
 * identities and computed columns are matched to them by id or by the quoted owner.name. Output
 * order is one CREATE TABLE per table, then ALTER TABLE foreign keys, then triggers, each closed
 * by GO. Row counts come back separately, keyed by unquoted owner.name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SelsaRen.Common.Scripting
{
    /// <summary>
    /// Reads a live database's structure from its catalog views and writes it as the CREATE statements the script
    /// reader reads: tables with their columns, keys, checks and triggers, then the foreign keys
    /// </summary>
    internal static class LiveSchema
    {
        /// <summary>
        /// Row fields by index: 0 object_id, 1 schema, 2 table, 3 is_node, 4 is_edge.
        /// </summary>
        private const string Tables = "SELECT t.object_id, s.name, t.name, t.is_node, t.is_edge FROM sys.tables t JOIN sys.schemas s ON s.schema_id = t.schema_id";
        /// <summary>
        /// Fields: 0 schema, 1 table, 2 column, 3 type, 4 character length, 5 precision, 6 scale, 7
        /// nullable, 8 default. ORDER BY ORDINAL_POSITION keeps columns in declared order.
        /// </summary>
        private const string Columns = "SELECT TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE, IS_NULLABLE, COLUMN_DEFAULT FROM INFORMATION_SCHEMA.COLUMNS ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";
        private const string Identities = "SELECT object_id, name, seed_value, increment_value FROM sys.identity_columns";
        private const string Computed = "SELECT object_id, name, definition FROM sys.computed_columns";
        /// <summary>
        /// Only primary keys and unique constraints are read. Ordering by constraint name and key
        /// position keeps each key's columns in key order once grouped.
        /// </summary>
        private const string Keys = "SELECT tc.TABLE_SCHEMA, tc.TABLE_NAME, tc.CONSTRAINT_NAME, tc.CONSTRAINT_TYPE, k.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_SCHEMA = tc.CONSTRAINT_SCHEMA AND k.CONSTRAINT_NAME = tc.CONSTRAINT_NAME WHERE tc.CONSTRAINT_TYPE IN ('PRIMARY KEY', 'UNIQUE') ORDER BY tc.CONSTRAINT_NAME, k.ORDINAL_POSITION";
        private const string Checks = "SELECT parent_object_id, name, definition FROM sys.check_constraints";
        /// <summary>
        /// Fields: 0 key name, 1 parent object_id, 2 parent column, 3 referenced object_id, 4
        /// referenced column. The ORDER BY keeps each column pair aligned after grouping by name.
        /// </summary>
        private const string ForeignKeys = "SELECT fk.name, fk.parent_object_id, pc.name, fk.referenced_object_id, rc.name FROM sys.foreign_keys fk JOIN sys.foreign_key_columns fkc ON fkc.constraint_object_id = fk.object_id JOIN sys.columns pc ON pc.object_id = fkc.parent_object_id AND pc.column_id = fkc.parent_column_id JOIN sys.columns rc ON rc.object_id = fkc.referenced_object_id AND rc.column_id = fkc.referenced_column_id ORDER BY fk.name, fkc.constraint_column_id";
        /// <summary>
        /// One row per trigger event, so a trigger firing on two events yields two rows.
        /// </summary>
        private const string Triggers = "SELECT t.parent_id, t.name, e.type_desc FROM sys.triggers t JOIN sys.trigger_events e ON e.object_id = t.object_id";
        /// <summary>
        /// index_id 0 or 1 is the heap or clustered index, so each partition's rows are counted
        /// once; SUM adds the partitions.
        /// </summary>
        private const string Rows = "SELECT object_id, SUM(rows) FROM sys.partitions WHERE index_id IN (0, 1) GROUP BY object_id";

        /// <summary>
        /// Reads every row into memory and turns DBNull into null, so callers test values with !=
        /// null.
        /// </summary>
        private static List<object[]> Query(SqlConnection connection, string sql)
        {
            var rows = new List<object[]>();
            using (var command = new SqlCommand(sql, connection))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row.Select(v => v == DBNull.Value ? null : v).ToArray());
                }
            }
            return rows;
        }

        /// <summary>
        /// Doubles closing brackets, so a]b becomes [a]]b].
        /// </summary>
        private static string Quote(object name)
        {
            return "[" + Convert.ToString(name, CultureInfo.InvariantCulture).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// A length of -1 is written as max: nvarchar with -1 gives nvarchar(max), varchar with 50
        /// gives varchar(50). The large-object types get no length. Decimal and numeric take
        /// precision and scale, e.g. decimal(18, 2); a missing scale becomes 0.
        /// </summary>
        private static string Type(object[] column)
        {
            string type = (string)column[3];
            if (column[4] != null && type != "xml" && type != "text" && type != "ntext" && type != "image")
            {
                int length = Convert.ToInt32(column[4], CultureInfo.InvariantCulture);
                return type + "(" + (length < 0 ? "max" : length.ToString(CultureInfo.InvariantCulture)) + ")";
            }
            if ((type == "decimal" || type == "numeric") && column[5] != null)
                return string.Format(CultureInfo.InvariantCulture, "{0}({1}, {2})", type, column[5], column[6] ?? 0);
            return type;
        }

        /// <summary>
        /// The database's CREATE statements; rows gets each table's row count by owner.name
        /// </summary>
        public static string Script(SqlConnection connection, out Dictionary<string, long> rows)
        {
            var tables = Query(connection, Tables).ToDictionary(t => Convert.ToInt32(t[0], CultureInfo.InvariantCulture));
            // Both quoting helpers build the same [owner].[name] form, so id-based and name-based
            // lookups meet on one key.
            Func<int, string> name = id => Quote(tables[id][1]) + "." + Quote(tables[id][2]);
            Func<object, object, string> byName = (owner, table) => Quote(owner) + "." + Quote(table);
            var identities = Query(connection, Identities);
            var computed = Query(connection, Computed);
            var keys = Query(connection, Keys);
            var checks = Query(connection, Checks);
            // A table with no column rows gets an empty sequence here, not an error.
            var lines = Query(connection, Columns).ToLookup(c => byName(c[0], c[1]));
            var script = new StringBuilder();
            foreach (var table in tables)
            {
                string qualified = name(table.Key);
                var body = new List<string>();
                foreach (object[] column in lines[qualified])
                {
                    // A computed column is written as name AS definition, with no type, identity,
                    // nullability or default.
                    object[] formula = computed.FirstOrDefault(c => Convert.ToInt32(c[0]) == table.Key && Equals(c[1], column[2]));
                    if (formula != null)
                    {
                        body.Add(Quote(column[2]) + " AS " + formula[2]);
                        continue;
                    }
                    string line = Quote(column[2]) + " " + Type(column);
                    object[] identity = identities.FirstOrDefault(c => Convert.ToInt32(c[0]) == table.Key && Equals(c[1], column[2]));
                    if (identity != null)
                        line += string.Format(CultureInfo.InvariantCulture, " IDENTITY({0}, {1})", Convert.ToDecimal(identity[2]), Convert.ToDecimal(identity[3]));
                    // IS_NULLABLE holds YES or NO.
                    line += Equals(column[7], "YES") ? " NULL" : " NOT NULL";
                    if (column[8] != null)
                        line += " DEFAULT " + column[8];
                    body.Add(line);
                }
                // Rows are grouped by constraint name, and the first row supplies PRIMARY KEY or
                // UNIQUE.
                foreach (var key in keys.Where(k => byName(k[0], k[1]) == qualified).GroupBy(k => (string)k[2]))
                    body.Add(string.Format("CONSTRAINT {0} {1} ({2})", Quote(key.Key), key.First()[3], string.Join(", ", key.Select(k => Quote(k[4])))));
                foreach (object[] check in checks.Where(c => Convert.ToInt32(c[0]) == table.Key))
                    body.Add(string.Format("CONSTRAINT {0} CHECK {1}", Quote(check[1]), check[2]));
                // If both flags are set, is_node wins.
                string graph = Convert.ToBoolean(table.Value[3]) ? " AS NODE" : Convert.ToBoolean(table.Value[4]) ? " AS EDGE" : string.Empty;
                script.AppendFormat("CREATE TABLE {0} (\r\n    {1}\r\n){2}\r\nGO\r\n", qualified, string.Join(",\r\n    ", body), graph);
            }
            // Foreign keys come after every CREATE TABLE, so both tables already exist when the
            // reader meets them. The first row of each group supplies the parent and referenced
            // object ids.
            foreach (var fk in Query(connection, ForeignKeys).GroupBy(f => (string)f[0]))
            {
                object[] first = fk.First();
                script.AppendFormat("ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3} ({4})\r\nGO\r\n", name(Convert.ToInt32(first[1])),
                    Quote(fk.Key), string.Join(", ", fk.Select(f => Quote(f[2]))), name(Convert.ToInt32(first[3])), string.Join(", ", fk.Select(f => Quote(f[4]))));
            }
            // Triggers whose parent is not a listed table are dropped. Each trigger's events are
            // joined, e.g. INSERT and UPDATE give FOR INSERT, UPDATE. Only the events are kept;
            // the body is written as SELECT 1, and the trigger takes its table's schema.
            foreach (var trigger in Query(connection, Triggers).Where(t => tables.ContainsKey(Convert.ToInt32(t[0]))).GroupBy(t => new { Parent = Convert.ToInt32(t[0]), Name = (string)t[1] }))
                script.AppendFormat("CREATE TRIGGER {0} ON {1} FOR {2} AS SELECT 1\r\nGO\r\n", Quote(tables[trigger.Key.Parent][1]) + "." + Quote(trigger.Key.Name), name(trigger.Key.Parent), string.Join(", ", trigger.Select(t => (string)t[2])));
            // Keys are unquoted owner.name, the form Scripting.Reload builds from table.Owner and
            // table.Name to set RowCount.
            rows = Query(connection, Rows).Where(r => tables.ContainsKey(Convert.ToInt32(r[0])))
                .ToDictionary(r => tables[Convert.ToInt32(r[0])][1] + "." + tables[Convert.ToInt32(r[0])][2], r => Convert.ToInt64(r[1]));
            return script.ToString();
        }
    }
}
