/*
 * Holds the SQL Server connection settings of a session, builds a SqlClient connection string from
 * them, and converts them to and from a single XML element. A password is written to the XML only
 * for a SQL login with a non-empty password. It is encrypted with DPAPI for the current Windows
 * user, so only that user can read it back. Timeout goes into neither the connection string nor
 * the XML.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace SelsaRen.Common.Db
{
    /// <summary>
    /// The connection of a session (server, database, login), kept in project files as XML.
    /// A stored password is encrypted for the current user.
    /// </summary>
    public class CurrentSession
    {
        public CurrentSession()
        {
            // The strings start empty rather than null, and the session defaults to Windows
            // authentication.
            TrustedConnection = true;
            Login = Password = ServerName = DatabaseName = string.Empty;
        }

        public CurrentSession(string dataSource, string database, bool isTrusted, string userId, string password)
        {
            ServerName = dataSource ?? string.Empty;
            DatabaseName = database ?? string.Empty;
            TrustedConnection = isTrusted;
            Login = userId ?? string.Empty;
            Password = password ?? string.Empty;
        }

        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public bool TrustedConnection { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Seconds to wait for the connection
        /// </summary>
        public int Timeout { get; set; } = 15;

        /// <summary>
        /// Whether the session keeps a password
        /// </summary>
        public bool StoreEncryptedPassword
        {
            // Under a trusted connection, a password is never written, even when one is set.
            get { return !TrustedConnection && !string.IsNullOrEmpty(Password); }
        }

        public string ConnectionString
        {
            get
            {
                var builder = new SqlConnectionStringBuilder
                {
                    DataSource = ServerName,
                    InitialCatalog = DatabaseName,
                    IntegratedSecurity = TrustedConnection
                };
                // With integrated security, the login and password are left out of the string even
                // when they are set.
                if (!TrustedConnection)
                {
                    builder.UserID = Login;
                    builder.Password = Password;
                }
                return builder.ConnectionString;
            }
        }

        public string AsXml
        {
            get
            {
                var root = new XElement("CurrentSession",
                    new XAttribute("ServerName", ServerName),
                    new XAttribute("DatabaseName", DatabaseName),
                    new XAttribute("TrustedConnection", TrustedConnection),
                    new XAttribute("Login", Login));
                if (StoreEncryptedPassword)
                {
                    // The password is protected with no extra entropy, in CurrentUser scope, and
                    // stored as Base64 in the attribute.
                    byte[] secret = ProtectedData.Protect(Encoding.UTF8.GetBytes(Password), null, DataProtectionScope.CurrentUser);
                    root.Add(new XAttribute("Password", Convert.ToBase64String(secret)));
                }
                return root.ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                XElement root = XElement.Parse(value);
                ServerName = (string)root.Attribute("ServerName") ?? string.Empty;
                DatabaseName = (string)root.Attribute("DatabaseName") ?? string.Empty;
                // Missing attributes fall back to defaults: empty strings, and a trusted
                // connection when TrustedConnection is absent.
                TrustedConnection = (bool?)root.Attribute("TrustedConnection") ?? true;
                Login = (string)root.Attribute("Login") ?? string.Empty;
                string secret = (string)root.Attribute("Password");
                // Without a Password attribute the password is empty. Unprotect throws a
                // CryptographicException when the data was protected for another user.
                Password = secret == null ? string.Empty
                    : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(secret), null, DataProtectionScope.CurrentUser));
            }
        }
    }
}
