/*
 * Builds the settings panes for generating test data: database and table panes, a column's
 * generator picker, a dependency list, and export options. The database and table panes each put
 * labelled editors in a two-column grid and bind every editor to a property of the object they
 * configure, so edits go straight into that object. Any edit raises the pane's Changed event. On
 * the table pane, that event pushes the table's settings into its column generators, revalidates
 * dependent tables, regenerates test data and refreshes the preview and warnings. The column pane
 * swaps the column's generator when a new kind or a user-defined generator is chosen, and then
 * runs the same column step through ApplyToColumn.
 */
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
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.ViewModel.Common;
using Database = SelsaRen.Generate.Core.Objects.Database;

namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// A titled pane of settings, each field bound to a property of the object the settings belong to
    /// </summary>
    public class SettingsPaneDx : XtraUserControl
    {
        /// <summary>
        /// Labels go in a fixed 170-pixel column and editors fill the rest; AutoSize lets the grid
        /// grow downward by one row for each field added.
        /// </summary>
        private readonly TableLayoutPanel m_fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true, Padding = new Padding(6) };

        /// <summary>
        /// The title label is added after the grid, so Windows Forms docks it first and it sits at
        /// the very top, with the field grid below it.
        /// </summary>
        protected SettingsPaneDx(string title)
        {
            Size = new Size(420, 420);
            m_fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170));
            m_fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Controls.Add(m_fields);
            Controls.Add(new Label { Text = title, Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft });
        }

        /// <summary>
        /// Raised when the user changes a field
        /// </summary>
        protected event EventHandler Changed;

        protected Control AddField(string label, object source, string property, Control editor, string boundProperty)
        {
            editor.Dock = DockStyle.Fill;
            // Formatting is off, and the source is written whenever the editor's property changes,
            // not only when the editor loses focus; the bound object therefore holds the new value
            // before Changed is raised.
            editor.DataBindings.Add(boundProperty, source, property, false, DataSourceUpdateMode.OnPropertyChanged);
            // Validated fires when focus leaves a field that passed validation, for every kind of
            // editor; for a choice this is the only way Changed is raised.
            editor.Validated += (sender, e) => Changed?.Invoke(this, EventArgs.Empty);
            m_fields.Controls.Add(new Label { Text = label, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            m_fields.Controls.Add(editor);
            return editor;
        }

        protected void AddNumber(string label, object source, string property, int maximum)
        {
            // The cast holds because AddField returns the editor it was given; the minimum stays
            // at the NumericUpDown default of 0.
            var number = (NumericUpDown)AddField(label, source, property, new NumericUpDown { Maximum = maximum }, "Value");
            // a typed number is taken when the field is left, after its validation
            number.ValueChanged += (sender, e) => Changed?.Invoke(this, EventArgs.Empty);
        }

        protected void AddCheck(string label, object source, string property)
        {
            var check = (CheckBox)AddField(label, source, property, new CheckBox(), "Checked");
            check.CheckedChanged += (sender, e) => Changed?.Invoke(this, EventArgs.Empty);
        }

        protected void AddChoice(string label, object source, string property, params string[] values)
        {
            // DropDownList lets the user pick only the listed strings; the binding selects
            // whichever listed string equals the bound property's value.
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(values);
            AddField(label, source, property, combo, "SelectedItem");
        }

        /// <summary>
        /// The generation settings a database and its tables share
        /// </summary>
        protected void AddGenerationSettings(object source, string rows)
        {
            // The row-count property name is passed in because the database calls it RowCount and
            // the table calls it CountRows; the null percentage is capped at 100.
            AddNumber(GuiStrings.NUMBER_OF_ROWS, source, rows, int.MaxValue);
            AddCheck(GuiStrings.ALLOW_NULL, source, "AllowNull");
            AddNumber(GuiStrings.PERCENTAGE_OF_NULL, source, "PercentageOfNull", 100);
            AddCheck(GuiStrings.CLEAR_DATA, source, "ClearData");
            AddCheck(GuiStrings.SET_UNIQUE, source, "Unique");
            AddCheck(GuiStrings.SHUFFLE, source, "Shuffle");
            AddCheck(GuiStrings.LOOP, source, "Loop");
            AddChoice(GuiStrings.ON_ERROR, source, "InvalidData", "Stop generation", "Skip row");
        }
    }

    /// <summary>
    /// The database's defaults for its tables, passed on with "Apply settings to tables"
    /// </summary>
    public class AxDatabaseGenerationSettingsDx : SettingsPaneDx
    {
        public AxDatabaseGenerationSettingsDx() : base(GuiStrings.SET_DATABASE_OPTIONS)
        {
            // Registers this pane with the database singleton before the fields are bound to it.
            Database.Instance.Control = this;
            AddGenerationSettings(Database.Instance, "RowCount");
            var apply = new Button { Text = GuiStrings.APPLY_SETTINGS_TO_TABLES, Dock = DockStyle.Top, Height = 28 };
            apply.Click += (sender, e) => ApplyToTables();
            Controls.Add(apply);
            // BringToFront moves the button to the front of the z-order, so it is docked last and
            // sits below the title and the fields.
            apply.BringToFront();
        }

        private static void ApplyToTables()
        {
            Database database = Database.Instance;
            // When no tables are loaded, the loop runs over an empty list and nothing changes.
            foreach (Table table in GenerateCommon.Instance.Tables ?? new List<Table>())
            {
                // Each shared setting is copied from the database to the table; the seed is not
                // among them, so each table keeps its own.
                table.CountRows = database.RowCount;
                table.AllowNull = database.AllowNull;
                table.PercentageOfNull = database.PercentageOfNull;
                table.ClearData = database.ClearData;
                table.InvalidData = database.InvalidData;
                table.Loop = database.Loop;
                table.Shuffle = database.Shuffle;
                table.Unique = database.Unique;
                // The column generators then take the values just copied, as if the table pane had
                // been edited.
                AxTableGenerationSettingsDx.ApplyToColumns(table);
            }
        }
    }

    /// <summary>
    /// The selected table's generation settings: rows, nulls, clearing, unique values and errors
    /// </summary>
    public class AxTableGenerationSettingsDx : SettingsPaneDx
    {
        public AxTableGenerationSettingsDx() : base(GuiStrings.SET_TABLE_OPTIONS)
        {
            // The table is read once, so this pane stays bound to the table that was selected when
            // it was built.
            Table table = GenerateCommon.Instance.Table;
            AddGenerationSettings(table, "CountRows");
            AddNumber(GuiStrings.SEED, table, "Seed", int.MaxValue);
            // Columns are updated first so that the child checks and the regenerated data see the
            // new settings; Manage runs last so it gathers every warning raised above.
            Changed += (sender, e) =>
            {
                ApplyToColumns(table);
                // the tables that reference this one are checked against its rows at once
                foreach (DependencyCatalog child in DependencyChecker.GetChildObjects(table))
                    WarningsManager.Instance.Violation.ValidateTableErrors(child.Table);
                TestData.Instance.Generate(table);
                AxPreviewTestDataPaneDx.Instance.GetExportPreview(table);
                WarningsManager.Instance.Manage();
            };
        }

        /// <summary>
        /// The columns' generators take the table's null, unique and seed settings
        /// </summary>
        internal static void ApplyToColumns(Table table)
        {
            // Columns without a generator are skipped, because ApplyToColumn reads the column's
            // generator.
            foreach (Column column in table.Generator.Columns.Where(c => c.Generator != null))
                ApplyToColumn(table, column);
        }

        internal static void ApplyToColumn(Table table, Column column)
        {
            // Example: a TypeStatement of "xml(CONTENT x)" contains both words once lowercased, so
            // the generator is told the column is not nullable; a plain "xml" column follows its
            // IsNullable flag.
            bool isXmlNullable = column.BaseColumn.TypeStatement.ToLower().Contains("xml") && column.BaseColumn.TypeStatement.ToLower().Contains("content");
            // A column counts as unique when it is marked unique or is part of the primary key.
            column.Generator.SetValuesFromParent(column.Generator, table, column.BaseColumn.IsNullable && !isXmlNullable, column.IsUnique || column.BaseColumn.InPrimaryKey);
            WarningsManager.Instance.Violation.ValidateColumns(table, column);
        }
    }

    /// <summary>
    /// The selected column's generator: the kinds of generator the column can take, and the editor of the chosen one
    /// </summary>
    public class AxColumnGenerationSettingsDx : XtraUserControl
    {
        private readonly ComboBox m_generators = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Panel m_editor = new Panel { Dock = DockStyle.Fill };
        private readonly Column m_column;

        public AxColumnGenerationSettingsDx()
        {
            // The most recently built pane becomes the shared Instance.
            Instance = this;
            Size = new Size(420, 520);
            m_column = GenerateCommon.Instance.SelectedColumn;
            // The Fill editor is added first so it is docked last and takes only the space left
            // after the kind box, the title and the bottom bar.
            Controls.Add(m_editor);
            Controls.Add(m_generators);
            Controls.Add(new Label { Text = GuiStrings.SET_COLUMN_OPTIONS + ": " + m_column, Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft });
            DataGeneratorProject.GeneratorType current = m_column.GeneratorType;
            // The list offers the column's current kind plus every kind for which the factory can
            // build a generator for this column; a null from the factory means the kind does not
            // fit.
            foreach (DataGeneratorProject.GeneratorType type in Enum.GetValues(typeof(DataGeneratorProject.GeneratorType)))
            {
                if (type == current || GeneratorFactory.Instance.GetGenerator(m_column, type) != null)
                    m_generators.Items.Add(type);
            }
            m_generators.FormattingEnabled = true;
            m_generators.Format += (sender, e) =>
            {
                // Drops the first three characters, swaps underscores for spaces and title-cases
                // the rest: GT_USERDEFINED becomes "USERDEFINED", then "userdefined", then
                // "Userdefined".
                if (e.ListItem is DataGeneratorProject.GeneratorType)
                    e.Value = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(e.ListItem.ToString().Substring(3).Replace('_', ' ').ToLowerInvariant());
            };
            // The handler is attached only after the current kind is selected, so opening the pane
            // keeps the column's existing generator.
            m_generators.SelectedItem = current;
            m_generators.SelectedIndexChanged += OnGeneratorChosen;
            Controls.Add(UserDefinedBar());
            ShowEditor();
        }

        /// <summary>
        /// The user-defined generators of the column's type: use one, save the column's generator as one (and share
        /// it as a file), load shared ones, delete one
        /// </summary>
        private Control UserDefinedBar()
        {
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 96 };
            var names = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            Action fill = () =>
            {
                names.Items.Clear();
                // Only the user-defined generators saved for the column's native type are listed;
                // fill runs again after each action so the list shows saves, loads and deletes.
                names.Items.AddRange(UserDefinedHelper.GetGeneratorNamesForType(m_column.BaseColumn.NativeTypeName).ToArray());
            };
            fill();
            bar.Controls.Add(new Label { Text = GuiStrings.USER_DEFINED, AutoSize = true });
            bar.Controls.Add(names);
            AddButton(bar, GuiStrings.APPLY, () =>
            {
                if (names.SelectedItem == null)
                    return;
                m_column.Generator = UserDefinedHelper.GetGenerator((string)names.SelectedItem);
                m_column.GeneratorType = DataGeneratorProject.GeneratorType.GT_USERDEFINED;
                // the kind box shows the user-defined kind without choosing a new generator
                m_generators.SelectedIndexChanged -= OnGeneratorChosen;
                // The user-defined kind may be missing from the factory-built list, so it is added
                // before it is selected.
                if (!m_generators.Items.Contains(m_column.GeneratorType))
                    m_generators.Items.Add(m_column.GeneratorType);
                m_generators.SelectedItem = m_column.GeneratorType;
                m_generators.SelectedIndexChanged += OnGeneratorChosen;
                // Called directly because OnGeneratorChosen was detached while the selection
                // changed.
                OnGeneratorSet();
            });
            AddButton(bar, GuiStrings.SAVE_AS_USER_DEFINED, () => SaveUserDefined(false, fill));
            AddButton(bar, GuiStrings.SAVE_AS_USER_DEFINED + " + share", () => SaveUserDefined(true, fill));
            AddButton(bar, GuiStrings.Load_text_or_csv_file, () =>
            {
                // Several files can be loaded at once; the list is refreshed even when the dialog
                // is cancelled.
                using (var dialog = new OpenFileDialog { Filter = "XML (*.xml)|*.xml", Multiselect = true })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        new UserDefinedHelper().LoadFromFile(dialog.FileNames);
                }
                fill();
            });
            AddButton(bar, GuiStrings.DELETE_USER_DEFINED, () =>
            {
                // A delete happens only when a name is selected and the user answers Yes; in every
                // case the list is refreshed.
                if (names.SelectedItem != null && SelsaRen.Common.UI.Forms.MetroMessage.Question(this, GuiStrings.DELETE_USERDEF_GEN_QUESTION, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    UserDefinedHelper.Delete((string)names.SelectedItem);
                fill();
            });
            return bar;
        }

        private static void AddButton(FlowLayoutPanel bar, string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => action();
            bar.Controls.Add(button);
        }

        private void SaveUserDefined(bool share, Action fill)
        {
            var generator = m_column.Generator as BaseGenerator;
            string name = UI.Forms.PromptFormDx.Ask(this, GuiStrings.SPECIFY_NAME_FOR_THIS_GENERATOR);
            // The name is asked for first; nothing is saved if the generator is not a
            // BaseGenerator or the name is blank.
            if (generator == null || string.IsNullOrWhiteSpace(name))
                return;
            var destinations = new List<string>();
            // Sharing needs a destination folder, and cancelling the folder dialog cancels the
            // whole save.
            if (share)
            {
                var folder = new Dialogs.axFolderBrowserDialog { Description = GuiStrings.SELECT_FOLDER };
                if (folder.ShowDialog(this) != DialogResult.OK)
                    return;
                destinations.Add(folder.SelectedPath);
            }
            generator.SaveAsUserDefined(name.Trim(), m_column.BaseColumn.NativeTypeName, share, destinations);
            // A false IsSave after the save call leads to the warning that the name already
            // exists.
            if (!UserDefinedHelper.IsSave)
                SelsaRen.Common.UI.Forms.MetroMessage.Warning(this, GuiStrings.GENERATOR_NAME_EXIST);
            fill();
        }

        public static AxColumnGenerationSettingsDx Instance { get; private set; }

        /// <summary>
        /// A server-assigned column (timestamp, computed) takes no generator
        /// </summary>
        public void ClearCombo(Column column)
        {
            // The handler is detached and the box is disabled, so the single placeholder entry can
            // never build a generator for this column.
            m_generators.SelectedIndexChanged -= OnGeneratorChosen;
            m_generators.Items.Clear();
            m_generators.Items.Add(GuiStrings.SERVER_ASSIGNED);
            m_generators.SelectedIndex = 0;
            m_generators.Enabled = false;
            m_editor.Controls.Clear();
        }

        private void ShowEditor()
        {
            m_editor.Controls.Clear();
            // Without a generator, the editor area stays empty.
            if (m_column.Generator == null)
                return;
            Control editor = GeneratorsUI.GeneratorEditorDx.For(m_column);
            editor.Dock = DockStyle.Fill;
            m_editor.Controls.Add(editor);
        }

        private void OnGeneratorChosen(object sender, EventArgs e)
        {
            var type = (DataGeneratorProject.GeneratorType)m_generators.SelectedItem;
            // The factory may return null here; OnGeneratorSet then skips ApplyToColumn and
            // ShowEditor shows nothing.
            m_column.Generator = GeneratorFactory.Instance.GetGenerator(m_column, type);
            m_column.GeneratorType = type;
            // A regular-expression generator starts with the default expression for this column
            // instead of an empty one.
            if (m_column.Generator is IRegExpGenerator)
                ((IRegExpGenerator)m_column.Generator).RegExp = StandardGenerators.RegularExpression.DefaultHelper.GetDefaultExpression(m_column);
            OnGeneratorSet();
        }

        /// <summary>
        /// The warnings follow the new generator: the old one's go, the rules and the generator's editor check the new one
        /// as they check each change of it (which refreshes the preview and the warnings)
        /// </summary>
        private void OnGeneratorSet()
        {
            ExceptionHelper.CheckAndAdd(true, $"{m_column.BaseColumn.ParentName}.{m_column.BaseColumn.Name}", null, m_column);
            if (m_column.Generator != null)
                AxTableGenerationSettingsDx.ApplyToColumn(GenerateCommon.Instance.Table, m_column);
            ShowEditor();
            // Each generator editor is told of the change the same way it reports its own edits,
            // which triggers the preview and warning refresh.
            foreach (GeneratorsUI.GeneratorEditorDx editor in m_editor.Controls.OfType<GeneratorsUI.GeneratorEditorDx>())
                editor.OnGeneratorChanged(string.Empty);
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
            // With no table, the list shows a single hint row and no groups.
            if (table == null)
            {
                list.Items.Add(GuiStrings.SELECT_TABLE_IN_ORDER_TO_PREVIEW_DEP_TABLES);
                return;
            }
            var parents = DependencyChecker.GetParentTables(table).ToList();
            var children = DependencyChecker.GetChildObjects(table).ToList();
            // The group titles include the number of parent and child tables.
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
            // Created on first access and reused after that.
            get { return s_instance ?? (s_instance = new AxOutputOptionsDx()); }
        }

        /// <summary>
        /// The template with its fields filled: %Database%, %Server%, %Date%, %Time%
        /// </summary>
        public string SetupTemplateString(string template)
        {
            return FillTemplate(template);
        }

        /// <summary>
        /// The same, without the pane (the command line's one-file SQL export)
        /// </summary>
        public static string FillTemplate(string template)
        {
            // The time is read once, so the date and time fields agree even if the clock crosses
            // midnight during the replacements.
            DateTime now = DateTime.Now;
            // A null template becomes empty and a missing connection leaves %Server% blank;
            // matching is case-sensitive. Example: "%Database%_%Time%.sql" for database Sales at
            // 14:05:09 gives "Sales_140509.sql".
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

        /// <summary>
        /// Null until an export stores a folder here.
        /// </summary>
        public string LastUsedPath { get; set; }
    }
}
