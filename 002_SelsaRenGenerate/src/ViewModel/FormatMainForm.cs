using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Forms;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SelsaRen.Generate.ViewModel
{
    /// <summary>
    /// Common formate in the MainForm
    /// </summary>
    public class FormatMainForm
    {
        //Singleton
        private static FormatMainForm s_instance;

        /// <summary>
        /// Set properties in constructor
        /// </summary>
        public FormatMainForm()
        {
            // Every construction replaces the shared instance. Instance creates one only when none
            // exists yet.
            s_instance = this;
        }

        /// <summary>
        /// Gets the FormatMainForm instance. Created once.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static FormatMainForm Instance
        {
            get { return s_instance ?? new FormatMainForm(); }
        }

        /// <summary>
        /// Gets or sets the generators TLP.
        /// </summary>
        /// <value>
        /// The generators TLP.
        /// </value>
        public TableLayoutPanel GeneratorsTLP { get; set; }

        /// <summary>
        /// Gets or sets the split cont2.
        /// </summary>
        /// <value>
        /// The split cont2.
        /// </value>
        public SplitContainer SplitCont2 { get; set; }

        /// <summary>
        /// Gets or sets the split cont1.
        /// </summary>
        /// <value>
        /// The split cont1.
        /// </value>
        public SplitContainer SplitCont1 { get; set; }

        /// <summary>
        /// Gets or sets the dependency TLP.
        /// </summary>
        /// <value>
        /// The dependency TLP.
        /// </value>
        public TableLayoutPanel DependencyTLP { get; set; }

        /// <summary>
        /// Gets or sets the dependency splitter.
        /// </summary>
        /// <value>
        /// The dependency splitter.
        /// </value>
        public SplitterPanel DependencySplitter { get; set; }

        /// <summary>
        /// Gets the name of the generator.
        /// </summary>
        /// <param name="column">Column</param>
        /// <returns></returns>
        internal static string GetGeneratorName(Column column)
        {
            try
            {
                // Any exception while inspecting the column yields an empty name.
                return IsServerAssigned(column) ? GuiStrings.SERVER_ASSIGNED : GetName(column.CorrectGenerator);
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string GetName(IGenerator generator)
        {
            return generator is TextGenerator ? (generator as TextGenerator).ToString() : (generator).ToString();
        }
        /// <summary>
        /// Are the values provided by the server.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        public static bool IsServerAssigned(Column column)
        { return column.BaseColumn.IsIdentity || column.BaseColumn.IsTimestamp || column.BaseColumn.IsComputed; }

        /// <summary>
        /// Sets the size of the split container.
        /// </summary>
        /// <param name="control">The control.</param>
        public void SetSplitContainerSize(Control control)
        {
            // The three generation settings panes size the right panel from their preferred width.
            // Any other control is measured at its undocked size.
            if (control is AxDatabaseGenerationSettingsDx || control is AxTableGenerationSettingsDx || control is AxColumnGenerationSettingsDx)
            {
                if (control.PreferredSize.Width > SplitCont2.Panel2.Width)
                {
                    SplitCont2.Panel2MinSize = control.PreferredSize.Width;
                    // Gives the right panel exactly the preferred width, measured from the form
                    // width. For example, a 1200 px form and a 500 px pane give a distance of 700.
                    SplitCont2.SplitterDistance = MainForm.Instance.Width - control.PreferredSize.Width;
                }
                else
                {
                    SplitCont2.Panel2MinSize = control.PreferredSize.Width;
                }
            }
            else
            {
                // Undocking lets Width report the control's own size rather than the panel's. Fill
                // docking is restored below.
                control.Dock = DockStyle.None;

                var size = Math.Max(control.Width, control.PreferredSize.Width);
                if (size > SplitCont2.Panel2.Width)
                {
                    // Leaves 30 px beyond the control. For example, a 1200 px container and size
                    // 500 give a distance of 670.
                    SplitCont2.SplitterDistance = SplitCont2.Width - size - 30;
                    // This minimum uses the control's own width plus 25. When the preferred width
                    // is larger, it can fall below size.
                    SplitCont2.Panel2MinSize = control.Width + 25;
                }
                else
                {
                    SplitCont2.Panel2MinSize = size + 25;
                }

                control.Dock = DockStyle.Fill;
            }

            //Always allow half of the width of the form.
            SplitCont2.Panel1MinSize = MainForm.Instance.Width / 2;
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        internal static string GetDataType(Column column)
        {
            // Prefixes computed columns and strips brackets, e.g. "[nvarchar](50)" becomes
            // "nvarchar(50)", or "computed, int" for a computed column.
            return $"{(column.BaseColumn.IsComputed ? "computed, " : string.Empty)}{column.BaseColumn.TypeStatement.Replace("[", string.Empty).Replace("]", string.Empty)}";
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        internal static string GetKeys(Table table, Column column)
        {
            // The primary-key text comes first. GetFK returns ", Foreign key" for a primary-key
            // column so that the two read as one list.
            return $"{GetPK(column)}{GetFK(table, column)}";
        }

        /// <summary>
        /// Gets the pk.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        private static string GetPK(Column column)
        {
            return column.BaseColumn.InPrimaryKey ? GuiStrings.PRIMARY_KEY : string.Empty;
        }

        /// <summary>
        /// Gets the fk.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        private static string GetFK(Table table, Column column)
        {
            foreach (var fk in table.BaseTable.ForeignKeys)
            {
                for (int i = 0; i < fk.FKColumns.Count; i++)
                {
                    // Each foreign key column is looked up among the generator columns by name.
                    var otherCol = table.Generator.Columns.Find(v => v.BaseColumn.Name.CompareTo(fk.FKColumns[i].Name) == 0);

                    // The primary-key case is tested first, so a column that is both keys gets the
                    // comma-joined suffix instead of the standalone label.
                    if (column.BaseColumn.Name == otherCol.BaseColumn.Name && !string.IsNullOrEmpty(GetPK(column)))
                        return ", Foreign key";

                    if (column.BaseColumn.Name == otherCol.BaseColumn.Name)
                        return GuiStrings.FOREIGN_KEY;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the identity image.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        internal static System.Drawing.Image GetIdentityImage(Column column)
        {
            return column.BaseColumn.IsIdentity ? SelsaRen.Common.UI.IconsExtensions.Small(SelsaRen.Common.UI.Icons.Key, SelsaRen.Common.UI.BackColorType.Error) : null;
        }

        /// <summary>
        /// Gets the unique image.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        internal static System.Drawing.Image GetUniqueImage(Column column)
        {
            return column.IsUnique ? SelsaRen.Common.UI.IconsExtensions.Small(SelsaRen.Common.UI.Icons.Key, SelsaRen.Common.UI.BackColorType.Error) : null;
        }

        /// <summary>
        /// Columns the has checks.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        internal static bool ColumnHasChecks(Table table, Column column)
        {
            // HasChecks guards the loop, so a table without checks never enumerates Checks.
            if (table.BaseTable.HasChecks)
            {
                foreach (var check in table.BaseTable.Checks)
                {
                    if (check.ColumnName == column.BaseColumn.Name)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Columns the has triggers.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        internal static bool ColumnHasTriggers(Table table)
        {
            if (table.BaseTable.HasTriggers)
            {
                foreach (var trigger in table.BaseTable.Triggers)
                {
                    // The result depends on the table only. It is true for any trigger whose
                    // parent is this table, whatever the column.
                    if (trigger.ParentName == table.BaseTable.Name)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Columns the has defaults.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        internal static bool ColumnHasDefaults(Table table)
        {
            // True when any base column has a non-null default value.
            return table.BaseTable.Columns.Any(c => c.DefaultValue != null);
        }

        /// <summary>
        /// Gets or sets the split container for dependency panel.
        /// </summary>
        /// <value>
        /// The split container for dependency panel.
        /// </value>
        public SplitContainer SpDependencies { get; set; }
    }
}
