/*
 * Lets the user choose where the schema is loaded from: a SQL Server connection through the
 * embedded AxConnectToDb, or a SQL script file picked with a browse button. The checkbox switches
 * between the two, enabling one set of fields and disabling the other. Any edit to either source
 * sets ConnectionDirty, and an edit to the connection fields also drops the cached connection
 * string. CheckCorrectness validates the chosen source before loading, and CheckSQLConnection
 * tests a connection by opening it once. Each constructed control registers itself as the shared
 * Instance.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.Common.Db;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI.Controls;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// Where the schema comes from: a SQL Server database, or a SQL script of CREATE statements
    /// </summary>
    public class AxConnectToDbGenerateDx : XtraUserControl
    {
        /// <summary>
        /// The most recently constructed control, which Instance returns.
        /// </summary>
        private static AxConnectToDbGenerateDx s_instance;
        private readonly CheckBox m_useScript = new CheckBox { Text = "SQL script as metadata source", Dock = DockStyle.Top, Height = 26 };
        private readonly TextBox m_scriptPath = new TextBox { Dock = DockStyle.Fill };
        private readonly Button m_browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
        /// <summary>
        /// The connection string given by an opened project. It is null once the user edits the
        /// connection fields, so ConnectionString then comes from Session.
        /// </summary>
        private string m_connectionString;

        public AxConnectToDbGenerateDx()
        {
            s_instance = this;
            AxConnectToDb = new AxConnectToDb { Dock = DockStyle.Top };
            var scriptRow = new Panel { Dock = DockStyle.Top, Height = 26 };
            // The path box is added before the button so it sits first in the z-order and, being
            // docked Fill, takes whatever width the Right-docked button leaves.
            scriptRow.Controls.Add(m_scriptPath);
            scriptRow.Controls.Add(m_browse);
            var aliases = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            // Filled once here, and filled again from Alias.Aliases each time the list drops down.
            aliases.Items.AddRange(Alias.Aliases.ToArray());
            // the aliases as they are now (alias management may have changed them)
            aliases.DropDown += (sender, e) =>
            {
                aliases.Items.Clear();
                aliases.Items.AddRange(Alias.Aliases.ToArray());
            };
            aliases.SelectedIndexChanged += (sender, e) =>
            {
                if (aliases.SelectedItem != null)
                    AxConnectToDb.ServerName = ((Alias)aliases.SelectedItem).ServerName;
            };
            // Top-docked controls stack with the last one added at the top, so the form reads from
            // top to bottom: label, alias list, connection fields, checkbox, script row.
            Controls.Add(scriptRow);
            Controls.Add(m_useScript);
            Controls.Add(AxConnectToDb);
            Controls.Add(aliases);
            Controls.Add(new Label { Text = GuiStrings.CHOOSE_ALIAS, Dock = DockStyle.Top, Height = 18 });
            Size = new Size(440, 250);
            m_useScript.CheckedChanged += (sender, e) => ShowSource();
            m_browse.Click += OnBrowse;
            AxConnectToDb.Changed += (sender, e) =>
            {
                ConnectionDirty = true;
                m_connectionString = null;
            };
            m_scriptPath.TextChanged += (sender, e) => ConnectionDirty = true;
            // The saved settings are applied after the handlers are attached, so restoring a
            // checked box runs ShowSource and restoring a path marks the source dirty.
            m_useScript.Checked = GlobalOptions.Instance.DatabaseOptions.UseScriptSource;
            m_scriptPath.Text = GlobalOptions.Instance.DatabaseOptions.ScriptSourcePath;
            // This is set explicitly so the first load happens even when the restored values fire
            // no change events. For example, an unchecked box with an empty path fires none.
            ConnectionDirty = true;
            // CheckedChanged does not fire when the box keeps its default unchecked state, so the
            // enabled state is set here directly.
            ShowSource();
        }

        public static AxConnectToDbGenerateDx Instance
        {
            // When no control exists yet, one is constructed, and its constructor stores it in
            // s_instance.
            get { return s_instance ?? new AxConnectToDbGenerateDx(); }
        }

        /// <summary>
        /// The name of the database last connected to
        /// </summary>
        public static string DbName { get; set; }

        /// <summary>
        /// Whether a project is being loaded
        /// </summary>
        public static bool IsProject { get; set; }

        public AxConnectToDb AxConnectToDb { get; private set; }

        /// <summary>
        /// Whether the source changed since it was last loaded
        /// </summary>
        public bool ConnectionDirty { get; set; }

        public bool UseScriptSource
        {
            get { return m_useScript.Checked; }
            set { m_useScript.Checked = value; }
        }

        public string ScriptSourcePath
        {
            get { return m_scriptPath.Text.Trim(); }
            set { m_scriptPath.Text = value; }
        }

        public string ServerName { get; set; }

        public CurrentSession Session
        {
            get { return AxConnectToDb.Session; }
        }

        public string ConnectionString
        {
            // The project's string is preferred while it is cached. Otherwise the string comes
            // from the live fields.
            get { return m_connectionString ?? Session.ConnectionString; }
            set
            {
                // an opened project's connection fills the fields
                var builder = new SqlConnectionStringBuilder(value);
                AxConnectToDb.Session = new CurrentSession(builder.DataSource, builder.InitialCatalog, builder.IntegratedSecurity, builder.UserID, builder.Password);
                // The string is stored after the session is set, so the getter returns it exactly
                // as given rather than rebuilding it from the session.
                m_connectionString = value;
            }
        }

        /// <summary>
        /// The project that reports the loading's progress
        /// </summary>
        public GenerateProject Project
        {
            get { return GenerateCommon.Instance.Project; }
        }

        private void ShowSource()
        {
            AxConnectToDb.Enabled = !m_useScript.Checked;
            m_scriptPath.Enabled = m_browse.Enabled = m_useScript.Checked;
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "SQL scripts (*.sql)|*.sql|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    m_scriptPath.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Whether the fields name a source that can be loaded; says what is missing otherwise
        /// </summary>
        public bool CheckCorrectness()
        {
            string message = null;
            // Only the first problem found is reported. In script mode the server and database
            // fields are not checked at all.
            if (UseScriptSource)
            {
                if (!File.Exists(ScriptSourcePath))
                    message = GuiStrings.SQL_SCRIPT_INVALID_PATH;
            }
            else if (string.IsNullOrEmpty(AxConnectToDb.ServerName))
            {
                message = GuiStrings.SETUP_CONNECTION;
            }
            else if (string.IsNullOrEmpty(AxConnectToDb.DatabaseName))
            {
                message = GuiStrings.DATABASE_EMPTY_ERROR;
            }
            if (message != null)
                MetroMessage.Warning(FindForm(), message);
            // True only when no message was set. In that case no warning is shown.
            return message == null;
        }

        /// <summary>
        /// Opens the connection once: whether it works, and the server and database it reaches
        /// </summary>
        public Tuple<bool, string, string> CheckSQLConnection(SqlConnection connection)
        {
            try
            {
                // The connection belongs to the caller, but it is closed again in every case by
                // the finally block.
                connection.Open();
                return new Tuple<bool, string, string>(true, connection.DataSource, connection.Database);
            }
            catch (Exception e) when (e is SqlException || e is InvalidOperationException)
            {
                // On failure, the server and database are taken from the connection string, so the
                // caller can still name what it tried to reach.
                var builder = new SqlConnectionStringBuilder(connection.ConnectionString);
                return new Tuple<bool, string, string>(false, builder.DataSource, builder.InitialCatalog);
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
