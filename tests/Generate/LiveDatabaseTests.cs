/*
 * These tests drive the command-line entry point against a TDS server started in-process on a free
 * port. The server is loaded from a Shop schema the test writes: customers, orders that reference
 * them, and a sales.Tag table with a unique name and a trigger. Each test calls Run with
 * command-line switches, then checks the result either through Column, which queries the server
 * over SqlConnection, or by reading the generated script files. Run rebuilds the options before
 * every call, so several runs in one test do not inherit settings, and Dispose stops the server
 * and removes the folder.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using SelsaRen.DataGenerator;
using SelsaRen.Generate.ViewModel.Common;
using SelsaRen.Generate.Console;
using SelsaRen.Generate.UI.Cli;
using SqlServer;
using Xunit;

namespace SelsaRen.Tests.Generate
{
    /// <summary>
    /// Command-line runs against a live database: the SQL Server stand-in, on a port of this machine, with a schema of
    /// the test's own
    /// </summary>
    public class LiveDatabaseTests : IDisposable
    {
        /// <summary>
        /// The script is split into batches at GO, and the USE lets the later tables land in Shop.
        /// Keys are identity columns, so the server hands out 1, 2, ... in insert order, which the
        /// foreign-key and query tests rely on. The trigger gives the /dit test a schema-qualified
        /// trigger to disable.
        /// </summary>
        private const string Schema = @"
CREATE DATABASE Shop
GO
USE Shop
GO
CREATE TABLE dbo.Customer (
  CustomerId int IDENTITY(1,1) PRIMARY KEY,
  FirstName nvarchar(50) NOT NULL,
  Email varchar(100) NULL UNIQUE,
  Age int NULL CHECK (Age BETWEEN 18 AND 99),
  Balance decimal(10, 2) NOT NULL,
  Joined datetime NOT NULL
)
GO
CREATE TABLE dbo.[Order] (
  OrderId int IDENTITY(1,1) PRIMARY KEY,
  CustomerId int NOT NULL REFERENCES dbo.Customer(CustomerId),
  Paid bit NOT NULL,
  Token uniqueidentifier NOT NULL
)
GO
CREATE SCHEMA sales
GO
CREATE TABLE sales.Tag (TagId int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(40) NOT NULL UNIQUE)
GO
CREATE TRIGGER sales.trTag ON sales.Tag AFTER INSERT AS SELECT 1
";
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly TdsServer m_server;

        public LiveDatabaseTests()
        {
            Directory.CreateDirectory(m_dir);
            // The XDG user-data folder is pointed into the temp folder, so data kept there during
            // a run stays inside the test and is removed with it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_dir, "data"));
            string script = Path.Combine(m_dir, "Shop.sql");
            File.WriteAllText(script, Schema);
            var store = new Store();
            store.Load(script);
            // Port 0 lets the server take a free port, read back through Port. The login here is
            // the one every run and every Column connection pass.
            m_server = new TdsServer(0, "tester", "Secret#1", store);
            m_server.Start();
        }

        public void Dispose()
        {
            // The environment variable and global options are reset after the server stops, so
            // tests in other classes start from defaults.
            m_server.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            GlobalOptions.Instance = new GlobalOptions();
            Directory.Delete(m_dir, true);
        }

        private string Server
        {
            get { return "/s:127.0.0.1," + m_server.Port; }
        }

        /// <summary>
        /// The program's entry methods are non-public statics, so they are reached by reflection.
        /// InitializeOptions must run on the new GlobalOptions before RunCli, whose int result is
        /// the process exit code, 0 on success. Exceptions thrown inside come out wrapped in
        /// TargetInvocationException.
        /// </summary>
        private int Run(params string[] args)
        {
            Type program = typeof(GenerateProcessor).Assembly.GetType("SelsaRen.Generate.Program");
            GlobalOptions.Instance = new GlobalOptions();
            program.GetMethod("InitializeOptions", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            return (int)program.GetMethod("RunCli", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Each call opens its own connection and returns the first column of every row. It also
        /// serves to run INSERT statements, which yield no rows and so an empty array.
        /// </summary>
        private object[] Column(string sql)
        {
            using (var connection = new SqlConnection("Data Source=127.0.0.1," + m_server.Port + ";Initial Catalog=Shop;User ID=tester;Password=Secret#1"))
            {
                connection.Open();
                using (var reader = new SqlCommand(sql, connection).ExecuteReader())
                {
                    var values = new System.Collections.Generic.List<object>();
                    while (reader.Read())
                        values.Add(reader.GetValue(0));
                    return values.ToArray();
                }
            }
        }

        [Fact]
        public void Rows_go_into_the_database_and_keep_its_keys_and_checks()
        {
            Assert.Equal(0, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:database", "/r:6"));

            var customers = Column("SELECT CustomerId FROM dbo.Customer").Select(Convert.ToInt32).ToList();
            Assert.Equal(6, customers.Count);
            Assert.All(Column("SELECT CustomerId FROM dbo.[Order]"), id => Assert.Contains(Convert.ToInt32(id), customers));
            Assert.All(Column("SELECT Age FROM dbo.Customer WHERE Age IS NOT NULL"), age => Assert.InRange(Convert.ToInt32(age), 18, 99));
            // Six orders with six distinct tokens show that the uniqueidentifier values do not
            // repeat.
            Assert.Equal(6, Column("SELECT Token FROM dbo.[Order]").Distinct().Count());
        }

        [Fact]
        public void Live_schema_to_a_file_and_clearing_before_inserting_again()
        {
            Assert.Equal(0, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:database", "/r:3"));
            string pre = Path.Combine(m_dir, "pre.sql");
            // The pre-script inserts a row and deletes it again, while the post-script renames
            // every customer. So 4 rows named Post afterwards show that both scripts ran and that
            // /c cleared the first run's 3 rows rather than adding to them.
            File.WriteAllText(pre, "INSERT INTO dbo.Customer (FirstName, Balance, Joined) VALUES (N'Pre', 1, '2020-01-01')\r\nGO\r\nDELETE FROM dbo.Customer WHERE FirstName = N'Pre'\r\nGO\r\n");
            string post = Path.Combine(m_dir, "post.sql");
            File.WriteAllText(post, "UPDATE dbo.Customer SET FirstName = N'Post'");
            Assert.Equal(0, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:sql", "/on:" + Path.Combine(m_dir, "sql"), "/ot2:database", "/r:4", "/c",
                "/bu:" + m_dir, "/prs:" + pre, "/pos:" + post));

            Assert.Equal(4, File.ReadAllLines(Path.Combine(m_dir, "sql", "Customer.sql")).Count(l => l.StartsWith("INSERT INTO", StringComparison.Ordinal)));
            Assert.Equal(4, Column("SELECT CustomerId FROM dbo.Customer").Length);
            Assert.Equal(4, Column("SELECT OrderId FROM dbo.[Order]").Length);
            // /bu writes the database backup into the given folder under the database name.
            Assert.True(File.Exists(Path.Combine(m_dir, "Shop.bak")));
            Assert.All(Column("SELECT FirstName FROM dbo.Customer"), name => Assert.Equal("Post", name));
        }

        [Fact]
        public void Foreign_keys_take_the_parents_existing_rows_when_the_parent_is_not_generated()
        {
            Column("INSERT INTO dbo.Customer (FirstName, Balance, Joined) VALUES (N'Ann', 1, '2020-01-01'), (N'Bob', 2, '2020-01-02')");
            // Only Order is generated, so Customer keeps its two rows, whose identity keys are 1
            // and 2, and each new order must point at one of them.
            Assert.Equal(0, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:database", "/r:5", "/inc:dbo.Order"));

            Assert.Equal(2, Column("SELECT CustomerId FROM dbo.Customer").Length);
            Assert.All(Column("SELECT CustomerId FROM dbo.[Order]"), id => Assert.InRange(Convert.ToInt32(id), 1, 2));
            Assert.Equal(5, Column("SELECT OrderId FROM dbo.[Order]").Length);
        }

        [Fact]
        public void Query_table_and_manual_key_generators_take_the_servers_rows()
        {
            Column("INSERT INTO dbo.Customer (FirstName, Balance, Joined) VALUES (N'Ann', 1, '2020-01-01'), (N'Bob', 2, '2020-01-02'), (N'Cid', 3, '2020-01-03')");
            var connection = new SqlConnection("Data Source=127.0.0.1," + m_server.Port + ";Initial Catalog=Shop;User ID=tester;Password=Secret#1");
            // TOP 2 with a descending order returns keys 3 and 2, so all six requested values come
            // from these two.
            var query = new SelsaRen.DataGenerator.Generators.IntQueryGenerator { Connection = connection, Query = "SELECT TOP 2 CustomerId FROM dbo.Customer ORDER BY CustomerId DESC" };
            // Loop lets the table generator restart its list, so six values cycle through the
            // three existing keys.
            var table = new SelsaRen.DataGenerator.Generators.IntTableGenerator { Connection = connection, TableName = "dbo.Customer", ColumnName = "[Customer].[CustomerId]", Loop = true };
            var manual = new SelsaRen.DataGenerator.Generators.Other.ManualForeignKeyGenerator(new SelsaRen.DataGenerator.Generators.IntTableGenerator { Connection = connection, TableName = "dbo.Customer", ColumnName = "[Customer].[CustomerId]" });
            Func<SelsaRen.DataGenerator.Generators.IGenerator, int[]> values = generator =>
            {
                // Count is set before GetGeneratedData, and the enumerator is read to its end to
                // collect every value.
                generator.Count = 6;
                var items = generator.GetGeneratedData(6);
                var list = new System.Collections.Generic.List<int>();
                while (items.MoveNext())
                    list.Add(Convert.ToInt32(items.Current));
                return list.ToArray();
            };

            Assert.Equal(new[] { 2, 3 }, values(query).Distinct().OrderBy(v => v));
            Assert.Equal(new[] { 1, 2, 3 }, values(table).Distinct().OrderBy(v => v));
            Assert.All(values(manual), id => Assert.InRange(id, 1, 3));
        }

        [Fact]
        public void Triggers_of_the_live_schema_keep_their_schema()
        {
            Assert.Equal(0, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:sql", "/on:" + m_dir, "/r:2", "/dit", "/inc:sales.Tag"));
            // The trigger is named together with its schema, not under dbo.
            Assert.Contains("DISABLE TRIGGER [sales].[trTag] ON [sales].[Tag]", File.ReadAllText(Path.Combine(m_dir, "Tag.sql")));
        }

        [Fact]
        public void A_failed_batch_leaves_the_table_as_it_was()
        {
            Column("INSERT INTO sales.Tag (Name) VALUES (N'Elizabeth')");
            // The run fails with ExecutionError, and the table afterwards holds only the row
            // inserted before it, so none of the ten generated rows remain.
            Assert.Equal((int)CliReturnCodes.ExecutionError, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:database", "/r:10", "/inc:sales.Tag"));
            Assert.Equal(new object[] { "Elizabeth" }, Column("SELECT Name FROM sales.Tag"));
        }

        [Fact]
        public void A_project_runs_on_its_own_server()
        {
            Assert.Equal(0, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:sql", "/on:" + m_dir, "/r:1"));
            string project = Path.Combine(m_dir, "Shop.axgn");
            // The project is built from the state the first run left in GenerateCommon, including
            // its server name.
            GenerateCommon.Instance.SerializeObject(GenerateCommon.Instance.Project.CreateProject(), project);

            // No /s is given, so the server stored in the project is used.
            Assert.Equal(0, Run("/pr:" + project, "/u:tester", "/p:Secret#1", "/ot:sql", "/on:" + Path.Combine(m_dir, "p"), "/r:2"));
            Assert.Equal("127.0.0.1," + m_server.Port, GenerateCommon.Instance.Data.ServerName);

            // /s names another server also when the run gives no login
            var store = new Store();
            store.Load(Path.Combine(m_dir, "Shop.sql"));
            using (var other = new TdsServer(0, "tester", "Secret#1", store))
            {
                other.Start();
                Assert.Equal(0, Run("/pr:" + project, "/s:127.0.0.1," + other.Port, "/ot:sql", "/on:" + Path.Combine(m_dir, "o"), "/r:2"));
                Assert.Equal("127.0.0.1," + other.Port, GenerateCommon.Instance.Data.ServerName);
            }
        }

        [Fact]
        public void Connection_errors_and_full_tables_give_their_codes()
        {
            // A wrong password stops the run before anything is written and returns
            // ConnectionFailed.
            Assert.Equal((int)CliReturnCodes.ConnectionFailed, Run(Server, "/d:Shop", "/u:tester", "/p:wrong", "/ot:database", "/r:1"));
            Assert.Equal(0, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:database", "/r:1"));
            // The previous run left rows in the tables, so the run with /foet returns
            // NoEmptyTables instead of 0.
            Assert.Equal(CliOutputHelper.NoEmptyTables, Run(Server, "/d:Shop", "/u:tester", "/p:Secret#1", "/ot:database", "/r:1", "/foet"));
        }
    }
}
