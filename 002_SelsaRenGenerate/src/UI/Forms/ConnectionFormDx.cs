/*
 * Builds the connect dialog around an AxConnectToDbGenerateDx control, pre-filled from the saved
 * ProjectOptions, and keeps one shared instance that is recreated once disposed. When Connect is
 * pressed, the chosen source goes into the global database options. For a server connection, the
 * session's server, database and credentials go back to ProjectOptions, and its connection string
 * goes to the control and to ConnectionManager. ConnectionManager's progress form then loads the
 * tables, and the dialog closes with OK only if that succeeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.DataGenerator;
using SelsaRen.Generate.Core.ProjectManagement;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Forms
{
    /// <summary>
    /// The dialog that connects to a database (or a SQL script) and loads its tables
    /// </summary>
    public class ConnectionFormDx : XtraForm
    {
        private static ConnectionFormDx s_instance;

        public ConnectionFormDx()
        {
            // Each new form replaces the one Instance returns.
            s_instance = this;
            Text = GenerateCommon.Instance.ProductName + " - Connect";
            ClientSize = new Size(460, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ConnectToDbGenerate = new AxConnectToDbGenerateDx { Dock = DockStyle.Fill };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 90 };
            var connect = new Button { Text = "Connect", Width = 90 };
            connect.Click += OnConnect;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(connect);
            Controls.Add(ConnectToDbGenerate);
            Controls.Add(buttons);
            // Enter runs OnConnect. Escape presses Cancel, whose DialogResult closes the form
            // without storing anything.
            AcceptButton = connect;
            CancelButton = cancel;
            ConnectToDbGenerate.AxConnectToDb.ServerName = ProjectOptions.ServerName;
            ConnectToDbGenerate.AxConnectToDb.DatabaseName = ProjectOptions.Database;
            ConnectToDbGenerate.AxConnectToDb.TrustedConnection = ProjectOptions.TrustedConnection;
            ConnectToDbGenerate.AxConnectToDb.Login = ProjectOptions.Username;
        }

        public static ConnectionFormDx Instance
        {
            // Returns a new form when there is none or the last one was disposed, so callers can
            // always show the result.
            get { return s_instance == null || s_instance.IsDisposed ? new ConnectionFormDx() : s_instance; }
        }

        public AxConnectToDbGenerateDx ConnectToDbGenerate { get; private set; }

        /// <summary>
        /// The connection of an open project as CurrentSession XML, when it was edited here
        /// </summary>
        public string SafeConnectionString { get; set; }

        public bool IsProjectPassNotSaved { get; set; }

        /// <summary>
        /// Takes the source the user chose and loads its tables; the dialog closes when they are loaded
        /// </summary>
        private void OnConnect(object sender, EventArgs e)
        {
            DatabaseOptions options = GlobalOptions.Instance.DatabaseOptions;
            options.UseScriptSource = ConnectToDbGenerate.UseScriptSource;
            options.ScriptSourcePath = ConnectToDbGenerate.ScriptSourcePath;
            // Only a server connection updates ProjectOptions and the connection strings. A script
            // source is checked instead and leaves them as they were.
            if (!options.UseScriptSource)
            {
                var session = ConnectToDbGenerate.Session;
                ProjectOptions.ServerName = session.ServerName;
                ProjectOptions.Database = session.DatabaseName;
                ProjectOptions.TrustedConnection = session.TrustedConnection;
                // With a trusted connection, the stored login and password are set to empty
                // strings.
                ProjectOptions.Username = session.TrustedConnection ? string.Empty : session.Login;
                ProjectOptions.Password = session.TrustedConnection ? string.Empty : session.Password;
                ConnectToDbGenerate.ConnectionString = session.ConnectionString;
                ConnectionManager.Instance.ConnectionString = session.ConnectionString;
            }
            else if (!ConnectToDbGenerate.CheckCorrectness())
            {
                // An invalid script source keeps the dialog open and nothing is loaded.
                return;
            }
            // Both sources mark the connection dirty before loading, the same step MainForm takes
            // for an add-in start.
            ConnectToDbGenerate.ConnectionDirty = true;
            // DialogResult is set only when loading succeeds, so after a failed load the dialog
            // stays open for another try.
            if (ConnectionManager.Instance.StartProgressForm())
                DialogResult = DialogResult.OK;
        }
    }
}
