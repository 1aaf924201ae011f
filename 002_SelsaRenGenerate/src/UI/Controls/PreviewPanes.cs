using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators;
using SelsaRen.Generate.Properties;

namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// The test data of the selected table in a grid; the selected column's cells stand out
    /// </summary>
    public class AxPreviewDx : XtraUserControl
    {
        private static AxPreviewDx s_instance;
        private readonly Label m_title = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        private readonly GridControl m_grid = new GridControl { Dock = DockStyle.Fill };

        public AxPreviewDx()
        {
            s_instance = this;
            Dock = DockStyle.Fill;
            Controls.Add(m_grid);
            Controls.Add(m_title);
            PreviewTable = new DataTable("Preview");
            m_grid.MainView.OptionsView.ColumnAutoWidth = false;
            TestDataPreviewTitle = GuiStrings.SELECT_TABLE_IN_ORDER_TO_PREVIEW_TEST_DATA;
        }

        public static AxPreviewDx Instance
        {
            get { return s_instance ?? new AxPreviewDx(); }
        }

        public static GridView GrdPreviewTable
        {
            get { return Instance.GvPreview; }
        }

        /// <summary>
        /// The index of the selected column among the preview's columns; -1 when it has none
        /// </summary>
        public static int SelectedIndex
        {
            get
            {
                GridView view = GrdPreviewTable;
                return view.Columns.FindIndex(c => c.Caption == Instance.ColumnName);
            }
        }

        public GridView GvPreview
        {
            get { return m_grid.MainView; }
        }

        public DataTable PreviewTable { get; private set; }

        public string ColumnName { get; set; } = string.Empty;

        public bool ShouldColor { get; set; }

        public string TestDataPreviewTitle
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public void SetDataSource()
        {
            m_grid.DataSource = PreviewTable;
        }

        public void Clear()
        {
            m_grid.DataSource = null;
        }

        /// <summary>
        /// The width of the preview's first columns, to scroll to a column
        /// </summary>
        public static int WidthOfFirstNColumns(int count)
        {
            return GrdPreviewTable.Columns.Take(count).Sum(c => Math.Max(c.Width, c.MinWidth));
        }
    }

    /// <summary>
    /// The previews of the selected table: its test data, and the data as each export writes it
    /// </summary>
    public class AxPreviewTestDataPaneDx : XtraUserControl
    {
        private static AxPreviewTestDataPaneDx s_instance;
        private readonly TabControl m_tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly List<TabPage> m_exports = new List<TabPage>();
        private readonly TabPage m_excel;

        public AxPreviewTestDataPaneDx()
        {
            s_instance = this;
            Dock = DockStyle.Fill;
            var data = new TabPage("Test data");
            data.Controls.Add(new AxPreviewDx());
            m_tabs.TabPages.Add(data);
            AddExportTab("SQL", t => new SqlExportPreviewData(t));
            AddExportTab("CSV", t => new CsvExportPreviewData(t));
            AddExportTab("XML", t => new XmlExportPreviewData(t));
            AddExportTab("JSON", t => new JsonExportPreviewData(t));
            m_excel = AddExportTab("Excel", t => new ExcelExportPreviewData(t));
            Controls.Add(m_tabs);
        }

        public static AxPreviewTestDataPaneDx Instance
        {
            get { return s_instance ?? new AxPreviewTestDataPaneDx(); }
        }

        /// <summary>
        /// Whether the Excel preview is the one shown
        /// </summary>
        public bool IsExcelPreview
        {
            get { return m_tabs.SelectedTab == m_excel; }
        }

        private TabPage AddExportTab(string name, Func<Table, IPreviewTestData> preview)
        {
            var page = new TabPage(name) { Tag = preview };
            page.Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9f) });
            m_tabs.TabPages.Add(page);
            m_exports.Add(page);
            return page;
        }

        /// <summary>
        /// Writes the table's data as each export would
        /// </summary>
        public void GetExportPreview(Table table)
        {
            foreach (TabPage page in m_exports)
            {
                var preview = (Func<Table, IPreviewTestData>)page.Tag;
                string text;
                try
                {
                    text = preview(table).GetData();
                }
                catch (Exception ex) when (!(ex is OutOfMemoryException))
                {
                    text = ex.Message;
                }
                page.Controls[0].Text = text;
                if (!m_tabs.TabPages.Contains(page))
                    m_tabs.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Leaves only the test data (for the database, which has no preview of its own)
        /// </summary>
        public void HidePanes()
        {
            foreach (TabPage page in m_exports)
                m_tabs.TabPages.Remove(page);
        }
    }
}
