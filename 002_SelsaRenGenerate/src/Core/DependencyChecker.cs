/*
 * Works out which loaded tables are linked to a given table through foreign keys, and keeps a
 * grid's row selection in step with each table's checked flag. Tables are matched to scripting
 * metadata by comparing their ToString() with an "Owner.Name" string built from the reference.
 * GetChildObjects follows references that point at the table, and GetParentTables follows the
 * table's own foreign keys. CliDependencyHelper calls GetParentTables over and over to grow a list
 * of table names until it includes every table they depend on.
 */
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.ViewModel.Common;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.Generate.Properties;
using SelsaRen.Common.Logging;

namespace SelsaRen.Generate.Core
{
    public class DependencyChecker
    {
        public static IEnumerable<DependencyCatalog> GetChildObjects(Table table)
        {
            List<DependencyCatalog> dependencies = new List<DependencyCatalog>();
            
            // Each reference's FK table is a table that points at this one. References whose table
            // is not in GenerateCommon.Instance.Tables are skipped.
            foreach (SelsaRen.Common.Scripting.SqlReference reference in table.BaseTable.References)
            {
                Table dt = GenerateCommon.Instance.Tables.FirstOrDefault(t => t.ToString() == $"{reference.FKTable.Owner}.{reference.FKTable.Name}");
                if (dt == null)
                {
                    continue;
                }
                // The label shows the full References count, not the number of matches. With 5
                // references that resolve to 2 distinct tables, each entry still shows "5".
                DependencyCatalog dependency = new DependencyCatalog(dt, string.Format(GuiStrings.CHILD_TABLES_X_COUNT, table.BaseTable.References.Count.ToString("n0")));
                // Several references can come from the same child table. This check keeps one
                // entry per table, the first one found.
                if (!dependencies.Any(t => t.Table.Equals(dependency.Table)))
                {
                    dependencies.Add(dependency);
                }
            }
            
            return dependencies;
        }

        public static IEnumerable<DependencyCatalog> GetParentTables(Table table)
        {
            List<DependencyCatalog> foreignKeys = new List<DependencyCatalog>();
            
            foreach (SelsaRen.Common.Scripting.SqlForeignKey foreignKey in table.BaseTable.ForeignKeys)
            {
                // Looks up the table the foreign key points to, so the result holds parent tables.
                Table dt = GenerateCommon.Instance.Tables.FirstOrDefault(t => t.ToString() == $"{foreignKey.RefTable.Owner}.{foreignKey.RefTable.Name}");
                if (dt == null)
                {
                    continue;
                }
                DependencyCatalog dependency = new DependencyCatalog(dt, string.Format(GuiStrings.PARENT_TABLES_X_COUNT, table.BaseTable.ForeignKeys.Count.ToString("n0")));
                if (!foreignKeys.Any(t => t.Table.Equals(dependency.Table)))
                {
                    foreignKeys.Add(dependency);
                }
            }
            
            return foreignKeys;
        }

        /// <summary>
        /// Any exception is logged and swallowed, so rows handled before the failure keep their new
        /// selection.
        /// </summary>
        internal static void SetCheckedState(DevExpress.XtraGrid.Views.Grid.GridView gv)
        {
            try
            {
                // The loop goes up to the number of loaded tables, not the grid's row count.
                // GetRowHandle maps a visible index to a handle, and IsValidRowHandle skips
                // indexes that have no row.
                for (int i = 0; i < GenerateCommon.Instance.Tables.Count; i++)
                {
                    int row_handle = gv.GetRowHandle(i);
                    if (gv.IsValidRowHandle(row_handle))
                    {
                        // Reads the "Table" column and matches it against each table's ToString().
                        string tableName = gv.GetRowCellValue(row_handle, "Table").ToString();
                        Table table = GenerateCommon.Instance.Tables.FirstOrDefault(t => t.ToString() == tableName);
                        if (table == null)
                        {
                            continue;
                        }
                        if (table.Checked)
                        {
                            gv.SelectRow(row_handle);
                        }
                        else
                        {
                            gv.UnselectRow(row_handle);
                        }
                    }
                }
            }
            catch(System.Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Changes the list passed in by appending parent tables. An empty list comes back as an
        /// empty array.
        /// </summary>
        public static string[] CliDependencyHelper(List<string> selectedTables)
        {
            if (selectedTables.Count == 0)
            {
                return selectedTables.ToArray();
            }
            // Count is read again on every pass, so appended parents get their own parents added
            // too. For [A] where A depends on B and B on C: i=0 adds B, i=1 adds C, and i=2 adds
            // nothing, which gives [A, B, C].
            for (int i = 0; i < selectedTables.Count; i++)
            {
                string st = selectedTables[i];
                foreach (DependencyCatalog dci in GetParentTables(GenerateCommon.Instance.Tables.Find(p => p.ToString().Equals(st))))
                {
                    if (!selectedTables.Any(s => s.Equals(dci.Table.ToString())))
                    {
                        selectedTables.Add(dci.Table.ToString());
                    }
                }
            }
            return selectedTables.ToArray();
        }

    }
}
