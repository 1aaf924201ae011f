/*
 * Runs the program's command line in-process. Run replaces GlobalOptions, calls the private
 * Program.InitializeOptions and then Program.RunCli through reflection with a switch array, and
 * keeps everything printed in m_output. Each test starts from a two-table script in its own
 * directory (Customer as parent, Order referencing it) with XDG_DATA_HOME redirected there, then
 * reads back the files written in SQL, CSV, JSON, XML or Excel, or checks the return code and
 * message. Some tests change GenerateCommon.Instance or GlobalOptions after one run and save them
 * as a project or options file, so a later run picks the change up.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Console;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.UI.Cli;
using SelsaRen.Generate.ViewModel.Common;
using Xunit;

namespace SelsaRen.Tests.Generate
{
    /// <summary>
    /// Command-line runs as Program.Main starts them (options read, then RunCli), from a SQL script of the test's own
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        /// <summary>
        /// CustomerId and OrderId are identity columns, so they are missing from INSERT and CSV
        /// output unless a switch asks for them. Email is nullable and unique, and Age is nullable
        /// with a check from 18 to 99.
        /// </summary>
        private const string Schema = @"
CREATE TABLE dbo.Customer (
  CustomerId int IDENTITY(1,1) PRIMARY KEY,
  FirstName nvarchar(50) NOT NULL,
  Email varchar(100) NULL UNIQUE,
  Age int NULL CHECK (Age BETWEEN 18 AND 99),
  Joined datetime NOT NULL
)
GO
CREATE TABLE dbo.[Order] (
  OrderId int IDENTITY(1,1) PRIMARY KEY,
  CustomerId int NOT NULL REFERENCES dbo.Customer(CustomerId),
  Amount decimal(10, 2) NOT NULL,
  Note nvarchar(20) NULL
)
";
        private static readonly Assembly s_program = typeof(GenerateProcessor).Assembly;
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string m_script;
        /// <summary>
        /// Overwritten by every Run, so it always holds the output of the last run.
        /// </summary>
        private string m_output;

        public CommandLineTests()
        {
            Directory.CreateDirectory(m_dir);
            m_script = Path.Combine(m_dir, "Shop.sql");
            File.WriteAllText(m_script, Schema);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_dir, "data"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            GlobalOptions.Instance = new GlobalOptions();
            Directory.Delete(m_dir, true);
        }

        private string Out(string name)
        {
            return Path.Combine(m_dir, name);
        }

        /// <summary>
        /// A run of the program with these switches: its return code; what it printed is kept in m_output
        /// </summary>
        private int Run(params string[] args)
        {
            Type program = s_program.GetType("SelsaRen.Generate.Program");
            // A fresh GlobalOptions before InitializeOptions keeps switches from an earlier run
            // out of this one. Saved options still apply, as the one-file test shows.
            GlobalOptions.Instance = new GlobalOptions();
            program.GetMethod("InitializeOptions", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            // The original writer is restored in finally, even when RunCli throws through Invoke.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                return (int)program.GetMethod("RunCli", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
                // Captured in finally, so a run that throws still leaves what it printed up to
                // that point.
                m_output = output.ToString();
            }
        }

        private static string[] Inserts(string file)
        {
            // Only INSERT statements count as rows. GO, SET, BEGIN TRAN and comment lines are
            // skipped.
            return File.ReadAllLines(file).Where(l => l.StartsWith("INSERT INTO", StringComparison.Ordinal)).ToArray();
        }

        [Fact]
        public void Script_source_to_sql_files_with_the_script_options()
        {
            int code = Run("/sp:" + m_script, "/ot:sql", "/on:" + Out("sql"), "/r:5", "/bs:2", "/ith", "/oe:n", "/df:yyyy-MM-dd", "/iid");

            Assert.Equal((int)CliReturnCodes.Success, code);
            string[] customer = File.ReadAllLines(Out(@"sql/Customer.sql"));
            Assert.Equal(5, Inserts(Out(@"sql/Customer.sql")).Length);
            Assert.Equal(5, Inserts(Out(@"sql/Order.sql")).Length);
            // Counts GO lines that directly follow an INSERT: 5 rows in batches of 2 are 2, 2 and
            // 1, giving 3.
            Assert.Equal(3, customer.Where((l, i) => l.Trim() == "GO" && customer[i - 1].StartsWith("INSERT", StringComparison.Ordinal)).Count());
            Assert.Contains(customer, l => l.Contains("BEGIN TRAN"));
            Assert.Contains(customer, l => l.Contains("IDENTITY_INSERT [dbo].[Customer] ON"));
            Assert.DoesNotContain(customer, l => l.StartsWith("-- Inserting", StringComparison.Ordinal) || l.StartsWith("Print", StringComparison.Ordinal));
            // The date in the CAST follows the /df:yyyy-MM-dd format.
            Assert.Matches(@"CAST\('\d{4}-\d\d-\d\d' AS DATETIME\)", Inserts(Out(@"sql/Customer.sql"))[0]);
            // 5 customers plus 5 orders give 10.
            Assert.Contains("Total number of inserted rows: 10", m_output);
            // The report path is the text after " to " on the line the run printed about its
            // report.
            string log = m_output.Split('\n').Single(l => l.StartsWith("The report of the run", StringComparison.Ordinal)).Split(new[] { " to " }, StringSplitOptions.None)[1].Trim();
            Assert.Contains("Succeeded", File.ReadAllText(log));
        }

        [Fact]
        public void Csv_with_a_second_output_in_json()
        {
            int code = Run("/sp:" + m_script, "/ot:csv", "/on:" + Out("csv"), "/ot2:json", "/on2:" + Out("json"), "/r:4", "/del:;", "/ich", "/a");

            Assert.Equal(0, code);
            string[] csv = File.ReadAllLines(Out(@"csv/Customer.csv"));
            // The header has four columns because the identity CustomerId is left out. With 4 rows
            // the file has 5 lines.
            Assert.Equal("FirstName;Email;Age;Joined", csv[0]);
            Assert.Equal(5, csv.Length);
            var json = JArray.Parse(File.ReadAllText(Out(@"json/Order.json")));
            Assert.Equal(4, json.Count);
            // Orders take their keys from the identity values 1 to 4 of the 4 customers.
            Assert.All(json, row => Assert.InRange((int)row["CustomerId"], 1, 4));
        }

        [Fact]
        public void Xml_and_excel_with_the_excel_header()
        {
            // Both outputs go to the same directory. /inc:dbo.Customer limits the run to Customer,
            // so no Order.xml is written.
            int code = Run("/sp:" + m_script, "/ot:xml", "/on:" + Out("x"), "/ot2:excel", "/on2:" + Out("x"), "/r:3", "/ieh", "/auth:Tester", "/leg:Acme", "/inc:dbo.Customer");

            Assert.Equal(0, code);
            Assert.Equal(3, XDocument.Load(Out(@"x/Customer.xml")).Descendants("ROW").Count());
            Assert.False(File.Exists(Out(@"x/Order.xml")));
            using (var book = new XLWorkbook(Out(@"x/Customer.xlsx")))
            {
                // The workbook's author and company come from the /auth and /leg switches.
                Assert.Equal("Tester", book.Properties.Author);
                Assert.Equal("Acme", book.Properties.Company);
                Assert.Contains(book.Worksheets.First().CellsUsed(), c => c.GetString() == "FirstName");
            }
        }

        [Fact]
        public void Sql_export_to_one_file_as_the_options_say()
        {
            // The first run only prepares the program state. The changed option is then written to
            // OptionsDeployPath, after its directory is created, so the second run's
            // InitializeOptions loads it.
            Assert.Equal(0, Run("/sp:" + m_script, "/ot:sql", "/on:" + Out("first"), "/r:1"));
            GlobalOptions.Instance.ScriptOptions.ExportToOneFile = true;
            Directory.CreateDirectory(GenerateCommon.Instance.GenerateLocalAppDirectory);
            GenerateCommon.Instance.SerializeObject(GlobalOptions.Instance, GenerateCommon.Instance.OptionsDeployPath);

            Assert.Equal(0, Run("/sp:" + m_script, "/ot:sql", "/on:" + Out("one"), "/r:2"));
            string file = Directory.GetFiles(Out("one")).Single();
            Assert.StartsWith("Populate_", Path.GetFileName(file));
            // With one output file, 2 rows for each of the 2 tables give 4 INSERT lines.
            Assert.Equal(4, Inserts(file).Length);
        }

        [Fact]
        public void Include_exclude_and_dependent_tables()
        {
            // Only Order is included, but with /id its parent Customer is generated too.
            Assert.Equal(0, Run("/sp:" + m_script, "/ot:sql", "/on:" + Out("a"), "/r:2", "/inc:dbo.Order", "/id"));
            Assert.True(File.Exists(Out(@"a/Customer.sql")));
            Assert.True(File.Exists(Out(@"a/Order.sql")));

            // A table named by both switches is left out: exclude wins over include.
            Assert.Equal(0, Run("/sp:" + m_script, "/ot:sql", "/on:" + Out("b"), "/r:2", "/inc:dbo.Customer,dbo.Order", "/exc:dbo.Order"));
            Assert.True(File.Exists(Out(@"b/Customer.sql")));
            Assert.False(File.Exists(Out(@"b/Order.sql")));
        }

        [Fact]
        public void Nulls_unique_values_and_time_limit()
        {
            Assert.Equal(0, Run("/sp:" + m_script, "/ot:sql", "/on:" + Out("n"), "/r:20", "/aln:100", "/shf", "/lp"));
            // With nulls at 100 percent, the nullable Email and Age are NULL in every row, while
            // FirstName and Joined always have values.
            Assert.All(Inserts(Out(@"n/Customer.sql")), insert => Assert.Matches(@"VALUES \(N'[^']+',NULL,NULL,CAST", insert));

            // every column unique: the first-name data set runs out, so fewer rows than asked (an execution error),
            // no value twice, and the orders' keys only those of the customers written
            Assert.Equal((int)CliReturnCodes.ExecutionError, Run("/sp:" + m_script, "/ot:json", "/on:" + Out("u"), "/r:30", "/unq"));
            var customers = JArray.Parse(File.ReadAllText(Out(@"u/Customer.json")));
            // Asking for 30 unique rows ends early, so between 2 and 29 customers are written.
            Assert.InRange(customers.Count, 2, 29);
            foreach (string column in new[] { "FirstName", "Email", "Age", "Joined" })
                Assert.Equal(customers.Count, customers.Select(row => (string)row[column]).Distinct().Count());
            var keys = JArray.Parse(File.ReadAllText(Out(@"u/Order.json"))).Select(row => (int)row["CustomerId"]).ToList();
            Assert.Equal(keys.Count, keys.Distinct().Count());
            // Each customer id is used at most once, and only ids 1 up to the number of customers
            // written appear.
            Assert.All(keys, key => Assert.InRange(key, 1, customers.Count));

            // /et:1 is accepted with CSV output, though the case table shows it is refused with
            // SQL output. Without /r, the run must still write at least one row after the header.
            Assert.Equal(0, Run("/sp:" + m_script, "/ot:csv", "/on:" + Out("t"), "/et:1"));
            Assert.True(File.ReadAllLines(Out(@"t/Customer.csv")).Length > 1);
        }

        [Fact]
        public void Project_with_a_script_source_keeps_its_table_settings()
        {
            // This run only fills GenerateCommon.Instance with the script's tables, so they can be
            // edited and saved as a project.
            Assert.Equal(0, Run("/sp:" + m_script, "/ot:sql", "/on:" + Out("first"), "/r:1"));
            GenerateCommon common = GenerateCommon.Instance;
            Table customer = common.Tables.Single(t => t.ToString() == "dbo.Customer");
            customer.CountRows = 7;
            common.Tables.Single(t => t.ToString() == "dbo.Order").Checked = false;
            string project = Out("shop.axgn");
            // The project is saved with Customer at 7 rows and Order unchecked.
            common.SerializeObject(common.Project.CreateProject(), project);

            // Without /r, the project's settings decide: 7 customers and no Order file.
            Assert.Equal(0, Run("/pr:" + project, "/sp:" + m_script, "/ot:sql", "/on:" + Out("p")));
            Assert.Equal(7, Inserts(Out(@"p/Customer.sql")).Length);
            Assert.False(File.Exists(Out(@"p/Order.sql")));

            // With /ipos and /r:3, Order, unchecked in the project, is written with 3 rows.
            Assert.Equal(0, Run("/pr:" + project, "/sp:" + m_script, "/ot:sql", "/on:" + Out("q"), "/ipos", "/r:3"));
            Assert.Equal(3, Inserts(Out(@"q/Order.sql")).Length);

            // /exclude leaves a table of the project out, the others keep their settings; /include cannot go with a project
            common = GenerateCommon.Instance;
            common.Tables.Single(t => t.ToString() == "dbo.Customer").CountRows = 4;
            common.SerializeObject(common.Project.CreateProject(), project);
            Assert.Equal(0, Run("/pr:" + project, "/sp:" + m_script, "/ot:sql", "/on:" + Out("e"), "/exc:dbo.Order"));
            Assert.Equal(4, Inserts(Out(@"e/Customer.sql")).Length);
            Assert.False(File.Exists(Out(@"e/Order.sql")));
            // Combining /inc with a project returns code 2.
            Assert.Equal(2, Run("/pr:" + project, "/sp:" + m_script, "/ot:sql", "/on:" + Out("i"), "/inc:dbo.Order"));
            Assert.Contains("Cannot use project file and include switch", m_output);
        }

        [Fact]
        public void Wrong_switch_combinations_give_their_codes_and_messages()
        {
            string bad = Out("bad.axgn");
            // Truncated XML, so the project file cannot be read.
            File.WriteAllText(bad, "<SerializeProject><Db>");
            // Each case gives the switches, the expected return code, and a piece of text the
            // output must contain.
            var cases = new[]
            {
                new { Args = new[] { "/sp:" + m_script, "/r:1" }, Code = (int)CliReturnCodes.MissingArgument, Text = "/output_type" },
                new { Args = new[] { "/sp:" + m_script, "/ot:sql", "/r:1", "/exc:dbo.Order" }, Code = 2, Text = "/include" },
                new { Args = new[] { "/sp:" + m_script, "/ot:sql", "/r:1", "/inc:dbo.Nope" }, Code = 100, Text = "non-existing table" },
                new { Args = new[] { "/sp:" + Out("none.sql"), "/ot:sql", "/r:1" }, Code = (int)CliReturnCodes.InvalidFilePath, Text = "none.sql" },
                new { Args = new[] { "/pr:" + bad, "/sp:" + m_script, "/ot:sql" }, Code = (int)CliReturnCodes.InvalidProjectFile, Text = "project" },
                new { Args = new[] { "/sp:" + m_script, "/ot:sql", "/r:1", "/erh:maybe" }, Code = (int)CliReturnCodes.InvalidValue, Text = "skip or stop" },
                new { Args = new[] { "/sp:" + m_script, "/ot:sql", "/r:1", "/et:1" }, Code = (int)CliReturnCodes.IncompatibleSwitches, Text = "/exec_time" },
                new { Args = new[] { "/sp:" + m_script, "/ot:sql", "/r:1", "/unq", "/aln:5" }, Code = (int)CliReturnCodes.IncompatibleSwitches, Text = "/allow_null" },
                new { Args = new[] { "/sp:" + m_script, "/ot:database", "/r:1" }, Code = (int)CliReturnCodes.IncompatibleSwitches, Text = "SQL script" },
                new { Args = new[] { "/sp:" + m_script, "/ot:sql" }, Code = (int)CliReturnCodes.MissingArgument, Text = "/rows" },
            };
            // Each case goes through Run, so options are reset and m_output holds only that case's
            // output.
            foreach (var c in cases)
            {
                Assert.Equal(c.Code, Run(c.Args));
                Assert.Contains(c.Text, m_output);
            }
        }
    }
}
