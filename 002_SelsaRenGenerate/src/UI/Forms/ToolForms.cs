/*
 * Builds editing dialogs on one base form. On OK the base form runs the subclass's Accept and
 * closes only when it returns true; any other close puts back the property values captured when
 * each property grid was made. The subclasses edit and save the global options, check the script
 * paths, edit copies of the server aliases, map a CSV file's columns onto a table's columns
 * through CSV generators, and ask for one line of text. Each subclass adds its main control after
 * the button panel and brings it to the front, so that control fills the space above the buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Controls.MappingWizardControls;
using SelsaRen.Generate.UI.Helpers;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Forms
{
    /// <summary>
    /// A dialog with OK and Cancel below its contents
    /// </summary>
    public class DialogFormDx : XtraForm
    {
        /// <summary>
        /// Cancel closes the form at once through its DialogResult. OK has none, so clicking it
        /// closes the form only by setting DialogResult when Accept returns true. Cancel is added
        /// to the right-to-left panel first, so OK sits to its left.
        /// </summary>
        protected DialogFormDx(string title, Size size)
        {
            Text = GenerateCommon.Instance.ProductName + " - " + title;
            ClientSize = size;
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            var cancel = new Button { Text = GuiStrings.CANCEL, DialogResult = DialogResult.Cancel, Width = 90 };
            var ok = new Button { Text = GuiStrings.OK, Width = 90 };
            ok.Click += (sender, e) =>
            {
                if (Accept())
                    DialogResult = DialogResult.OK;
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(buttons);
            CancelButton = cancel;
            // Any close other than OK, such as Cancel, Esc or the close box, runs every restore
            // action and so undoes the edits made through the grids built by Grid.
            FormClosed += (sender, e) =>
            {
                if (DialogResult != DialogResult.OK)
                    m_restore.ForEach(restore => restore());
            };
        }

        private readonly List<Action> m_restore = new List<Action>();

        /// <summary>
        /// Takes what the dialog shows; false keeps it open
        /// </summary>
        protected virtual bool Accept()
        {
            return true;
        }

        /// <summary>
        /// The settings edited in place; unless the dialog ends with OK, they get back the values they have now
        /// </summary>
        protected PropertyGrid Grid(object settings)
        {
            foreach (System.Reflection.PropertyInfo property in (settings ?? new object()).GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                object value = property.GetValue(settings);
                m_restore.Add(() => property.SetValue(settings, value));
            }
            return new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = settings, ToolbarVisible = false };
        }
    }

    /// <summary>
    /// The options: general, database, SQL script, CSV, JSON, Excel and XML export, and the grid's columns; kept
    /// in the options file
    /// </summary>
    public class OptionsFormDx : DialogFormDx
    {
        /// <summary>
        /// These boxes belong to no grid, so their text reaches the options only in Accept, and a
        /// cancel leaves those paths as they were.
        /// </summary>
        private readonly ButtonEdit m_exportPath = new ButtonEdit { Dock = DockStyle.Top };
        private readonly ButtonEdit m_userDefinedFolder = new ButtonEdit { Dock = DockStyle.Top };

        public OptionsFormDx() : base(GuiStrings.OPTIONS, new Size(560, 520))
        {
            GlobalOptions options = GlobalOptions.Instance;
            // Each options object gets its own tab and grid, so every one is captured for
            // restoring on cancel.
            var tabs = new TabControl { Dock = DockStyle.Fill };
            AddTab(tabs, "General", options.GeneralOptions);
            AddTab(tabs, GuiStrings.DatabaseExportOptions, options.DatabaseOptions);
            AddTab(tabs, GuiStrings.SQLExportOptions, options.ScriptOptions);
            AddTab(tabs, GuiStrings.CSVExportOptions, options.CsvOptions);
            AddTab(tabs, GuiStrings.JSONExportOptions, options.JsonOptions);
            AddTab(tabs, GuiStrings.ExcelExportOptions, options.ExcelOptions);
            AddTab(tabs, GuiStrings.XML_FORMAT, options.XmlOptions);
            AddTab(tabs, GuiStrings.COLUMN_SELECTION, options.MainGridColumnVisibility);
            var paths = new TabPage(GuiStrings.SELECT_FOLDER);
            m_exportPath.Text = options.ScriptOptions.ExportPath;
            m_userDefinedFolder.Text = options.DatabaseOptions.UserDefinedFolder;
            // Top-docked controls stack from the last one added, so the tab reads from the top:
            // the output folder label, the export path box, the user-defined label, then the
            // user-defined folder box.
            paths.Controls.Add(m_userDefinedFolder);
            paths.Controls.Add(new Label { Text = GuiStrings.USER_DEFINED, Dock = DockStyle.Top });
            paths.Controls.Add(m_exportPath);
            paths.Controls.Add(new Label { Text = GuiStrings.SELECT_OUTPUT_FOLDER, Dock = DockStyle.Top });
            tabs.TabPages.Add(paths);
            Controls.Add(tabs);
            tabs.BringToFront();
        }

        private void AddTab(TabControl tabs, string title, object settings)
        {
            var page = new TabPage(title);
            page.Controls.Add(Grid(settings));
            tabs.TabPages.Add(page);
        }

        /// <summary>
        /// Refuses a folder that does not exist; keeps the options for the next start
        /// </summary>
        protected override bool Accept()
        {
            // The export path is checked first, and the user-defined folder only if the export
            // path passes; either failure keeps the dialog open.
            if (!m_exportPath.ValidatePath(this) || !m_userDefinedFolder.ValidatePath(this))
                return false;
            // These are written after the grids' edits, so the boxes decide the two paths even if
            // a grid tab also changed them.
            GlobalOptions.Instance.ScriptOptions.ExportPath = m_exportPath.Text;
            GlobalOptions.Instance.DatabaseOptions.UserDefinedFolder = m_userDefinedFolder.Text;
            // CreateDirectory does nothing when the folder exists; the options are then serialized
            // to the options path and applied to the database view.
            Directory.CreateDirectory(GenerateCommon.Instance.GenerateLocalAppDirectory);
            GenerateCommon.Instance.SerializeObject(GlobalOptions.Instance, GenerateCommon.Instance.OptionsDeployPath);
            GenerateCommon.Instance.ApplySettingsFromOptionsFormToDatabaseView();
            return true;
        }
    }

    /// <summary>
    /// The project's scripts run before and after the data is inserted: a file, or a script kept in the project
    /// </summary>
    public class AdditionalScriptsFormDx : DialogFormDx
    {
        public AdditionalScriptsFormDx() : base(GuiStrings.PRE_PROCESSING_SCRIPT + " / " + GuiStrings.POST_PROCESSING_SCRIPT, new Size(520, 360))
        {
            // The grid edits the shared script service directly, so a cancel relies on the restore
            // actions; bringing the last-added grid to the front makes it fill the space above the
            // buttons.
            Controls.Add(Grid(AdditionalScriptService.Instance));
            Controls[Controls.Count - 1].BringToFront();
        }

        protected override bool Accept()
        {
            var scripts = AdditionalScriptService.Instance;
            // Empty paths mean no script and are skipped; the first path that does not exist is
            // named in a warning, and the dialog stays open.
            foreach (string file in new[] { scripts.PreGenerationScript, scripts.PostGenerationScript }.Where(f => !string.IsNullOrEmpty(f)))
            {
                if (!File.Exists(file))
                {
                    MetroMessage.Warning(this, string.Format(GuiStrings.PH_CANNOT_BE_FOUND, file));
                    return false;
                }
            }
            if (MainForm.Instance != null)
                MainForm.Instance.IsChanged = true;
            return true;
        }
    }

    /// <summary>
    /// The aliases of servers: added, renamed and removed, kept in the alias file
    /// </summary>
    public class AliasManagementFormDx : DialogFormDx
    {
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, LabelEdit = true, MultiSelect = false };
        private readonly List<Alias> m_aliases;

        public AliasManagementFormDx() : base(GuiStrings.ALIAS_MANAGEMENT, new Size(480, 320))
        {
            // The form works on copies holding only Name and ServerName, so adding, renaming and
            // removing leave Alias.Aliases untouched until Accept, and a cancel simply drops the
            // copies.
            m_aliases = Alias.Aliases.Select(a => new Alias { Name = a.Name, ServerName = a.ServerName }).ToList();
            m_list.Columns.Add(GuiStrings.ALIAS, 180);
            m_list.Columns.Add("Server", 260);
            m_list.AfterLabelEdit += OnRenamed;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 110, FlowDirection = FlowDirection.TopDown };
            var server = new TextBox { Width = 100 };
            AddButton(bar, GuiStrings.ADD_ALIAS, () => Add(server.Text.Trim()));
            bar.Controls.Add(new Label { Text = "Server:", AutoSize = true });
            bar.Controls.Add(server);
            // LabelEdit lets the user rename the item text, which is the alias name; with
            // MultiSelect off, SelectedItems[0] is the only selection.
            AddButton(bar, GuiStrings.EDIT_ALIAS, () => { if (m_list.SelectedItems.Count > 0) m_list.SelectedItems[0].BeginEdit(); });
            AddButton(bar, GuiStrings.REMOVE, Remove);
            Controls.Add(m_list);
            Controls.Add(bar);
            m_list.BringToFront();
            Fill();
        }

        private static void AddButton(FlowLayoutPanel bar, string text, Action action)
        {
            var button = new Button { Text = text, Width = 100 };
            button.Click += (sender, e) => action();
            bar.Controls.Add(button);
        }

        private void Fill()
        {
            // Fill rebuilds every row from the copies, and each item keeps its alias in Tag so
            // that renaming and removing can reach it.
            m_list.Items.Clear();
            foreach (Alias alias in m_aliases)
                m_list.Items.Add(new ListViewItem(new[] { alias.Name, alias.ServerName }) { Tag = alias });
        }

        private void Add(string server)
        {
            if (server.Length == 0)
            {
                MetroMessage.Info(this, GuiStrings.ENTER_AT_LEAST_ONE_VALUE);
                return;
            }
            // The first free name is taken: the base name, then the base name with 2, 3 and so on.
            // If the base name and its 2 form are both taken, the new alias gets 3.
            string name = GuiStrings.NEW_ALIAS;
            for (int i = 2; m_aliases.Any(a => a.Name == name); i++)
                name = GuiStrings.NEW_ALIAS + " " + i;
            m_aliases.Add(new Alias { Name = name, ServerName = server });
            Fill();
        }

        private void OnRenamed(object sender, LabelEditEventArgs e)
        {
            // e.Label is null when the edit is cancelled or unchanged. A null, a blank, or a name
            // already used by another alias cancels the edit, and the list shows the old name
            // again. Otherwise the alias is renamed in place through Tag, so no Fill is needed.
            var alias = (Alias)m_list.Items[e.Item].Tag;
            if (string.IsNullOrWhiteSpace(e.Label) || m_aliases.Any(a => a != alias && a.Name == e.Label))
            {
                e.CancelEdit = true;
                return;
            }
            alias.Name = e.Label.Trim();
        }

        private void Remove()
        {
            if (m_list.SelectedItems.Count == 0)
            {
                MetroMessage.Info(this, GuiStrings.NO_ALIASES_SELECTED);
                return;
            }
            m_aliases.Remove((Alias)m_list.SelectedItems[0].Tag);
            Fill();
        }

        protected override bool Accept()
        {
            // This runs only on OK: it replaces the whole shared list with the copies and saves
            // it.
            Alias.Aliases.Clear();
            Alias.Aliases.AddRange(m_aliases);
            Alias.Save();
            return true;
        }
    }

    /// <summary>
    /// Maps the columns of a CSV file onto the selected table's columns: each mapped column takes its values from
    /// its CSV column
    /// </summary>
    public class CsvMappingFormDx : DialogFormDx
    {
        private readonly Table m_table;
        private readonly TextBox m_file = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox m_delimiter = new TextBox { Text = ",", Width = 30, MaxLength = 1 };
        private readonly CheckBox m_header = new CheckBox { Text = GuiStrings.SKIP_FIRST_ROW, Checked = true, AutoSize = true };
        private readonly DataGridView m_map = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false };
        /// <summary>
        /// Its items are UNMAP at index 0 followed by one entry per CSV column, so an item's index
        /// minus one is the zero-based CSV column.
        /// </summary>
        private readonly DataGridViewComboBoxColumn m_csvColumns = new DataGridViewComboBoxColumn { HeaderText = GuiStrings.MAP, Width = 220 };
        /// <summary>
        /// This is the delimiter the header was last read with. Accept uses it rather than the box,
        /// so the mapping matches the column list that was offered.
        /// </summary>
        private char m_readDelimiter = ',';

        public CsvMappingFormDx(Table table) : base(GuiStrings.MAP + " CSV - " + table, new Size(560, 420))
        {
            m_table = table;
            var browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
            browse.Click += (sender, e) => Browse();
            var fileRow = new Panel { Dock = DockStyle.Top, Height = 26 };
            fileRow.Controls.Add(m_file);
            fileRow.Controls.Add(browse);
            var options = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            options.Controls.Add(new Label { Text = GuiStrings.DELIMITER, AutoSize = true });
            options.Controls.Add(m_delimiter);
            options.Controls.Add(m_header);
            // The header is read again only when the box holds exactly one character and the
            // helper finds it differs from the last delimiter read; toggling the skip-first-row
            // box does not read it again.
            m_delimiter.TextChanged += (sender, e) =>
            {
                if (m_delimiter.Text.Length == 1 && CsvMappingHelper.IsDelimiterChanged(m_readDelimiter, m_delimiter.Text[0]))
                    ReadHeader();
            };
            m_map.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = GuiStrings.COLUMN_SELECTION, ReadOnly = true, Width = 220 });
            m_map.Columns.Add(m_csvColumns);
            // There is one mapping row per generator column whose IsServerAssigned check is false;
            // its second cell starts null, and Accept treats null as unmapped.
            foreach (Column column in table.Generator.Columns.Where(c => !FormatMainFormServerAssigned(c)))
                m_map.Rows.Add(column.BaseColumn.Name, null);
            // With this order the file row docks first at the top and the options go under it,
            // while the map, brought to the front, fills the rest above the buttons.
            Controls.Add(m_map);
            Controls.Add(options);
            Controls.Add(fileRow);
            m_map.BringToFront();
        }

        private static bool FormatMainFormServerAssigned(Column column)
        {
            return ViewModel.FormatMainForm.IsServerAssigned(column);
        }

        private void Browse()
        {
            using (var dialog = new OpenFileDialog { Filter = ResourceStrings.CsvFileTypeFilter })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_file.Text = dialog.FileName;
                    ReadHeader();
                }
            }
        }

        /// <summary>
        /// Offers the CSV file's columns: by the names in its first row, else by number
        /// </summary>
        private void ReadHeader()
        {
            if (!File.Exists(m_file.Text) || m_delimiter.Text.Length != 1)
                return;
            m_readDelimiter = m_delimiter.Text[0];
            // Only the first line is read, and it is split on every delimiter; an empty file gives
            // one empty name. Items are numbered from 1 and carry the name only when the first row
            // is a header, so with ';' and the line id;Name;City they are UNMAP, "1: id", "2:
            // Name" and "3: City".
            string first = File.ReadLines(m_file.Text).FirstOrDefault() ?? string.Empty;
            string[] names = first.Split(m_readDelimiter);
            m_csvColumns.Items.Clear();
            m_csvColumns.Items.Add(GuiStrings.UNMAP);
            for (int i = 0; i < names.Length; i++)
                m_csvColumns.Items.Add(string.Format("{0}: {1}", i + 1, m_header.Checked ? names[i].Trim() : string.Empty));
            // Each table column is preselected on the CSV column whose trimmed name matches it,
            // ignoring case, so a column called name gets "2: Name"; with no header or no match it
            // gets UNMAP.
            foreach (DataGridViewRow row in m_map.Rows)
            {
                string name = (string)row.Cells[0].Value;
                int index = Array.FindIndex(names, n => string.Equals(n.Trim(), name, StringComparison.OrdinalIgnoreCase));
                row.Cells[1].Value = index >= 0 && m_header.Checked ? m_csvColumns.Items[index + 1] : m_csvColumns.Items[0];
            }
        }

        /// <summary>
        /// Gives each mapped column a CSV generator reading its CSV column
        /// </summary>
        protected override bool Accept()
        {
            if (!File.Exists(m_file.Text))
            {
                MetroMessage.Warning(this, GuiStrings.PLEASE_SELECT_CSV_FILE);
                return false;
            }
            foreach (DataGridViewRow row in m_map.Rows)
            {
                // IndexOf finds the selected item: -1 for a row never given a value and 0 for
                // UNMAP, and both are skipped; index 2 maps to CSV column 1. Single then requires
                // exactly one generator column with the row's name.
                int index = m_csvColumns.Items.IndexOf(row.Cells[1].Value);
                if (index < 1)
                    continue;
                Column column = m_table.Generator.Columns.Single(c => c.BaseColumn.Name == (string)row.Cells[0].Value);
                MapColumn(m_table, column, m_file.Text, m_readDelimiter, index - 1, m_header.Checked);
            }
            // Test data is generated again for the table, and the main grid's layout is refreshed
            // so the new generators show.
            TestData.Instance.Generate(m_table);
            if (MainForm.Instance != null)
                MainForm.Instance.Grid.GridView.LayoutChanged();
            return true;
        }

        /// <summary>
        /// The column takes the values of the CSV file's column number columnNumber (from 0)
        /// </summary>
        internal static void MapColumn(Table table, Column column, string file, char delimiter, int columnNumber, bool skipFirstRow)
        {
            // The factory supplies the generator for the CSV type, which is cast to ICSVGenerator.
            // Its file, delimiter, zero-based column and header flag are set before the two
            // helpers get the column, and then every catalog entry for the column shows the new
            // generator's name.
            column.Generator = GeneratorFactory.Instance.GetGenerator(column, DataGeneratorProject.GeneratorType.GT_CSV);
            column.GeneratorType = DataGeneratorProject.GeneratorType.GT_CSV;
            var csv = (ICSVGenerator)column.Generator;
            csv.FileName = file;
            csv.Delimeter = delimiter;
            csv.ColumnNumber = columnNumber;
            csv.SkipFirstRow = skipFirstRow;
            UI.Controls.AxTableGenerationSettingsDx.ApplyToColumn(table, column);
            UI.Controls.CsvHelper.ReadyForGenerate(column, csv);
            foreach (CatalogObject row in Catalog.Instance.Objects.Where(o => o.Column == column))
                row.Generator = ViewModel.FormatMainForm.GetGeneratorName(column);
        }
    }
}

namespace SelsaRen.Generate.UI.Forms
{
    /// <summary>
    /// Asks for one line of text
    /// </summary>
    public class PromptFormDx : DialogFormDx
    {
        private readonly TextBox m_text = new TextBox { Dock = DockStyle.Top };

        /// <summary>
        /// The constructor is private, so callers use Ask. The text box is added before the label,
        /// so the label docks first at the top and the box sits below it; the question serves as
        /// both title and label.
        /// </summary>
        private PromptFormDx(string question) : base(question, new Size(360, 100))
        {
            Controls.Add(m_text);
            Controls.Add(new Label { Text = question, Dock = DockStyle.Top });
        }

        public static string Ask(IWin32Window owner, string question)
        {
            using (var prompt = new PromptFormDx(question))
            {
                // Ask returns the typed text on OK and null on any other close; the text is read
                // inside the using block, before the form is disposed.
                return prompt.ShowDialog(owner) == DialogResult.OK ? prompt.m_text.Text : null;
            }
        }
    }
}
