// Stand-in for the DevExpress grid this program calls (DevExpress is not served here): a GridControl over a
// Windows Forms DataGridView, whose GridView groups the rows of its data source by the columns that have a
// GroupIndex. Row handles: a data row's handle is its index in the data source; group rows have handles -2, -3, ...;
// -1 stands for the root in GetChildRowCount/GetChildRowHandle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// GridControl owns the DataGridView and its single GridView: setting DataSource or calling
    /// RefreshDataSource makes the view rebuild its group tree from the source rows and then refill
    /// every grid row in LayoutChanged, which a BeginUpdate/EndUpdate pair can hold back until the
    /// last EndUpdate.
    /// </summary>
    public class GridControl : UserControl
    {
        private object m_dataSource;

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = SystemColors.Window,
                AutoGenerateColumns = false
            };
            Controls.Add(Grid);
            MainView = new GridView(this);
        }

        /// <summary>
        /// The Windows Forms grid that shows the view
        /// </summary>
        public DataGridView Grid { get; private set; }

        public GridView MainView { get; private set; }

        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                RefreshDataSource();
            }
        }

        /// <summary>
        /// Reads the data source again and shows it
        /// </summary>
        public void RefreshDataSource()
        {
            MainView.Rebuild();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class AppearanceObjectOptions
    {
        public bool UseBackColor { get; set; }
    }

    public class AppearanceObject
    {
        /// <summary>
        /// Setting BackColor here leaves Options.UseBackColor as it was, unlike DevExpress, which
        /// turns it on. A CustomDrawCell handler must therefore set UseBackColor as well for its
        /// colour to show.
        /// </summary>
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public AppearanceObjectOptions Options { get; } = new AppearanceObjectOptions();
    }

    public class GridColumn
    {
        public GridColumn()
        {
            Visible = true;
            GroupIndex = -1;
            Width = 100;
        }

        public string Name { get; set; }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public bool Visible { get; set; }

        public int Width { get; set; }

        public int MinWidth { get; set; }

        /// <summary>
        /// The level at which the rows are grouped by this column; -1 when they are not
        /// </summary>
        public int GroupIndex { get; set; }

        /// <summary>
        /// Shows a check box for a bool value
        /// </summary>
        public bool ShowAsCheckBox { get; set; }

        public int AbsoluteIndex { get; internal set; }

        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public new void Add(GridColumn column)
        {
            column.AbsoluteIndex = Count;
            base.Add(column);
        }

        public GridColumn ColumnByName(string name)
        {
            return this.FirstOrDefault(c => c.Name == name) ?? this.FirstOrDefault(c => c.FieldName == name);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; private set; }

        public int FocusedRowHandle { get; private set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public class GridOptionsView
    {
        public bool ColumnAutoWidth { get; set; } = true;
    }

    public class GridOptionsBehavior
    {
        /// <summary>
        /// This option has no effect in this stub: the DataGridView is always read-only, whereas
        /// DevExpress lets cells be edited while Editable is true.
        /// </summary>
        public bool Editable { get; set; } = true;
    }

    /// <summary>
    /// Draws the cells itself where Handled is set
    /// </summary>
    public class GraphicsCache
    {
        private readonly Graphics m_graphics;

        public GraphicsCache(Graphics graphics)
        {
            m_graphics = graphics;
        }

        public void FillRectangle(Brush brush, Rectangle rectangle)
        {
            m_graphics.FillRectangle(brush, rectangle);
        }

        public void DrawRectangle(Pen pen, Rectangle rectangle)
        {
            m_graphics.DrawRectangle(pen, rectangle);
        }
    }

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }

        public GridColumn Column { get; internal set; }

        public object CellValue { get; internal set; }

        public Rectangle Bounds { get; internal set; }

        public Graphics Graphics { get; internal set; }

        public GraphicsCache Cache { get; internal set; }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public bool Handled { get; set; }
    }

    public class GridView
    {
        private class Node
        {
            public object Value;
            public int Level;
            public int Handle;
            public bool Expanded = true;
            public readonly List<Node> Groups = new List<Node>();
            public readonly List<int> Rows = new List<int>();

            public IEnumerable<int> AllRows()
            {
                return Rows.Concat(Groups.SelectMany(g => g.AllRows()));
            }
        }

        private readonly DataGridView m_grid;
        private readonly List<Node> m_groups = new List<Node>();
        private readonly HashSet<int> m_selected = new HashSet<int>();
        private Node m_root = new Node { Level = -1 };
        private IList m_rows = new object[0];
        private List<int> m_visible = new List<int>();
        private int m_focused = int.MinValue;
        private int m_updates;
        private bool m_dirty;
        private bool m_filling;

        internal GridView(GridControl control)
        {
            GridControl = control;
            m_grid = control.Grid;
            m_grid.CellClick += OnCellClick;
            m_grid.CellPainting += OnCellPainting;
            m_grid.CurrentCellChanged += OnCurrentCellChanged;
            m_grid.KeyDown += OnKeyDown;
        }

        public GridControl GridControl { get; private set; }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();

        /// <summary>
        /// A first column of check boxes that selects rows (and, on a group row, all its rows)
        /// </summary>
        public bool ShowSelectionCheckBoxes { get; set; }

        public event EventHandler<RowCellCustomDrawEventArgs> CustomDrawCell;

        public event EventHandler<FocusedRowChangedEventArgs> FocusedRowChanged;

        /// <summary>
        /// Raised when the user checks or unchecks rows
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// The number of data rows
        /// </summary>
        public int RowCount
        {
            // This counts only data rows and ignores group rows and collapsed groups, unlike
            // DevExpress, where RowCount counts the rows the view shows, group rows included, and
            // DataRowCount counts the data rows.
            get { return m_rows.Count; }
        }

        public int FocusedRowHandle
        {
            get { return m_focused; }
            set
            {
                int previous = m_focused;
                m_focused = value;
                int index = m_visible.IndexOf(value);
                if (index >= 0 && index < m_grid.Rows.Count && m_grid.ColumnCount > 0)
                {
                    m_filling = true;
                    m_grid.CurrentCell = m_grid.Rows[index].Cells[0];
                    m_filling = false;
                }
                if (previous != value && FocusedRowChanged != null)
                    FocusedRowChanged(this, new FocusedRowChangedEventArgs(previous, value));
            }
        }

        public int LeftCoord
        {
            get { return m_grid.HorizontalScrollingOffset; }
            set { m_grid.HorizontalScrollingOffset = Math.Max(0, value); }
        }

        private IEnumerable<GridColumn> GroupColumns
        {
            get { return Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex); }
        }

        private IEnumerable<GridColumn> ShownColumns
        {
            get { return Columns.Where(c => c.Visible && c.GroupIndex < 0); }
        }

        internal void Rebuild()
        {
            object source = GridControl.DataSource;
            var table = source as DataTable;
            m_rows = table != null ? (IList)table.DefaultView : source as IList ?? new object[0];
            m_selected.RemoveWhere(h => h >= m_rows.Count);
            var expanded = m_groups.Where(g => !g.Expanded).Select(g => g.Level + "\0" + g.Value).ToList();
            m_groups.Clear();
            m_root = new Node { Level = -1 };
            var groupColumns = GroupColumns.ToList();
            for (int i = 0; i < m_rows.Count; i++)
            {
                Node node = m_root;
                foreach (GridColumn column in groupColumns)
                {
                    object value = GetRowCellValue(i, column.FieldName);
                    Node child = node.Groups.FirstOrDefault(g => Equals(g.Value, value));
                    if (child == null)
                    {
                        child = new Node { Value = value, Level = node.Level + 1, Handle = -2 - m_groups.Count };
                        child.Expanded = !expanded.Contains(child.Level + "\0" + value);
                        m_groups.Add(child);
                        node.Groups.Add(child);
                    }
                    node = child;
                }
                node.Rows.Add(i);
            }
            if (m_focused != int.MinValue && !IsValidRowHandle(m_focused))
                m_focused = int.MinValue;
            LayoutChanged();
        }

        private Node GroupOf(int handle)
        {
            if (handle == -1)
                return m_root;
            int index = -2 - handle;
            return index >= 0 && index < m_groups.Count ? m_groups[index] : null;
        }

        private Node ParentOf(int handle)
        {
            return m_groups.Concat(new[] { m_root }).FirstOrDefault(g => g.Rows.Contains(handle) || g.Groups.Any(c => c.Handle == handle));
        }

        public bool IsGroupRow(int rowHandle)
        {
            return rowHandle < -1 && GroupOf(rowHandle) != null;
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            return (rowHandle >= 0 && rowHandle < m_rows.Count) || IsGroupRow(rowHandle);
        }

        /// <summary>
        /// This returns the data source index itself. In DevExpress, row handles follow the sorted
        /// and grouped display order, so a handle and its data source index can differ.
        /// </summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            return dataSourceIndex >= 0 && dataSourceIndex < m_rows.Count ? dataSourceIndex : int.MinValue;
        }

        public int GetRowLevel(int rowHandle)
        {
            Node group = GroupOf(rowHandle);
            if (group != null && rowHandle != -1)
                return group.Level;
            return GroupColumns.Count();
        }

        public object GetRow(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= m_rows.Count)
                return null;
            return m_rows[rowHandle];
        }

        /// <summary>
        /// The value a group row groups by; for a data row, the value of its innermost group
        /// </summary>
        public object GetGroupRowValue(int rowHandle)
        {
            Node group = IsGroupRow(rowHandle) ? GroupOf(rowHandle) : ParentOf(rowHandle);
            return group == null ? null : group.Value;
        }

        public int GetChildRowCount(int rowHandle)
        {
            Node group = GroupOf(rowHandle);
            if (group == null)
                return 0;
            return group.Groups.Count > 0 ? group.Groups.Count : group.Rows.Count;
        }

        public int GetChildRowHandle(int rowHandle, int childIndex)
        {
            Node group = GroupOf(rowHandle);
            if (group == null)
                return int.MinValue;
            if (group.Groups.Count > 0)
                return childIndex < group.Groups.Count ? group.Groups[childIndex].Handle : int.MinValue;
            return childIndex < group.Rows.Count ? group.Rows[childIndex] : int.MinValue;
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            object row = GetRow(rowHandle);
            if (row == null)
                return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row)[fieldName];
            return property == null ? null : property.GetValue(row);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return GetRowCellValue(rowHandle, column.FieldName);
        }

        public object GetFocusedRowCellValue(string fieldName)
        {
            return GetRowCellValue(m_focused, fieldName);
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            if (row == null)
                return;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row)[column.FieldName];
            if (property != null)
            {
                property.SetValue(row, value);
                LayoutChanged();
            }
        }

        private IEnumerable<int> RowsOf(int rowHandle)
        {
            if (rowHandle >= 0)
                return rowHandle < m_rows.Count ? new[] { rowHandle } : new int[0];
            Node group = GroupOf(rowHandle);
            return group == null ? new int[0] : group.AllRows();
        }

        public bool IsRowSelected(int rowHandle)
        {
            var rows = RowsOf(rowHandle).ToList();
            return rows.Count > 0 && rows.All(m_selected.Contains);
        }

        public int[] GetSelectedRows()
        {
            return m_selected.OrderBy(h => h).ToArray();
        }

        public void SelectRow(int rowHandle)
        {
            m_selected.UnionWith(RowsOf(rowHandle));
            LayoutChanged();
        }

        public void UnselectRow(int rowHandle)
        {
            m_selected.ExceptWith(RowsOf(rowHandle));
            LayoutChanged();
        }

        public void SelectAll()
        {
            m_selected.UnionWith(Enumerable.Range(0, m_rows.Count));
            LayoutChanged();
        }

        public void ClearSelection()
        {
            m_selected.Clear();
            LayoutChanged();
        }

        public void ExpandAllGroups()
        {
            m_groups.ForEach(g => g.Expanded = true);
            LayoutChanged();
        }

        public void ExpandGroupLevel(int level)
        {
            m_groups.Where(g => g.Level == level).ToList().ForEach(g => g.Expanded = true);
            LayoutChanged();
        }

        public void CollapseGroupLevel(int level)
        {
            m_groups.Where(g => g.Level == level).ToList().ForEach(g => g.Expanded = false);
            LayoutChanged();
        }

        public void SetRowExpanded(int rowHandle, bool expanded)
        {
            Node group = GroupOf(rowHandle);
            if (group != null && rowHandle != -1)
            {
                group.Expanded = expanded;
                LayoutChanged();
            }
        }

        public void BestFitColumns(bool fast)
        {
            // The fast argument is ignored. Columns are switched to size themselves to their
            // content rather than being fitted once, and the fit lasts only until the next
            // LayoutChanged, which recreates the columns with their own widths.
            foreach (DataGridViewColumn column in m_grid.Columns)
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        }

        public void MakeColumnVisible(GridColumn column)
        {
            int index = ShownColumns.ToList().IndexOf(column) + (ShowSelectionCheckBoxes ? 1 : 0);
            if (index >= 0 && index < m_grid.ColumnCount && m_grid.Rows.Count > 0 && m_grid.Columns[index].Visible)
                m_grid.FirstDisplayedScrollingColumnIndex = index;
        }

        public void BeginUpdate()
        {
            m_updates++;
        }

        public void EndUpdate()
        {
            if (m_updates > 0 && --m_updates == 0 && m_dirty)
                LayoutChanged();
        }

        private void AddVisible(Node node)
        {
            foreach (Node group in node.Groups)
            {
                m_visible.Add(group.Handle);
                if (group.Expanded)
                    AddVisible(group);
            }
            m_visible.AddRange(node.Rows);
        }

        /// <summary>
        /// Shows the rows again: the group rows, the rows of the expanded groups, the check state and the values
        /// </summary>
        public void LayoutChanged()
        {
            if (m_updates > 0)
            {
                m_dirty = true;
                return;
            }
            m_dirty = false;
            m_filling = true;
            try
            {
                var shown = ShownColumns.ToList();
                m_grid.Columns.Clear();
                if (ShowSelectionCheckBoxes)
                    m_grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = string.Empty, Width = 24, Frozen = true });
                foreach (GridColumn column in shown)
                {
                    DataGridViewColumn gridColumn = column.ShowAsCheckBox ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                    gridColumn.HeaderText = column.Caption ?? column.FieldName;
                    gridColumn.Width = Math.Max(column.Width, column.MinWidth);
                    gridColumn.AutoSizeMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet;
                    gridColumn.Tag = column;
                    gridColumn.DefaultCellStyle.BackColor = column.AppearanceCell.BackColor.IsEmpty ? SystemColors.Window : column.AppearanceCell.BackColor;
                    m_grid.Columns.Add(gridColumn);
                }
                m_grid.Rows.Clear();
                m_visible = new List<int>();
                if (m_grid.ColumnCount == 0)
                    return;
                AddVisible(m_root);
                int first = ShowSelectionCheckBoxes ? 1 : 0;
                foreach (int handle in m_visible)
                {
                    var values = new object[m_grid.ColumnCount];
                    if (ShowSelectionCheckBoxes)
                        values[0] = IsRowSelected(handle);
                    if (handle < 0)
                    {
                        Node group = GroupOf(handle);
                        if (values.Length > first)
                            values[first] = new string(' ', group.Level * 4) + (group.Expanded ? "[-] " : "[+] ") + group.Value + " (" + group.AllRows().Count() + ")";
                    }
                    else
                    {
                        for (int i = 0; i < shown.Count; i++)
                        {
                            object value = GetRowCellValue(handle, shown[i].FieldName);
                            values[first + i] = shown[i].ShowAsCheckBox ? (object)(value is bool && (bool)value) : value;
                        }
                    }
                    int index = m_grid.Rows.Add(values);
                    if (handle < 0)
                    {
                        m_grid.Rows[index].DefaultCellStyle.BackColor = SystemColors.Control;
                        m_grid.Rows[index].DefaultCellStyle.Font = new Font(m_grid.Font, FontStyle.Bold);
                    }
                }
                int focused = m_visible.IndexOf(m_focused);
                if (focused >= 0 && m_grid.ColumnCount > 0)
                    m_grid.CurrentCell = m_grid.Rows[focused].Cells[0];
                else
                    m_grid.ClearSelection();
            }
            finally
            {
                m_filling = false;
            }
        }

        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            if (m_filling || m_grid.CurrentCell == null)
                return;
            int index = m_grid.CurrentCell.RowIndex;
            if (index >= 0 && index < m_visible.Count)
                FocusedRowHandle = m_visible[index];
        }

        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= m_visible.Count)
                return;
            int handle = m_visible[e.RowIndex];
            if (ShowSelectionCheckBoxes && e.ColumnIndex == 0)
            {
                if (IsRowSelected(handle))
                    UnselectRow(handle);
                else
                    SelectRow(handle);
                // SelectionChanged is raised only from a click in the check-box column, with
                // EventArgs.Empty. SelectRow, UnselectRow, SelectAll and ClearSelection called
                // from code do not raise it, unlike DevExpress, which raises it for those calls
                // too.
                if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
            }
            else if (handle < 0)
            {
                SetRowExpanded(handle, !GroupOf(handle).Expanded);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsGroupRow(m_focused))
                return;
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Add)
                SetRowExpanded(m_focused, true);
            else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Subtract)
                SetRowExpanded(m_focused, false);
        }

        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (CustomDrawCell == null || e.RowIndex < 0 || e.RowIndex >= m_visible.Count || e.ColumnIndex < 0)
                return;
            var column = m_grid.Columns[e.ColumnIndex].Tag as GridColumn;
            int handle = m_visible[e.RowIndex];
            if (column == null || handle < 0)
                return;
            var args = new RowCellCustomDrawEventArgs
            {
                RowHandle = handle,
                Column = column,
                CellValue = e.Value ?? string.Empty,
                Bounds = e.CellBounds,
                Graphics = e.Graphics,
                Cache = new GraphicsCache(e.Graphics)
            };
            CustomDrawCell(this, args);
            if (args.Handled)
            {
                e.Handled = true;
                return;
            }
            if (args.Appearance.Options.UseBackColor)
                e.CellStyle.BackColor = args.Appearance.BackColor;
            if (!args.Appearance.ForeColor.IsEmpty)
                e.CellStyle.ForeColor = args.Appearance.ForeColor;
        }
    }
}
