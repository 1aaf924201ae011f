/*
 * Keeps data-generation validation messages consistent in three places: a column's single Warning
 * slot, each table's Warnings list and the shared WarningsManager. Each check formats the exact
 * message it would raise. It then adds that message when its condition holds, or removes the
 * stored message with the same text when the condition no longer holds, so re-running a check
 * after each edit does not pile up copies. Methods that change warnings shown in the grid finish
 * through UpdateRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.Generate.ViewModel.Common;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.Properties;
using SelsaRen.Common.Scripting;

namespace SelsaRen.Generate.Core
{
    public class Violations
    {
        /// <summary>
        /// Clears the slot only when it holds the same message at the same level for the same table
        /// and column objects; a different warning in the slot is left alone.
        /// </summary>
        private void RemoveWarning(Column c, LogEventArgs newWarnig)
        {
            if (c.Warning == null) return;

            if (ReferenceEquals(c.Warning.Column, newWarnig.Column) && ReferenceEquals(c.Warning.Table, newWarnig.Table)
                && c.Warning.Level == newWarnig.Level && c.Warning.Msg == newWarnig.Msg)
            {
                c.Warning = null;
                WarningsManager.Instance.Remove(newWarnig);
            }
        }

        /// <summary>
        /// Adds the message, and registers it with WarningsManager, only when the table has none
        /// with the same text and level.
        /// </summary>
        private void AddWarningInTable(Table t, LogEventArgs args)
        {
            if (!t.Warnings.Any(x => x.Msg == args.Msg && x.Level == args.Level))
            {
                t.Warnings.Add(args);
                WarningsManager.Instance.Add(args);
            }
        }

        /// <summary>
        /// Removes the stored instance that matches by text and level, not the object passed in, so
        /// a freshly built message can remove an older copy.
        /// </summary>
        private void RemoveWarningInTable(Table t, LogEventArgs args)
        {
            if (t.Warnings.Any(x => x.Msg == args.Msg && x.Level == args.Level))
            {
                args = t.Warnings.First(x => x.Msg == args.Msg && x.Level == args.Level);
                t.Warnings.Remove(args);
                WarningsManager.Instance.Remove(args);
            }
        }

        /// <summary>
        /// For each foreign key, finds the referenced parent among the generated tables by
        /// qualified name and checks whether it will hold enough rows; parents not in that list are
        /// skipped.
        /// </summary>
        internal void ValidateTableErrors(Table t)
        {            
            foreach (var foreignKey in t.BaseTable.ForeignKeys)
            {
                var fk = foreignKey as SqlForeignKey;
                var tref = (fk).RefTable as SqlTable;

                if (tref != null)
                {
                    var refTable = GenerateCommon.Instance.Tables.FirstOrDefault(_t => _t.BaseTable.QualifiedName == tref.QualifiedName);

                    if (refTable != null)
                    {
                        if (refTable.Checked)
                        {
                            // Rows the parent will hold: those it generates, plus its existing
                            // rows when its data is kept. Generating 100 into a parent that keeps
                            // 50 gives 150, so a child generating 200 rows is warned and one
                            // generating 120 is not.
                            long rowCount = refTable.CountRows;

                            if (!refTable.ClearData)
                            {
                                rowCount += tref.RowCount;
                            }

                            var args = new LogEventArgs(
                                string.Format(GuiStrings.WARNING_4, t.BaseTable.QualifiedName, tref.QualifiedName, rowCount, t.CountRows), LogLevel.Warning,
                                new TableException(), t, null);
                            
                            // this parent's warning goes when the parent has rows enough, or gives way to the one of its new number of rows
                            LogEventArgs earlier = t.Warnings.FirstOrDefault(x => x.InnerException is TableException && x.Level == LogLevel.Warning && x.Msg.Contains(tref.QualifiedName));
                            // A count change alters the text, so the old tagged message is dropped
                            // here and the new one is added below.
                            if (earlier != null && (rowCount >= t.CountRows || earlier.Msg != args.Msg))
                            {
                                RemoveWarningInTable(t, earlier);
                            }

                            if (rowCount < t.CountRows)
                            {
                                AddWarningInTable(t, args);
                            }

                            // A checked parent no longer needs the unchecked-parent message.
                            args = new LogEventArgs(string.Format(GuiStrings.WARNING_5, t.BaseTable.QualifiedName, tref.QualifiedName), LogLevel.Warning, null, t, null);

                            RemoveWarningInTable(t, args);
                        }
                        else
                        {
                            // The parent is known but not selected for generation; this message
                            // carries no TableException tag.
                            var args = new LogEventArgs(string.Format(GuiStrings.WARNING_5, t.BaseTable.QualifiedName, tref.QualifiedName), LogLevel.Warning, null, t, null);
                            
                            AddWarningInTable(t, args);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A column holds at most one message. Each candidate below is set only when the slot is
        /// empty, so an earlier candidate wins, and each is cleared only when its own condition
        /// fails and it is the one in the slot.
        /// </summary>
        public void ValidateColumns(Table t, Column c)
        {
            // An unchecked column loses its message, and the table's foreign key check is skipped.
            if (!c.Checked)
            {
                c.Warning = null;
                return;
            }

            LogEventArgs args = new LogEventArgs(string.Format(GuiStrings.WARNING_3, t.BaseTable.QualifiedName, c.BaseColumn.Name), LogLevel.Warning, null, t, c);
            // The most distinct values the generator can give; a unique generator asked for 50
            // rows against a maximum of 10 gets the warning.
            int max = GeneratorFactory.GetMaxUniqueCount(c, false);

            if (c.Generator != null && c.Generator.Unique && t.CountRows > max)
            {
                if(c.Warning == null)
                    c.Warning = args;
            }
            else if (c.Warning != null && c.Warning.Msg == args.Msg && c.Warning.Level == args.Level)
            {
                this.RemoveWarning(c, args);
            }

            LogEventArgs dbUniqueInfo = new LogEventArgs(string.Format(GuiStrings.INFO_1, c.BaseColumn.Name), LogLevel.Info, null, t, c);

            if (c.Generator != null && c.Generator.DbUnique && !c.Generator.Unique)
            {
                if(c.Warning == null)
                    c.Warning = dbUniqueInfo;
            }
            else if (c.Warning != null && c.Warning.Msg == dbUniqueInfo.Msg && c.Warning.Level == dbUniqueInfo.Level)
            {
                this.RemoveWarning(c, dbUniqueInfo);
            }

            LogEventArgs uniqueInfo = new LogEventArgs(string.Format(GuiStrings.INFO_2, c.BaseColumn.Name, t.BaseTable.QualifiedName), LogLevel.Info, null, t, c);

            // A unique generator on a table that keeps its existing rows gets an information
            // message, since generated values join rows already there.
            if (c.Generator != null && c.Generator.Unique && t.BaseTable.RowCount > 0 && !t.ClearData)
            {
                if (c.Warning == null)
                    c.Warning = uniqueInfo;
            }
            else if (c.Warning != null && c.Warning.Msg == uniqueInfo.Msg && c.Warning.Level == uniqueInfo.Level)
            {
                this.RemoveWarning(c, uniqueInfo);
            }

            ValidateTableErrors(t);
        }

		/// <summary>
		/// With clear data on, adds a message naming the table's single delete trigger or giving
		/// the count of several; with it off, removes the message with the same text.
		/// </summary>
		public void DeleteTriggers(bool isClearData, Table table)
		{
			if (table == null)
			{
				return;
			}

			List<SqlTrigger> list = new List<SqlTrigger>();
			foreach (SqlTrigger sqlTrigger in table.BaseTable.Triggers)
			{
				if (sqlTrigger.IsDelete)
				{
					list.Add(sqlTrigger);
				}
			}
			if (list.Count > 0)
			{
				string text = "";
				string text2 = GuiStrings.IN_ORDER_TO_AVOID_FIRING_TRIGGERS;
				if (list.Count == 1)
				{
					text = string.Format("Table {0} contains delete trigger '{1}'. {2}", table.ToString(), list[0].Name, text2);
				}
				else if (list.Count > 1)
				{
					text = string.Format("Table {0} containts {1} delete triggers. {2}", table.ToString(), list.Count.ToString(), text2);
				}

                LogEventArgs item = new LogEventArgs(text, LogLevel.Info, null, table);
				if (isClearData)
				{
					table.Warnings.Add(item);
                    WarningsManager.Instance.Add(item);
                }
                else
				{
					// The text includes the trigger name or count, so removal finds the stored
					// message only when the delete triggers match those present when it was added.
					item = table.Warnings.FirstOrDefault(w => w.Msg == item.Msg) ?? item;
					table.Warnings.Remove(item);
                    WarningsManager.Instance.Remove(item);
                }
			}
		}

		/// <summary>
		/// Adds or removes the circular dependency warning on table1 only; removal takes the first
		/// message starting with the shared prefix, whichever partner table it names.
		/// </summary>
		internal void CircularDependency(bool isCircularDependency, Table table1, Table table2)
		{
			if (table1 == null || table2 == null)
			{
				return;
			}
			string template = GuiStrings.CIRCULAR_DEPENDENCY_DETECTED_BETWEEN;
			if (isCircularDependency && table1 != null && table2 != null)
			{
				LogEventArgs item = new LogEventArgs(string.Format("{0} {1} and {2}", template, table1.ToString(), table2.ToString()), LogLevel.Warning, null, table1);
				table1.Warnings.Add(item);
                WarningsManager.Instance.Add(item);
            }
            else
			{
				LogEventArgs item2 = table1.Warnings.FirstOrDefault((LogEventArgs w) => w.Msg.StartsWith(template));
				if (item2 != null)
				{
					table1.Warnings.Remove(item2);
                    WarningsManager.Instance.Remove(item2);
                }
			}
			UpdateRow(MainForm.Instance.Grid.GridView.FocusedRowHandle, table1);
		}

        /// <summary>
        /// Checks foreign key links in both directions for clear-data conflicts: first against
        /// parents this table references, then against child tables that reference it.
        /// Self-references are skipped by comparing display names.
        /// </summary>
        internal void RelationsAndDependings(bool clearData, Table table)
        {
            if (table == null)
            {
                return;
            }

            Table table2 = null;

            //relationships PK and FK
            foreach (object obj in table.BaseTable.ForeignKeys)
            {
                SelsaRen.Common.Scripting.SqlForeignKey foreignKey = (SelsaRen.Common.Scripting.SqlForeignKey)obj;
                table2 = GenerateCommon.Instance.Tables.FirstOrDefault((Table t) => t.BaseTable.QualifiedName.Equals(foreignKey.RefTable.QualifiedName) && !table.ToString().Equals(t.ToString()));
                if (table2 != null)
                {
                    string msg = string.Format(GuiStrings.CLEARING_DATA_FOR_TABLE_X_WILL_FAIL_BECAUSE_OF_FK_REF
                                    , table2.ToString()
                                    , foreignKey.Name
                                    , table.ToString()
                                    );

                    // This table keeps its rows while the parent is cleared, so the parent is
                    // warned; when both are cleared, the message is removed from the parent.
                    if (!clearData && table2.ClearData)
                    {
                        LogEventArgs item= new LogEventArgs(msg, LogLevel.Warning, null, table);
                        table2.Warnings.Add(item);
                        WarningsManager.Instance.Add(item);
                    }
                    else
                    {
                        if (clearData && table2.ClearData)
                        {
                            LogEventArgs item= table2.Warnings.FirstOrDefault((LogEventArgs w) => w.Msg == msg);
                            table2.Warnings.Remove(item);
                            WarningsManager.Instance.Remove(item);
                        }
                    }
                }

                if (table2 != null)
                {
                    for (int i = 0; i < MainForm.Instance.Grid.GridView.RowCount; i++)
                    {
                        this.UpdateRow(i, table2);
                    }
                }
            }

            // check in reverse, if another table has column referencing to the this table
            // for example Order_Details(OrderID -> Orders(OrderID)
            foreach (object obj2 in table.BaseTable.References)
            {
                SelsaRen.Common.Scripting.SqlReference reference = (SelsaRen.Common.Scripting.SqlReference)obj2;
                table2 = GenerateCommon.Instance.Tables.FirstOrDefault((Table t) => t.BaseTable.QualifiedName.Equals(reference.FKTable.QualifiedName) && !table.ToString().Equals(t.ToString()));
                if (table2 != null)
                {
                    string msg = string.Format(GuiStrings.CLEARING_DATA_FOR_TABLE_X_WILL_FAIL_BECAUSE_OF_FK_REF
                                    , table.ToString()
                                    , reference.Name
                                    , table2.BaseTable.GetFullNameWithoutSquareBrackets()
                                    );

                    // Warns this table when it is cleared while a referencing child keeps its
                    // data, unless the same text is already present; when neither is cleared the
                    // message is removed, and a cleared child leaves the list unchanged.
                    if (!table2.ClearData & clearData && table.Warnings.Where((LogEventArgs w) => w.Msg.Equals(msg)).Count() == 0)
                    {
                        LogEventArgs item = new LogEventArgs(msg, LogLevel.Warning, null, table);
                        table.Warnings.Add(item);
                        WarningsManager.Instance.Add(item);
                        UpdateRow(MainForm.Instance.Grid.GridView.FocusedRowHandle, table);
                    }
                    else if (!table2.ClearData && !clearData)
                    {
                        LogEventArgs item = table.Warnings.FirstOrDefault((LogEventArgs w) => w.Msg == msg);
                        table.Warnings.Remove(item);
                        WarningsManager.Instance.Remove(item);
                        UpdateRow(MainForm.Instance.Grid.GridView.FocusedRowHandle, table);
                    }
                }
            }
        }

        /// <summary>
        /// Has the main form's grid view recalculate its layout so changed warning lists appear.
        /// </summary>
        private void UpdateRow(int rowHandle, Table table)
        {
            MainForm.Instance.Grid.GridView.LayoutChanged();
        }
	}
}
