// The SQL Server stand-in's catalog views (sys.* and INFORMATION_SCHEMA.*) as SQLite tables, filled from the tables
// of its schema script; sys.partitions is a view that counts each table's rows when it is read.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using SelsaRen.Common.Scripting;

namespace SqlServer
{
    /// <summary>
    /// Fills the SQLite tables that stand in for SQL Server's catalog views with rows for each
    /// schema, table, column, key, check, trigger and foreign key of the loaded script. Tables get
    /// object ids counted up from 1000, and later objects take the next ids.
    /// </summary>
    internal static class Catalog
    {
        private static readonly string[] s_definitions =
        {
            "[sys.schemas] (schema_id, name)",
            "[sys.tables] (object_id, name, schema_id, is_node, is_edge, temporal_type)",
            "[sys.columns] (object_id, column_id, name, is_nullable, is_identity, is_computed)",
            "[sys.identity_columns] (object_id, name, seed_value, increment_value)",
            "[sys.computed_columns] (object_id, name, definition)",
            "[sys.check_constraints] (object_id, parent_object_id, name, definition)",
            "[sys.foreign_keys] (object_id, parent_object_id, referenced_object_id, name)",
            "[sys.foreign_key_columns] (constraint_object_id, constraint_column_id, parent_object_id, parent_column_id, referenced_object_id, referenced_column_id)",
            "[sys.triggers] (object_id, parent_id, name, is_disabled)",
            "[sys.trigger_events] (object_id, type_desc)",
            "[INFORMATION_SCHEMA.COLUMNS] (TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, COLUMN_DEFAULT, IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE)",
            "[INFORMATION_SCHEMA.TABLE_CONSTRAINTS] (CONSTRAINT_SCHEMA, CONSTRAINT_NAME, TABLE_SCHEMA, TABLE_NAME, CONSTRAINT_TYPE)",
            "[INFORMATION_SCHEMA.KEY_COLUMN_USAGE] (CONSTRAINT_SCHEMA, CONSTRAINT_NAME, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION)"
        };

        private static void Insert(SqliteConnection connection, string table, params object[] values)
        {
            using (var command = new SqliteCommand(string.Format("INSERT INTO [{0}] VALUES ({1})", table,
                string.Join(", ", values.Select((v, i) => "@p" + i))), connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        private static int? Number(string text)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        public static void Create(SqliteConnection connection, List<SqlTable> tables)
        {
            foreach (string definition in s_definitions)
                Store.Run(connection, "CREATE TABLE " + definition);
            var schemas = tables.Select(t => t.Owner).Distinct().ToList();
            for (int i = 0; i < schemas.Count; i++)
                Insert(connection, "sys.schemas", i + 1, schemas[i]);
            int next = 1000;
            var ids = tables.ToDictionary(t => t, t => next++);
            var partitions = new List<string>();
            foreach (SqlTable table in tables)
            {
                int id = ids[table];
                var graph = table as Sql2017Table;
                // temporal_type is only 0 or 2 here, while SQL Server also gives 1 to a history
                // table.
                Insert(connection, "sys.tables", id, table.Name, schemas.IndexOf(table.Owner) + 1, graph != null && graph.IsNode ? 1 : 0,
                    graph != null && graph.IsEdge ? 1 : 0, graph != null && graph.IsSystemVersioned ? 2 : 0);
                // Every table gets one partition row with index_id 1, while SQL Server gives a
                // heap index_id 0.
                partitions.Add(string.Format("SELECT {0} AS object_id, 1 AS index_id, (SELECT COUNT(*) FROM {1}) AS rows", id, Store.Name(table.Owner, table.Name)));
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    SqlColumn column = table.Columns[c];
                    Insert(connection, "sys.columns", id, c + 1, column.Name, column.IsNullable ? 1 : 0, column.IsIdentity ? 1 : 0, column.IsComputed ? 1 : 0);
                    if (column.IsIdentity)
                        Insert(connection, "sys.identity_columns", id, column.Name, column.IdentSeed, column.IdentIncr);
                    if (column.IsComputed)
                        Insert(connection, "sys.computed_columns", id, column.Name, column.ComputedText);
                    Match args = Regex.Match(column.TypeStatement ?? string.Empty, @"\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\)");
                    bool numeric = column.NativeTypeName == "decimal" || column.NativeTypeName == "numeric";
                    int? length = !args.Success || numeric ? null : args.Groups[1].Value.ToLowerInvariant() == "max" ? -1 : Number(args.Groups[1].Value);
                    Insert(connection, "INFORMATION_SCHEMA.COLUMNS", table.Owner, table.Name, column.Name, c + 1, column.DefaultValue, column.IsNullable ? "YES" : "NO",
                        column.NativeTypeName, length, numeric && args.Success ? Number(args.Groups[1].Value) : null, numeric && args.Success ? Number(args.Groups[2].Value) : null);
                }
                AddKey(connection, table, "PRIMARY KEY", "PK_" + table.Name, table.Columns.Where(c => c.InPrimaryKey));
                foreach (SqlColumn column in table.Columns.Where(c => c.InUniqueKey && !c.InPrimaryKey))
                    AddKey(connection, table, "UNIQUE", "UQ_" + table.Name + "_" + column.Name, new[] { column });
                foreach (SqlCheckConstraint check in table.Checks)
                    Insert(connection, "sys.check_constraints", next++, id, check.Name ?? "CK_" + table.Name + "_" + next, check.Body);
                foreach (SqlTrigger trigger in table.Triggers)
                {
                    int triggerId = next++;
                    // is_disabled is 0 here even after DISABLE TRIGGER, which sets it to 1 in SQL
                    // Server, and no UPDATE events are recorded.
                    Insert(connection, "sys.triggers", triggerId, id, trigger.Name, 0);
                    if (trigger.IsInsert)
                        Insert(connection, "sys.trigger_events", triggerId, "INSERT");
                    if (trigger.IsDelete)
                        Insert(connection, "sys.trigger_events", triggerId, "DELETE");
                }
            }
            foreach (SqlTable table in tables)
            {
                foreach (SqlForeignKey fk in table.ForeignKeys.Where(f => ids.ContainsKey(f.RefTable)))
                {
                    int fkId = next++;
                    Insert(connection, "sys.foreign_keys", fkId, ids[table], ids[fk.RefTable], fk.Name ?? "FK_" + table.Name + "_" + fk.RefTable.Name);
                    for (int i = 0; i < fk.FKColumns.Count; i++)
                    {
                        Insert(connection, "sys.foreign_key_columns", fkId, i + 1, ids[table], table.Columns.IndexOf(fk.FKColumns[i]) + 1,
                            ids[fk.RefTable], fk.RefTable.Columns.IndexOf(fk.RefColumns[i]) + 1);
                    }
                }
            }
            if (partitions.Count > 0)
                Store.Run(connection, "CREATE VIEW [sys.partitions] AS " + string.Join(" UNION ALL ", partitions));
        }

        private static void AddKey(SqliteConnection connection, SqlTable table, string type, string name, IEnumerable<SqlColumn> columns)
        {
            var list = columns.ToList();
            if (list.Count == 0)
                return;
            Insert(connection, "INFORMATION_SCHEMA.TABLE_CONSTRAINTS", table.Owner, name, table.Owner, table.Name, type);
            for (int i = 0; i < list.Count; i++)
                Insert(connection, "INFORMATION_SCHEMA.KEY_COLUMN_USAGE", table.Owner, name, table.Owner, table.Name, list[i].Name, i + 1);
        }
    }
}
