/*
 * Reacts to focus changes in the main form's grid by working out whether the user picked the
 * database, a table or a column. It updates the shared GenerateCommon state and swaps the matching
 * settings control into the generator panel. OnSelect is the entry point: a level-0 group row
 * selects the database, a deeper group row selects a table, and any other row selects a table plus
 * one of its columns. Each branch wraps its settings control in a fill-docked scrollable container
 * before passing it to the main form, then updates the preview pane.
 */
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Logger = SelsaRen.Common.Logging.Logger;

namespace SelsaRen.Generate.ViewModel
{
    /// <summary>
    /// Columns colection model via View
    /// </summary>
    public class TreeViewViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewViewModel" /> class.
        /// </summary>
        public TreeViewViewModel()
        { }

        /// <summary>
        /// Called when [select].
        /// </summary>
        public static void OnSelect(bool isFromSave)
        {
            try
            {
                var common = GenerateCommon.Instance;
                var focusedRowHandle = MainForm.Instance.Grid.GridView.FocusedRowHandle;

                // int.MinValue is treated as no focused row, so the current selection is left
                // unchanged.
                if (focusedRowHandle == int.MinValue)
                {
                    return;
                }

                // The group value is read for every branch, and the table branches pass it to
                // SetCurrentTable to find the table in common.Tables.
                var gridRowVal = MainForm.Instance.Grid.GridView.GetGroupRowValue(focusedRowHandle).ToString();

                if (MainForm.Instance.Grid.GridView.IsGroupRow(focusedRowHandle))
                {
                    if (MainForm.Instance.Grid.GridView.GetRowLevel(focusedRowHandle) == 0)
                    {
                        // Assigning null takes the setter's null path, which skips test data
                        // generation and the dependency pane rebuild. OnSelectDatabase refreshes
                        // that pane itself, passing null.
                        common.Table = null;
                        common.SelectedColumn = null;
                        OnSelectDatabase(isFromSave);
                    }
                    else
                    {
                        common.SelectedColumn = null;
                        // A non-null table regenerates its test data only when it differs from the
                        // current table, but it always rebuilds the dependency pane.
                        common.Table = TestData.Instance.SetCurrentTable(common.Tables, gridRowVal);
                        OnSelectTable(common);
                    }
                }
                else
                {
                    common.Table = TestData.Instance.SetCurrentTable(common.Tables, gridRowVal);
                    // The column is matched by the focused row's ColumnName cell against each
                    // generator column's base name. When nothing matches, the result is null and
                    // the handler attached below throws.
                    var column = GenerateCommon.Instance.SetCurrentColumn(common.Table, MainForm.Instance.Grid.GridView.GetFocusedRowCellValue("ColumnName").ToString());
                    // The same column is stored both in the static
                    // DataGeneratorProject.SelectedColumn and in the shared common state.
                    DataGeneratorProject.SelectedColumn = common.SelectedColumn = column;
                    // Listening for property changes lets an edit to the column's Warning re-run
                    // the warnings manager.
                    common.SelectedColumn.PropertyChanged += new PropertyChangedEventHandler(SelectedColumn_PropertyChanged);

                    OnSelectedColumn(common);
                }
            }
            catch (Exception ex)
            {
                // Any failure during selection is logged and not rethrown.
                Logger.Exception(ex);
            }
        }

