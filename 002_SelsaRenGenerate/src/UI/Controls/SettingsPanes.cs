using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.ViewModel.Common;
using Database = SelsaRen.Generate.Core.Objects.Database;

namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// A titled pane of settings: a property editor of the object the settings belong to
    /// </summary>
    public class SettingsPaneDx : XtraUserControl
    {
        protected SettingsPaneDx(string title, object settings)
        {
            Dock = DockStyle.Fill;
            Size = new Size(420, 420);
            Settings = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = settings, ToolbarVisible = false };
            Controls.Add(Settings);
            Controls.Add(new Label { Text = title, Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft });
        }

        protected PropertyGrid Settings { get; private set; }
    }

    /// <summary>
    /// The database's defaults for its tables, passed on with "Apply settings to tables"
    /// </summary>
    public class AxDatabaseGenerationSettingsDx : SettingsPaneDx
    {
        public AxDatabaseGenerationSettingsDx() : base(GuiStrings.SET_DATABASE_OPTIONS, Database.Instance)
        {
            Database.Instance.Control = this;
            var apply = new Button { Text = GuiStrings.APPLY_SETTINGS_TO_TABLES, Dock = DockStyle.Bottom, Height = 28 };
            apply.Click += (sender, e) => ApplyToTables();
            Controls.Add(apply);
        }

        private static void ApplyToTables()
        {
            Database database = Database.Instance;
            foreach (Table table in GenerateCommon.Instance.Tables ?? new List<Table>())
            {
                table.CountRows = database.RowCount;
                table.AllowNull = database.AllowNull;
                table.PercentageOfNull = database.PercentageOfNull;
                table.ClearData = database.ClearData;
                table.InvalidData = database.InvalidData;
                table.Loop = database.Loop;
                table.Shuffle = database.Shuffle;
                table.Unique = database.Unique;
            }
        }
    }

    /// <summary>
    /// The selected table's generation settings: rows or time, nulls, clearing, errors
    /// </summary>
    public class AxTableGenerationSettingsDx : SettingsPaneDx
    {
        public AxTableGenerationSettingsDx() : base(GuiStrings.SET_TABLE_OPTIONS, GenerateCommon.Instance.Table)
        {
            Settings.PropertyValueChanged += (sender, e) => TestData.Instance.Generate(GenerateCommon.Instance.Table);
        }
    }

    /// <summary>
    /// The selected column's generator: the kinds of generator the column can take, and the settings of the chosen one
    /// </summary>
    public class AxColumnGenerationSettingsDx : SettingsPaneDx
    {
        private readonly ComboBox m_generators = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Column m_column;

        public AxColumnGenerationSettingsDx() : base(GuiStrings.SET_COLUMN_OPTIONS, GenerateCommon.Instance.SelectedColumn.Generator)
        {
            Instance = this;
            m_column = GenerateCommon.Instance.SelectedColumn;
            Controls.Add(m_generators);
            m_generators.BringToFront();
            Settings.BringToFront();
            foreach (DataGeneratorProject.GeneratorType type in Enum.GetValues(typeof(DataGeneratorProject.GeneratorType)))
                m_generators.Items.Add(type);
            m_generators.SelectedItem = m_column.GeneratorType;
            m_generators.SelectedIndexChanged += OnGeneratorChosen;
            Settings.PropertyValueChanged += (sender, e) => Refresh(m_column);
        }

        public static AxColumnGenerationSettingsDx Instance { get; private set; }

        /// <summary>
        /// A server-assigned column (timestamp, computed) takes no generator
        /// </summary>
        public void ClearCombo(Column column)
        {
            m_generators.Items.Clear();
            m_generators.Items.Add(GuiStrings.SERVER_ASSIGNED);
            m_generators.SelectedIndex = 0;
            m_generators.Enabled = false;
            Settings.SelectedObject = null;
        }

        private void OnGeneratorChosen(object sender, EventArgs e)
        {
            if (!(m_generators.SelectedItem is DataGeneratorProject.GeneratorType))
                return;
            var type = (DataGeneratorProject.GeneratorType)m_generators.SelectedItem;
            try
            {
                m_column.Generator = GeneratorFactory.Instance.GetGenerator(m_column, type);
                m_column.GeneratorType = type;
                Settings.SelectedObject = m_column.Generator;
                Refresh(m_column);
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                SelsaRen.Common.UI.Forms.MetroMessage.Warning(FindForm(), ex.Message);
                m_generators.SelectedItem = m_column.GeneratorType;
            }
        }

        private static void Refresh(Column column)
        {
            UIHelper.UpdateTreeview(column);
            TestData.Instance.Generate(GenerateCommon.Instance.Table);
        }
    }

    /// <summary>
    /// The tables the selected table depends on and those that depend on it
    /// </summary>
    public class AxDependencyCheckerDx : XtraUserControl
    {
        public AxDependencyCheckerDx(Table table)
        {
            var list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            list.Columns.Add(GuiStrings.CHOOSE_TABLE, 260);
            list.Columns.Add(GuiStrings.FOREIGN_KEY, 200);
            Controls.Add(list);
            if (table == null)
            {
                list.Items.Add(GuiStrings.SELECT_TABLE_IN_ORDER_TO_PREVIEW_DEP_TABLES);
                return;
            }
            var parents = DependencyChecker.GetParentTables(table).ToList();
            var children = DependencyChecker.GetChildObjects(table).ToList();
            AddGroup(list, string.Format(GuiStrings.PARENT_TABLES_X_COUNT, parents.Count), parents);
            AddGroup(list, string.Format(GuiStrings.CHILD_TABLES_X_COUNT, children.Count), children);
        }

        private static void AddGroup(ListView list, string title, List<DependencyCatalog> tables)
        {
            var group = new ListViewGroup(title);
            list.Groups.Add(group);
            foreach (DependencyCatalog dependency in tables)
                list.Items.Add(new ListViewItem(new[] { dependency.Table.ToString(), dependency.Name }, group));
        }
    }

    /// <summary>
    /// The SQL export's file name template
    /// </summary>
    public class AxOutputOptionsDx : XtraUserControl
    {
        private static AxOutputOptionsDx s_instance;

        public static AxOutputOptionsDx Instance
        {
            get { return s_instance ?? (s_instance = new AxOutputOptionsDx()); }
        }

        /// <summary>
        /// The template with its fields filled: %Database%, %Server%, %Date%, %Time%
        /// </summary>
        public string SetupTemplateString(string template)
        {
            DateTime now = DateTime.Now;
            return (template ?? string.Empty)
                .Replace("%Database%", GenerateCommon.Instance.DatabaseName)
                .Replace("%Server%", GenerateCommon.Instance.Data == null ? string.Empty : GenerateCommon.Instance.Data.ServerName)
                .Replace("%Date%", now.ToString("yyyy-MM-dd"))
                .Replace("%Time%", now.ToString("HHmmss"));
        }
    }

    /// <summary>
    /// The SQL script export's options; remembers the last export folder
    /// </summary>
    public class AxScriptOptionsDx : XtraUserControl
    {
        private static AxScriptOptionsDx s_instance;

        public static AxScriptOptionsDx Instance
        {
            get { return s_instance ?? (s_instance = new AxScriptOptionsDx()); }
        }

        public string LastUsedPath { get; set; }
    }
}
