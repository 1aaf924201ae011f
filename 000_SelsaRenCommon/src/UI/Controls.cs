/*
 * Builds a WinForms panel of labelled fields for a SQL Server connection and maps it to and from a
 * CurrentSession. The constructor lays out five label and field rows in a two-column table, keeps
 * login and password enabled only under SQL Server authentication, and routes every text or
 * authentication change to one Changed event. The text properties trim their values, except
 * Password.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SelsaRen.Common.UI.Controls
{
    /// <summary>
    /// The base of the products' user controls
    /// </summary>
    public class AxUserControl : XtraUserControl
    {
    }
}

namespace SelsaRen.Common.UI
{
    /// <summary>
    /// The start page's project actions (new, open, recent)
    /// </summary>
    public class AxProjectActions : XtraUserControl
    {
        /// <summary>
        /// Reaches the product's projects for the start page
        /// </summary>
        public interface IProjectAccessorFactory
        {
        }
    }
}

namespace SelsaRen.Common.UI.Controls
{
    using System.Drawing;
    using SelsaRen.Common.Db;

    /// <summary>
    /// The fields of a SQL Server connection: server, authentication, login, password and database
    /// </summary>
    public class AxConnectToDb : AxUserControl
    {
        private readonly TextBox m_server = new TextBox();
        private readonly ComboBox m_authentication = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox m_login = new TextBox();
        private readonly TextBox m_password = new TextBox { UseSystemPasswordChar = true };
        private readonly TextBox m_database = new TextBox();

        public AxConnectToDb()
        {
            // Item order matters: TrustedConnection reads index 0 as Windows authentication and 1
            // as SQL Server authentication.
            m_authentication.Items.AddRange(new object[] { "Windows authentication", "SQL Server authentication" });
            m_authentication.SelectedIndex = 0;
            // Attached after index 0 is selected, so it does not run for that first selection; the
            // next line sets the starting disabled state itself.
            m_authentication.SelectedIndexChanged += (sender, e) => m_login.Enabled = m_password.Enabled = !TrustedConnection;
            m_login.Enabled = m_password.Enabled = false;
            // Labels get a fixed 110-pixel column and the fields take all remaining width.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 5 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, "Server:", m_server);
            AddRow(layout, "Authentication:", m_authentication);
            AddRow(layout, "User name:", m_login);
            AddRow(layout, "Password:", m_password);
            AddRow(layout, "Database:", m_database);
            Controls.Add(layout);
            Size = new Size(420, 150);
            // Changed is raised on every keystroke, not once per finished edit.
            foreach (Control control in new Control[] { m_server, m_login, m_password, m_database })
                control.TextChanged += (sender, e) => OnChanged();
            m_authentication.SelectedIndexChanged += (sender, e) => OnChanged();
        }

        /// <summary>
        /// Each call adds the label, then the control, and the two-column table fills cells left to
        /// right, so each call makes one row in call order.
        /// </summary>
        private static void AddRow(TableLayoutPanel layout, string label, Control control)
        {
            control.Dock = DockStyle.Fill;
            layout.Controls.Add(new Label { Text = label, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            layout.Controls.Add(control);
        }

        /// <summary>
        /// Raised when any field changes
        /// </summary>
        public event System.EventHandler Changed;

        private void OnChanged()
        {
            Changed?.Invoke(this, System.EventArgs.Empty);
        }

        public string ServerName
        {
            get { return m_server.Text.Trim(); }
            set { m_server.Text = value; }
        }

        public string DatabaseName
        {
            get { return m_database.Text.Trim(); }
            set { m_database.Text = value; }
        }

        public bool TrustedConnection
        {
            get { return m_authentication.SelectedIndex == 0; }
            // Setting it raises SelectedIndexChanged, which updates the enabled boxes and raises
            // Changed, but only when the index actually changes.
            set { m_authentication.SelectedIndex = value ? 0 : 1; }
        }

        public string Login
        {
            get { return m_login.Text.Trim(); }
            set { m_login.Text = value; }
        }

        public string Password
        {
            // Returned as typed, spaces included, unlike the other fields.
            get { return m_password.Text; }
            set { m_password.Text = value; }
        }

        /// <summary>
        /// The connection the fields describe
        /// </summary>
        public CurrentSession Session
        {
            // Builds a new CurrentSession on each read, so later edits to the fields do not change
            // a session already returned.
            get { return new CurrentSession(ServerName, DatabaseName, TrustedConnection, Login, Password); }
            set
            {
                // Fields are assigned one by one and each assignment can raise Changed, so
                // listeners may see a mix of old and new values until the last line runs.
                ServerName = value.ServerName;
                DatabaseName = value.DatabaseName;
                TrustedConnection = value.TrustedConnection;
                Login = value.Login;
                Password = value.Password;
            }
        }
    }
}