        private static void SelectedColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Warning changes are acted on, and every other property name is ignored.
            if (e.PropertyName.Equals(nameof(Column.Warning)))
            {
                WarningsManager.Instance.Manage();
            }            
        }

        /// <summary>
        /// Called when [select column].
        /// </summary>
        /// <param name="common">The common data.</param>
        public static void OnSelectedColumn(GenerateCommon common)
        {
            var main = MainForm.Instance;
            AxColumnGenerationSettingsDx columnGenerationSettingsUserControl = new AxColumnGenerationSettingsDx();

            var xcScroll = new XtraScrollableControl();
            xcScroll.Size = new Size(800, 600);
            xcScroll.Margin = new Padding(0, 0, 0, 0);
            xcScroll.Padding = new Padding(0, 0, 0, 0);
            xcScroll.Dock = DockStyle.Fill;
            xcScroll.AutoScroll = true;

            xcScroll.Controls.Add(columnGenerationSettingsUserControl);
            main.AddControlToPanel(xcScroll);

            // Of the server-assigned kinds, only timestamp and computed columns get ClearCombo
            // here, while identity columns do not.
            if (common.SelectedColumn.BaseColumn.IsTimestamp || common.SelectedColumn.BaseColumn.IsComputed)
            {
                AxColumnGenerationSettingsDx.Instance.ClearCombo(common.SelectedColumn);
            }

            //Stretch all controls.
            foreach (var v in main.GeneratorPanel.Controls[0].Controls[0].Controls)
            {
                (v as Control).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            }

            // the preview shows the column's table
            ShowPreviewTitle(common.Table);
            // The preview takes its column name from the focused grid row, not from
            // common.SelectedColumn.
            AxPreviewDx.Instance.ColumnName = MainForm.Instance.Grid.GridView.GetFocusedRowCellValue("ColumnName").ToString();
            AxPreviewDx.Instance.GvPreview.GridControl.RefreshDataSource();

            if (!string.IsNullOrEmpty(AxPreviewDx.Instance.ColumnName))
            {
                // The preview grid column is looked up by the selected column's base name and is
                // scrolled into view only if it exists.
                var column = AxPreviewDx.Instance.GvPreview.Columns.ColumnByName(common.SelectedColumn.BaseColumn.Name);
                if (column != null)
                    AxPreviewDx.Instance.GvPreview.MakeColumnVisible(column);
            }

            MainForm.Instance.GeneratorPanel.ControlContainer.AutoScroll = true;
        }

        /// <summary>
        /// Called when [select table].
        /// </summary>
        /// <param name="common">The common data.</param>
        public static void OnSelectTable(GenerateCommon common)
        {
            var main = MainForm.Instance;
            AxTableGenerationSettingsDx tableGenerationSettingsUserControl = new AxTableGenerationSettingsDx();

            var xcScroll = new XtraScrollableControl();
            xcScroll.Size = new Size(800, 424);
            xcScroll.Margin = new Padding(0, 0, 0, 0);
            xcScroll.Padding = new Padding(0, 0, 0, 0);
            xcScroll.Dock = DockStyle.Fill;
            xcScroll.AutoScroll = true;

            xcScroll.Controls.Add(tableGenerationSettingsUserControl);
            main.AddControlToPanel(xcScroll);

            ShowPreviewTitle(common.Table);
            // Unlike the column path, the table path asks the test data pane for an export preview
            // of the whole table.
            AxPreviewTestDataPaneDx.Instance.GetExportPreview(common.Table);
        }


        /// <summary>
        /// The preview's caption: the table shown and its number of columns
        /// </summary>
        private static void ShowPreviewTitle(SelsaRen.DataGenerator.Objects.Table table)
        {
            // The count uses group separators. For example, a table with 1234 generator columns
            // shows as "<table text> (1,234 columns)" in an en-US culture.
            AxPreviewDx.Instance.TestDataPreviewTitle = String.Format("{0} ({1} columns)", table.ToString(), table.Generator.Columns.Count.ToString("n0"));
        }

        /// <summary>
        /// Called when [select database].
        /// </summary>
        public static void OnSelectDatabase(bool isFromSave)
        {
            var main = MainForm.Instance;
            // A control already held by Database.Instance is reused, and a new one is built only
            // when none is stored.
            Control db = Core.Objects.Database.Instance.Control ?? new AxDatabaseGenerationSettingsDx();
            var xcScroll = new XtraScrollableControl();
            xcScroll.Size = new Size(800, 424);
            xcScroll.Margin = new Padding(0, 0, 0, 0);
            xcScroll.Padding = new Padding(0, 0, 0, 0);
            xcScroll.Dock = DockStyle.Fill;
            xcScroll.AutoScroll = true;
            xcScroll.Controls.Add(db);
            main.AddControlToPanel(xcScroll);

            // Null leaves the dependency viewer with no source table.
            GenerateCommon.Instance.RefreshDependentObjectsPane(null);

            //Default hide of Panels from Database that are later brought back from Table.
            AxPreviewTestDataPaneDx.Instance.HidePanes();
        }

        /// <summary>
        /// Colors the background.
        /// </summary>
        public static void ColorBackground()
        {
            int idx = AxPreviewDx.SelectedIndex;
            // -1 means no preview column is selected, so nothing is colored or scrolled.
            if (idx == -1)
                return;

            AxPreviewDx.GrdPreviewTable.Columns[idx].AppearanceCell.BackColor = Color.Gainsboro;
            // Scrolls so the selected column sits near the middle of the grid. For example, if the
            // columns before idx span 900 pixels and the grid is 600 wide, LeftCoord becomes 900 -
            // 300 = 600.
            AxPreviewDx.GrdPreviewTable.LeftCoord =
                AxPreviewDx.WidthOfFirstNColumns(idx)
                -
                AxPreviewDx.GrdPreviewTable.GridControl.Width / 2;
        }
    }
}
