using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// The loaded database in a grid: its tables, grouped under the database, with their columns.
    /// The check boxes choose the tables to generate; the focused row chooses what the settings pane shows.
    /// </summary>
    public class MainGrid : XtraUserControl
    {
        private static MainGrid s_instance;
        private readonly GridControl m_grid = new GridControl { Dock = DockStyle.Fill };

        public MainGrid()
        {
            s_instance = this;
            Dock = DockStyle.Fill;
            Controls.Add(m_grid);
            GridView.ShowSelectionCheckBoxes = true;
            GridView.OptionsBehavior.Editable = false;
            AddColumn("DatabaseName", "Database", null).GroupIndex = 0;
            AddColumn("TableName", "Table", null).GroupIndex = 1;
            AddColumn("ColumnName", "Column", null);
            MainGridColumnVisibility visibility = GlobalOptions.Instance.MainGridColumnVisibility ?? new MainGridColumnVisibility();
            AddColumn("DataType", "Data type", visibility.DataType);
            AddColumn("Keys", "Keys", visibility.Keys);
            AddColumn("Generator", "Generator", visibility.Generator);
            AddColumn("Identity", "Identity", visibility.Identity).ShowAsCheckBox = true;
            AddColumn("Unique", "Unique", visibility.Unique).ShowAsCheckBox = true;
            AddColumn("AllowNull", "Nullable", visibility.Nullable).ShowAsCheckBox = true;
            AddColumn("CheckConstraints", "Constraints", visibility.Constraints).ShowAsCheckBox = true;
            AddColumn("InsertTriggers", "Triggers", visibility.Triggers).ShowAsCheckBox = true;
            AddColumn("Defaults", "Defaults", visibility.Defaults).ShowAsCheckBox = true;
            AddColumn("Warnings", "Warnings", visibility.Warnings);
            GridView.SelectionChanged += (sender, e) => SyncCheckStateToDataSource();
            GridView.FocusedRowChanged += (sender, e) => TreeViewViewModel.OnSelect(false);
        }

        public static MainGrid Instance
        {
            get { return s_instance ?? new MainGrid(); }
        }

        public GridView GridView
        {
            get { return m_grid.MainView; }
        }

        private GridColumn AddColumn(string field, string caption, bool? visible)
        {
            var column = new GridColumn { FieldName = field, Name = field, Caption = caption, Visible = visible != false };
            GridView.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Shows the rows of the catalog again
        /// </summary>
        public void RefreshDataSource()
        {
            m_grid.DataSource = Catalog.Instance.Objects;
        }

        /// <summary>
        /// Shows only the rows of these tables
        /// </summary>
        public void UpdateMainGridDataSource(List<Table> tables)
        {
            m_grid.DataSource = Catalog.Instance.Objects.Where(o => tables.Contains(o.Table)).ToList();
        }

        /// <summary>
        /// Selects (or clears) every row of the view; the tables' check state is kept
        /// </summary>
        public void SelectAllGroups(bool select)
        {
            if (select)
                GridView.SelectAll();
            else
                GridView.ClearSelection();
        }

        /// <summary>
        /// Checks the rows of the tables that are checked
        /// </summary>
        public void SyncCheckStateFromDataSource()
        {
            GridView.BeginUpdate();
            for (int handle = 0; handle < GridView.RowCount; handle++)
            {
                var row = GridView.GetRow(handle) as CatalogObject;
                if (row != null && row.Table.Checked)
                    GridView.SelectRow(handle);
                else
                    GridView.UnselectRow(handle);
            }
            GridView.EndUpdate();
            CheckedTablesChanged();
        }

        private void SyncCheckStateToDataSource()
        {
            var selected = new HashSet<int>(GridView.GetSelectedRows());
            var rows = Enumerable.Range(0, GridView.RowCount).Select(h => new { Row = GridView.GetRow(h) as CatalogObject, Selected = selected.Contains(h) }).Where(r => r.Row != null).ToList();
            foreach (var table in rows.GroupBy(r => r.Row.Table))
                table.Key.Checked = table.Any(r => r.Selected);
            CheckedTablesChanged();
        }

        /// <summary>
        /// After the checked tables change: the generation order of the checked ones, and the status line
        /// </summary>
        private static void CheckedTablesChanged()
        {
            var data = GenerateCommon.Instance.Data;
            if (data != null)
                data.SortedTables = data.getSortedList();
            Forms.MainForm.Instance?.UpdateLabels();
        }

        /// <summary>
        /// Focuses the database row: the settings pane shows the database's settings
        /// </summary>
        public void SelectDatabase()
        {
            if (GridView.GetChildRowCount(-1) > 0)
                GridView.FocusedRowHandle = GridView.GetChildRowHandle(-1, 0);
        }

        /// <summary>
        /// Shows the name of the focused column's new generator
        /// </summary>
        public void UpdateGeneratorCell(string generatorName)
        {
            var row = GridView.GetRow(GridView.FocusedRowHandle) as CatalogObject;
            if (row == null)
                return;
            row.Generator = generatorName;
            GridView.LayoutChanged();
        }
    }
}
