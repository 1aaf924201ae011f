/*
 * Tests the SSMS add-in's command in two steps. First, the private static Addin.Arguments, reached
 * through reflection, turns an Object Explorer selection into the argument array. Second,
 * Program.Main is started with such arguments on an STA thread against a local TdsServer loaded
 * from a script. While Main runs its message loop, the test polls Application.OpenForms with
 * WaitFor and acts on forms only through Invoke on their own thread: it confirms the notice form,
 * waits for loading to finish, then closes the main form. It then checks Main's return code and
 * the table list kept in GenerateCommon.Instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Common.Extensibility;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.Generate.Addin;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using SqlServer;
using Xunit;

namespace SelsaRen.Tests.Generate
{
    /// <summary>
    /// The SSMS add-in: the arguments its command starts the program with, and the program started with them
    /// (Program.Main on a thread of its own, against the SQL Server stand-in, under the tests' X display)
    /// </summary>
    public class AddinTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public AddinTests()
        {
            Directory.CreateDirectory(m_dir);
            // .NET on Linux takes the per-user data folder from XDG_DATA_HOME, so anything the
            // program stores there goes into the test directory. Dispose clears the variable
            // again.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_dir, "data"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            // Main changes the shared options, so they are reset for later tests.
            GlobalOptions.Instance = new GlobalOptions();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Plain settable properties let each case set only the fields it needs and leave the rest
        /// null.
        /// </summary>
        private class Selection : IObjectExplorerSelection
        {
            public string Server { get; set; }
            public string Database { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
            public string Table { get; set; }
        }

        private static string[] Arguments(Selection selection)
        {
            // Invoke wraps any exception from Arguments in a TargetInvocationException.
            return (string[])typeof(Addin).GetMethod("Arguments", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { selection });
        }

        [Fact]
        public void Command_arguments_carry_the_login_and_the_table_only_when_chosen()
        {
            // The order is "addin", server, database, then user and password only when a login is
            // given, and the table last only when one is chosen.
            Assert.Equal(new[] { "addin", "srv", "Shop" }, Arguments(new Selection { Server = "srv", Database = "Shop" }));
            Assert.Equal(new[] { "addin", "srv", "Shop", "dbo.Order" }, Arguments(new Selection { Server = "srv", Database = "Shop", Table = "dbo.Order" }));
            Assert.Equal(new[] { "addin", "srv", "Shop", "sa", "pw" }, Arguments(new Selection { Server = "srv", Database = "Shop", User = "sa", Password = "pw" }));
            Assert.Equal(new[] { "addin", "srv", "Shop", "sa", "pw", "dbo.Order" },
                Arguments(new Selection { Server = "srv", Database = "Shop", User = "sa", Password = "pw", Table = "dbo.Order" }));
        }

        /// <summary>
        /// Polls up to 600 times at 100 ms, which is about a minute. The timeout message lists each
        /// open form's type name, with + for visible and - for hidden, to show which window the
        /// program stopped on.
        /// </summary>
        private static T WaitFor<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 600; i++)
            {
                T result = value();
                if (result != null)
                    return result;
                Thread.Sleep(100);
            }
            throw new TimeoutException(string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + (f.Visible ? "+" : "-"))));
        }

        [Fact]
        public void Started_by_the_addin_the_window_opens_on_its_database_with_its_table_checked()
        {
            string script = Path.Combine(m_dir, "Shop.sql");
            // Invoice references Customer, so both tables load while only the one named in the
            // arguments is checked.
            File.WriteAllText(script, "CREATE DATABASE Shop\r\nGO\r\nUSE Shop\r\nGO\r\nCREATE TABLE dbo.Customer (CustomerId int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(50) NOT NULL)\r\nGO\r\n" +
                "CREATE TABLE dbo.Invoice (InvoiceId int IDENTITY(1,1) PRIMARY KEY, CustomerId int NOT NULL REFERENCES dbo.Customer(CustomerId))\r\n");
            var store = new Store();
            store.Load(script);
            // Port 0 is passed and the real port is read back from server.Port. The login given
            // here is the one the arguments carry.
            using (var server = new TdsServer(0, "tester", "Secret#1", store))
            {
                server.Start();
                // "host,port" is SQL Server's address form for a given port.
                var args = Arguments(new Selection { Server = "127.0.0.1," + server.Port, Database = "Shop", User = "tester", Password = "Secret#1", Table = "dbo.Invoice" });
                MethodInfo main = typeof(Addin).Assembly.GetType("SelsaRen.Generate.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                // as in a new process: no window and no command-line switches of an earlier test
                typeof(MainForm).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // Resets every public static property of GenerateProcessor: string[] properties
                // become empty arrays, value types their default, and all other types null.
                foreach (var property in typeof(SelsaRen.Generate.Console.GenerateProcessor).GetProperties(BindingFlags.Public | BindingFlags.Static))
                    property.SetValue(null, property.PropertyType == typeof(string[]) ? new string[0] : property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
                // Starts at -1 so a Main that never returns leaves a code that fails the
                // assertion.
                int code = -1;
                var thread = new Thread(() => code = (int)main.Invoke(null, new object[] { args }));
                // Windows Forms needs a single-threaded apartment for its dialogs.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                // the trial notice comes first: continue the trial
                Form notice = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "TrialNoticeForm" && f.Visible));
                // Setting DialogResult on a form shown modally closes it. Invoke runs that on the
                // form's UI thread.
                notice.Invoke(new Action(() => notice.DialogResult = DialogResult.OK));
                // connected when the loading's progress form is gone
                WaitFor(() => GenerateCommon.Instance.Tables != null && GenerateCommon.Instance.Tables.Any(t => t.ToString() == "dbo.Invoice")
                    && !Application.OpenForms.Cast<Form>().Any(f => f is ProgressForm) ? MainForm.Instance : null);
                Thread.Sleep(1000);
                // Closing the main form ends Main's message loop, so Main returns its code.
                MainForm.Instance.Invoke(new Action(() => MainForm.Instance.Close()));
                // Join returns false if Main has not ended within 30 seconds.
                Assert.True(thread.Join(30000));

                Assert.Equal(0, code);
                Assert.Equal(new[] { "dbo.Customer", "dbo.Invoice" }, GenerateCommon.Instance.Tables.Select(t => t.ToString()).OrderBy(n => n));
                // Of the two loaded tables, only the one passed as the last argument is checked.
                Assert.Equal(new[] { "dbo.Invoice" }, GenerateCommon.Instance.Tables.Where(t => t.Checked).Select(t => t.ToString()));
            }
        }
    }
}
