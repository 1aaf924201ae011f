/*
 * Builds the main window in code. Nested split containers hold the grid, the generator settings
 * panel, the test-data preview or its placeholder label, the dependency panel and the warnings
 * list, with a menu above and a status line below. On creation the window registers itself as the
 * shared MainForm instance and restores its last size and place and the recent-project list. On
 * close it writes the options and window bounds. Menu commands act on the shared GenerateCommon
 * state, its Project, ConnectionManager and WarningsManager, and then refresh the title, status
 * line and warnings through UpdateLabels and WarningsManager.Manage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using SelsaRen.Activation;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.Exporting;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;
using SelsaRen.Updater;

namespace SelsaRen.Generate.UI.Forms
{
    /// <summary>
    /// The main window: the loaded database's tables and columns in the grid, the settings of the selected
    /// database, table or column beside it, and below the test data, the dependent tables and the warnings.
    /// </summary>
    public class MainForm : XtraForm
    {
        /// <summary>
        /// Set in the constructor. Until then Instance is null, which callers such as
        /// WarningsManager.Manage check for.
        /// </summary>
        private static MainForm s_instance;
        private readonly AxPreviewTestDataPaneDx m_preview = new AxPreviewTestDataPaneDx();
        private readonly Label m_noPreview = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = GuiStrings.CHECK_TABLE_IN_ORDER_TO_PREVIEW_TEST_DATA, Visible = false };
        /// <summary>
        /// Details view with one column, which ShowWarnings fills with one item per warning
        /// message.
        /// </summary>
        private readonly ListView m_warnings = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
        private readonly DockPanel m_warningsPanel = new DockPanel { Dock = DockStyle.Bottom, Height = 130, Text = GuiStrings.WARNING };
        private readonly ToolStripStatusLabel m_status = new ToolStripStatusLabel();
        private readonly ToolStripMenuItem m_recent = new ToolStripMenuItem("Recent projects");

        public MainForm()
        {
            // Registered before the child controls and UpdateLabels run, so later calls can
            // already reach MainForm.Instance.
            s_instance = this;
            Text = GenerateCommon.Instance.Title;
            Size = new Size(1200, 800);
            StartPosition = FormStartPosition.CenterScreen;
            Grid = new MainGrid();
            GeneratorPanel = new DockPanel { Dock = DockStyle.Fill, Text = GuiStrings.GENERATION_OPTIONS };
            DependencyPanel = new DockPanel { Dock = DockStyle.Fill, Text = GuiStrings.NO_DEPENDENT_OBJECTS };
            m_warnings.Columns.Add(GuiStrings.WARNING, 700);
            m_warningsPanel.ControlContainer.Controls.Add(m_warnings);

            // The top split puts the grid left of the settings panel. The bottom split puts the
            // preview (or its placeholder) left of the dependencies and warnings. The horizontal
            // main split stacks top over bottom.
            var top = new SplitContainer { Dock = DockStyle.Fill };
            top.Panel1.Controls.Add(Grid);
            top.Panel2.Controls.Add(GeneratorPanel);
            var bottom = new SplitContainer { Dock = DockStyle.Fill };
            bottom.Panel1.Controls.Add(m_preview);
            bottom.Panel1.Controls.Add(m_noPreview);
            bottom.Panel2.Controls.Add(DependencyPanel);
            bottom.Panel2.Controls.Add(m_warningsPanel);
            var main = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            main.Panel1.Controls.Add(top);
            main.Panel2.Controls.Add(bottom);

            var status = new StatusStrip();
            status.Items.Add(m_status);
            // The fill-docked split is added first; later-added controls dock first, so the menu
            // and status strip take their edges and the split gets the rest.
            Controls.Add(main);
            Controls.Add(CreateMenu());
            Controls.Add(status);
            // Runs before the window is shown, so a saved manual position replaces CenterScreen.
            RestoreSizeAndPosition();
            // Reads the recent-project list from disk for the Recent projects submenu.
            GenerateCommon.Instance.DeserializeObject(RecentFilesManagement.Instance, GenerateCommon.Instance.RecentFilesDeployPath);
            UpdateLabels();
            Load += (sender, e) =>
            {
                // Set on Load, when the containers have their real sizes. The top row gets three
                // fifths of the height (an 800-pixel split gives 480), and both side-by-side
                // splits use three fifths of top's width (1180 gives 708).
                main.SplitterDistance = main.Height * 3 / 5;
                top.SplitterDistance = bottom.SplitterDistance = top.Width * 3 / 5;
            };
            // Shown fires once, so the add-in connection runs once, after the window appears.
            Shown += (sender, e) => ConnectFromAddin();
        }

        /// <summary>
        /// Started by the SSMS add-in: connects to the server and database it names and selects its table
        /// </summary>
        private void ConnectFromAddin()
        {
            var common = GenerateCommon.Instance;
            // A normal start returns here and waits for the user.
            if (!common.IsFromAddin)
                return;
            // Forces a server source in both the global options and the connect dialog, and hands
            // the dialog the connection string ConnectionManager already holds, as OnConnect does
            // for a server.
            GlobalOptions.Instance.DatabaseOptions.UseScriptSource = ConnectionFormDx.Instance.ConnectToDbGenerate.UseScriptSource = false;
            ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionString = ConnectionManager.Instance.ConnectionString;
            ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionDirty = true;
            // If loading fails, the grid, labels and warnings are left as they were.
            if (!ConnectionManager.Instance.StartProgressForm())
                return;
            // A table is selected only when the add-in names one; the database row is focused
            // either way.
            if (common.IsTableSpecifiedInAddin)
                ConnectionManager.Instance.LoadProjectFromSSMS(common.TableNameFromSsms);
            Grid.SelectDatabase();
            UpdateLabels();
            WarningsManager.Instance.Manage();
        }

        /// <summary>
        /// The main window; null until it is created
        /// </summary>
        public static MainForm Instance
        {
            get { return s_instance; }
        }

        public MainGrid Grid { get; private set; }

        public DockPanel GeneratorPanel { get; private set; }

        public DockPanel DependencyPanel { get; private set; }

        /// <summary>
        /// Whether the project changed since it was saved
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// Whether the user cancelled saving the project
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Builds the Project, Generate, View, Tools and Help menus; each item calls a method of
        /// this form or a shared service.
        /// </summary>
        private MenuStrip CreateMenu()
        {
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem(GuiStrings.PROJECT);
            file.DropDownItems.Add(Item(GuiStrings.NEW_PROJECT, NewProject, Keys.Control | Keys.N));
            file.DropDownItems.Add(Item(GuiStrings.OPEN, OpenProject, Keys.Control | Keys.O));
            // Save and Save As share SaveProject, which passes true only for Save As.
            file.DropDownItems.Add(Item(GuiStrings.SAVE, (s, e) => SaveProject(false), Keys.Control | Keys.S));
            file.DropDownItems.Add(Item(GuiStrings.SAVE_AS, (s, e) => SaveProject(true), Keys.None));
            file.DropDownItems.Add(m_recent);
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(Item(GuiStrings.CLOSE, (s, e) => Close(), Keys.Alt | Keys.F4));
            // The recent list is rebuilt each time the Project menu opens, so projects loaded in
            // this session appear.
            file.DropDownOpening += (s, e) => FillRecentProjects();

            var generate = new ToolStripMenuItem(GuiStrings.GENERATE);
            generate.DropDownItems.Add(Item(GuiStrings.EXECUTE, (s, e) => new ExecuteAgainstDatabase().Execute(), Keys.F5));
            generate.DropDownItems.Add(new ToolStripSeparator());
            generate.DropDownItems.Add(Item(GuiStrings.EXPORT_TO_SQL, (s, e) => Export.ToSQL(), Keys.None));
            generate.DropDownItems.Add(Item(GuiStrings.EXPORT_TO_CSV, (s, e) => Export.ToCSV(), Keys.None));
            generate.DropDownItems.Add(Item(GuiStrings.EXPORT_TO_XML, (s, e) => Export.ToXML(), Keys.None));
            generate.DropDownItems.Add(Item("Export to JSON", (s, e) => Export.ToJSON(), Keys.None));
            generate.DropDownItems.Add(Item("Export to Excel", (s, e) => Export.ToExcel(), Keys.None));

            var view = new ToolStripMenuItem(GuiStrings.VIEW);
            view.DropDownItems.Add(Item("DDL script", (s, e) => new TableCreationScript().CreationScript(), Keys.None));
            view.DropDownItems.Add(Item(GuiStrings.EXPAND_ALL, (s, e) => Grid.GridView.ExpandAllGroups(), Keys.None));
            // Collapses the table level of grouping (GroupIndex 1 in MainGrid), so columns fold
            // under their tables.
            view.DropDownItems.Add(Item(GuiStrings.COLLAPSE_ALL, (s, e) => Grid.GridView.CollapseGroupLevel(1), Keys.None));
            view.DropDownItems.Add(Item(GuiStrings.CHECK_ALL, (s, e) => CheckAllTables(true), Keys.None));
            view.DropDownItems.Add(Item(GuiStrings.UNCHECK_ALL, (s, e) => CheckAllTables(false), Keys.None));

            var tools = new ToolStripMenuItem("Tools");
            tools.DropDownItems.Add(Item(GuiStrings.OPTIONS, (s, e) => new OptionsFormDx().ShowDialog(this), Keys.None));
            tools.DropDownItems.Add(Item(GuiStrings.ALIAS_MANAGEMENT, (s, e) => new AliasManagementFormDx().ShowDialog(this), Keys.None));
            tools.DropDownItems.Add(Item(GuiStrings.PRE_PROCESSING_SCRIPT + " / " + GuiStrings.POST_PROCESSING_SCRIPT, (s, e) => new AdditionalScriptsFormDx().ShowDialog(this), Keys.None));
            tools.DropDownItems.Add(Item(GuiStrings.MAP + " CSV...", (s, e) => MapCsv(), Keys.None));

            var help = new ToolStripMenuItem(GuiStrings.HELP);
            help.DropDownItems.Add(Item(GuiStrings.HELP, (s, e) => OpenPage(GuiStrings.HELP_URL), Keys.F1));
            help.DropDownItems.Add(Item(GuiStrings.SUPPORT, (s, e) => OpenPage(GuiStrings.SUPPORT_CENTER), Keys.None));
            help.DropDownItems.Add(Item(GuiStrings.SEND_LOGS, (s, e) => SendLogs(), Keys.None));
            help.DropDownItems.Add(new ToolStripSeparator());
            help.DropDownItems.Add(Item(GuiStrings.GET_UPDATES, (s, e) => ProductUpdater.CheckForUpdates(this), Keys.None));
            help.DropDownItems.Add(Item(GuiStrings.ACTIVATE, (s, e) => ActivationUI.ShowTrialNotice(this, ActivationManager.Instance()), Keys.None));
            help.DropDownItems.Add(Item(GuiStrings.PURCHASE_AND_UPGRADE, (s, e) => OpenPage(GuiStrings.PRODUCT_PAGE), Keys.None));
            help.DropDownItems.Add(new ToolStripSeparator());
            help.DropDownItems.Add(Item(GuiStrings.ABOUT, (s, e) => About(), Keys.None));

            menu.Items.AddRange(new ToolStripItem[] { file, generate, view, tools, help });
            return menu;
        }

        /// <summary>
        /// The shortcut is assigned only when one is given; Keys.None leaves the item without one.
        /// </summary>
        private static ToolStripMenuItem Item(string text, EventHandler handler, Keys keys)
        {
            var item = new ToolStripMenuItem(text, null, handler);
            if (keys != Keys.None)
                item.ShortcutKeys = keys;
            return item;
        }

        private void MapCsv()
        {
            // CSV mapping needs a selected table; without one the user gets a message and no
            // dialog opens.
            if (GenerateCommon.Instance.Table == null)
            {
                MetroMessage.Info(this, GuiStrings.SELECT_TABLE_IN_ORDER_TO_PREVIEW_TEST_DATA);
                return;
            }
            new CsvMappingFormDx(GenerateCommon.Instance.Table).ShowDialog(this);
            // The mapping can change columns, so the warnings are shown again after the dialog
            // closes.
            WarningsManager.Instance.Manage();
        }

        private void OpenPage(string address)
        {
            try
            {
                // Opens the address with the shell's default handler; if that fails, the address
                // is shown in a message so the user can open it by hand.
                System.Diagnostics.Process.Start(address);
            }
            catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is FileNotFoundException)
            {
                MetroMessage.Info(this, address);
            }
        }

        private void SendLogs()
        {
            try
            {
                // Opens a new message in the default mail client, with the product name as
                // subject, escaped for the mailto URI.
                System.Diagnostics.Process.Start("mailto:support@selsaren.example?subject=" + Uri.EscapeDataString(GenerateCommon.Instance.ProductName + " logs"));
            }
            catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is FileNotFoundException)
            {
                // Without a mail client, a message names the log folder instead.
                MetroMessage.Info(this, string.Format(GuiStrings.CountOpenEmailClient, GenerateCommon.Instance.LogFolder));
            }
        }

        private void About()
        {
            var manager = ActivationManager.Instance();
            // The second line says the product is activated or, otherwise, shows the trial days
            // left, such as "Trial: 12 days left".
            MetroMessage.Info(this, string.Format("{0} {1}{2}{3}", GenerateCommon.Instance.ProductName, ProductInfo.Instance.FormatVersion, Environment.NewLine,
                manager.State == ActivationState.Activated ? GuiStrings.PRODUCT_ACTIVATED : string.Format("Trial: {0} days left", manager.TrialDaysLeft)));
        }

        private void CheckAllTables(bool check)
        {
            (GenerateCommon.Instance.Tables ?? new List<DataGenerator.Objects.Table>()).ForEach(t => t.Checked = check);
            // Copies the new check state into the grid's row selection; that step also re-sorts
            // the checked tables for generation. With no tables loaded there is nothing to change.
            Grid.SyncCheckStateFromDataSource();
            UpdateLabels();
        }

        private void NewProject(object sender, EventArgs e)
        {
            GenerateCommon.Instance.IsProject = false;
            // With no tables loaded the dialog opens as New; otherwise it edits the current
            // connection.
            GenerateCommon.Instance.ConnectionFormType = GenerateCommon.Instance.Tables == null ? ViewModel.Common.ConnectionFormType.New : ViewModel.Common.ConnectionFormType.Edit;
            if (ConnectionFormDx.Instance.ShowDialog(this) == DialogResult.OK)
            {
                // a new project is not the file opened before
                GenerateCommon.Instance.ProjectFullPath = null;
                // Focuses the database row, so the settings pane shows the database's settings.
                Grid.SelectDatabase();
                UpdateLabels();
                WarningsManager.Instance.Manage();
            }
        }

        private void OpenProject(object sender, EventArgs e)
        {
            // The project is loaded only when a path comes back.
            string file = GenerateCommon.Instance.Project.OpenOpenFileDialog();
            if (!string.IsNullOrEmpty(file))
                LoadProjectFile(file);
        }

        private void LoadProjectFile(string file)
        {
            // Sets the current project path and loads the file. It then adds the file to the
            // recent list and writes that list to disk at once.
            GenerateCommon.Instance.ProjectFullPath = file;
            GenerateCommon.Instance.Project.StartDeserialization(file);
            GenerateCommon.Instance.Project.AddFileToRecent(file);
            GenerateCommon.Instance.SerializeObject(RecentFilesManagement.Instance, GenerateCommon.Instance.RecentFilesDeployPath);
            UpdateLabels();
            WarningsManager.Instance.Manage();
        }

        private void SaveProject(bool saveAs)
        {
            GenerateCommon.Instance.Project.OpenSaveFileDialog(saveAs);
            UpdateLabels();
        }

        private void FillRecentProjects()
        {
            m_recent.DropDownItems.Clear();
            foreach (var recent in RecentFilesManagement.Instance.RecentProjects)
            {
                string file = recent.FilePath;
                // Each item captures its own path, so each entry loads its own file.
                m_recent.DropDownItems.Add(Item(file, (s, e) => LoadProjectFile(file), Keys.None));
            }
            // An empty list gets one disabled placeholder item.
            if (m_recent.DropDownItems.Count == 0)
                m_recent.DropDownItems.Add(new ToolStripMenuItem(GuiStrings.NO_RECENT_PROJECTS) { Enabled = false });
        }

        /// <summary>
        /// Shows a settings pane in the generator panel
        /// </summary>
        public void AddControlToPanel(XtraScrollableControl control)
        {
            // One settings pane at a time: the previous one is removed from the container before
            // the new one is added.
            GeneratorPanel.ControlContainer.Controls.Clear();
            GeneratorPanel.ControlContainer.Controls.Add(control);
        }

        /// <summary>
        /// Shows the test data, or says that the table has to be checked for it
        /// </summary>
        public void ShowPreview(bool show)
        {
            // Preview and placeholder share the same cell, and exactly one of them is visible.
            m_preview.Visible = show;
            m_noPreview.Visible = !show;
        }

        public void DisablePreview(bool disable)
        {
            m_preview.Enabled = !disable;
        }

        /// <summary>
        /// Shows the information and warnings pane
        /// </summary>
        public void ShowInformation(bool show)
        {
            m_warningsPanel.Visible = show;
        }

        public void ShowWarnings(IEnumerable<LogEventArgs> warnings)
        {
            // Replaces the list with the given warnings and shows the panel even when there are
            // none.
            m_warnings.Items.Clear();
            foreach (LogEventArgs warning in warnings)
                m_warnings.Items.Add(warning.Msg);
            ShowInformation(true);
        }

        /// <summary>
        /// Shows the project's name in the title and the loaded tables in the status bar
        /// </summary>
        public void UpdateLabels()
        {
            Text = GenerateCommon.Instance.Title;
            var tables = GenerateCommon.Instance.Tables;
            // Before any connection, the line asks the user to connect; afterwards it reads like
            // "Sales: 12 tables, 3 checked".
            m_status.Text = tables == null
                ? GuiStrings.ESTABLISH_CONNECTION_TO_RETRIEVE_DATA
                : string.Format("{0}: {1} tables, {2} checked", GenerateCommon.Instance.DatabaseName, tables.Count, tables.Count(t => t.Checked));
        }

        private void RestoreSizeAndPosition()
        {
            var settings = GenerateCommon.Instance.DeserializeObject(LastSessionSettings.Instance, GenerateCommon.Instance.LastSessionSettingsPath) as LastSessionSettings;
            // A missing file or a zero or negative size keeps the default size and centring.
            if (settings == null || settings.Width <= 0 || settings.Height <= 0)
                return;
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(settings.Left, settings.Top, settings.Width, settings.Height);
            // Bounds are set first, so un-maximizing returns the window to the saved place.
            if (settings.Maximized)
                WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Keeps the options and the window's size and place for the next start
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            try
            {
                // Creates the settings folder if needed, then writes the options and the window
                // bounds. An IO error is logged, not shown, and skips the writes after it.
                Directory.CreateDirectory(GenerateCommon.Instance.GenerateLocalAppDirectory);
                GenerateCommon.Instance.SerializeObject(GlobalOptions.Instance, GenerateCommon.Instance.OptionsDeployPath);
                // Takes the window's current size and position just before writing them.
                LastSessionSettings.Instance.GetSizeAndPos(this);
                GenerateCommon.Instance.SerializeObject(LastSessionSettings.Instance, GenerateCommon.Instance.LastSessionSettingsPath);
            }
            catch (IOException ex)
            {
                Logger.Exception(ex);
            }
        }
    }
}
