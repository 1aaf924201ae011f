/*
 * Each test here runs the schema-script path end to end. It writes a two-table schema into a fresh
 * temporary folder, parses it into a project, sorts the tables and sets row counts. It then
 * generates SQL output and reads the per-table INSERT files back into column-to-value dictionaries
 * for checking. The constructor resets the global options, so script options or null settings
 * changed by one test never reach the next, and Dispose deletes the folder with every generated
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Exceptions;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators;
using Xunit;

namespace SelsaRen.Tests.DataGenerator
{
    /// <summary>
    /// From a SQL script schema to the INSERT script, as the program does it (GetDataFromScript, sorted tables, GenerateOutput)
    /// </summary>
    public class SqlScriptJobTests : IDisposable
    {
        /// <summary>
        /// Order is written before Customer although it references Customer, so the
        /// Customer-then-Order order checked later comes from the foreign key and not from the
        /// script. Customer mixes identity, unique, nullable, check, binary, GUID, xml and computed
        /// columns so one run covers each kind of value. Flag is a unique tinyint, which allows at
        /// most 256 distinct values (0 to 255).
        /// </summary>
        internal const string Schema = @"
CREATE TABLE [sales].[Order] (
    [OrderId] int NOT NULL PRIMARY KEY,
    [CustomerId] int NOT NULL REFERENCES [dbo].[Customer]([Id]),
    [Flag] tinyint NULL UNIQUE,
    [Amount] decimal(8, 2) NOT NULL
)
GO
CREATE TABLE [dbo].[Customer] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] char(6) NOT NULL UNIQUE,
    [Name] nvarchar(40) NOT NULL,
    [Score] int NULL CHECK ([Score] >= 10 AND [Score] <= 20),
    [Joined] datetime2 NULL,
    [Photo] varbinary(16) NULL,
    [Token] uniqueidentifier NOT NULL,
    [Doc] xml NULL,
    [Twice] AS ([Score] * 2)
)
";

        /// <summary>
        /// Group 3 is lazy, so it ends at the first ") VALUES (". Group 4 is greedy up to the last
        /// ")", so values holding parentheses such as CAST(...) stay whole. Lines that do not
        /// match, such as GO or SET lines, are skipped by Rows.
        /// </summary>
        private static readonly Regex s_insert = new Regex(@"^INSERT INTO \[(\w+)\]\.\[(\w+)\]\((.*?)\) VALUES \((.*)\)\s*$");
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own GUID-named folder and no
        /// test reads another's output files.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SqlScriptJobTests()
        {
            Directory.CreateDirectory(m_dir);
            GlobalOptions.Instance = new GlobalOptions();
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Tables keeps the script order, so Tables[0] is Order and Tables[1] is Customer in the
        /// tests below, while SortedTables holds the dependency order that generation uses.
        /// </summary>
        private DataGeneratorProject Load(int rows)
        {
            string file = Path.Combine(m_dir, "shop.sql");
            File.WriteAllText(file, Schema);
            DataGeneratorProject project = DataGeneratorProject.GetDataFromScript(file);
            project.SortedTables = project.getSortedList();
            project.Tables.ForEach(t => t.CountRows = rows);
            return project;
        }

        private List<Dictionary<string, string>> Rows(string table)
        {
            var rows = new List<Dictionary<string, string>>();
            // Output files are named after the table alone, without its schema, e.g. Customer.sql
            // for [dbo].[Customer].
            foreach (string line in File.ReadAllLines(Path.Combine(m_dir, table + ".sql")))
            {
                Match m = s_insert.Match(line);
                if (!m.Success)
                    continue;
                string[] names = m.Groups[3].Value.Split(',').Select(n => n.Trim('[', ']')).ToArray();
                // The lookahead splits only at commas followed by an even number of quotes, so
                // commas inside quoted text stay put. For N'a,b',5, the first comma has three
                // quotes after it and is kept; the second has none and splits.
                string[] values = Regex.Split(m.Groups[4].Value, @",(?=(?:[^']*'[^']*')*[^']*$)");
                rows.Add(names.Select((n, i) => new { n, v = values[i] }).ToDictionary(x => x.n, x => x.v));
            }
            return rows;
        }

        [Fact]
        public void ScriptSchemaGivesInsertScriptsThatKeepTheSchemasRules()
        {
            DataGeneratorProject project = Load(30);

            // 30 rows in each of the two tables gives 60 written rows.
            int written = project.GenerateOutput(m_dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL);

            Assert.Equal(60, written);
            Assert.Equal(60, project.PostSummary.TotalRows);
            Assert.Equal(new[] { "dbo.Customer", "sales.Order" },
                project.PostSummary.SummaryObjects.OfType<SelsaRen.DataGenerator.PostGenerationSummary.TableLevel>().Select(t => t.Name));
            Assert.Equal(new[] { "Customer", "Order" }, project.SortedTables.Select(t => t.BaseTable.Name));
            List<Dictionary<string, string>> customers = Rows("Customer");
            List<Dictionary<string, string>> orders = Rows("Order");
            Assert.Equal(30, customers.Count);
            Assert.Equal(30, orders.Count);
            // Id (identity) and Twice (computed) get no values, so they are absent from the column
            // list.
            Assert.Equal(new[] { "Code", "Name", "Score", "Joined", "Photo", "Token", "Doc" }, customers[0].Keys);
            Assert.All(customers, c => Assert.Matches(@"^N'\w{6}'$", c["Code"]));
            Assert.Equal(30, customers.Select(c => c["Code"]).Distinct().Count());
            Assert.All(customers, c => Assert.InRange(int.Parse(c["Score"]), 10, 20));
            // varbinary(16) allows 1 to 16 bytes, each written as two uppercase hex digits.
            Assert.All(customers, c => Assert.Matches(@"^0x([0-9A-F]{2}){1,16}$", c["Photo"]));
            Assert.All(customers, c => Assert.Matches(@"^CAST\('[0-9a-f-]{36}' AS UNIQUEIDENTIFIER\)$", c["Token"]));
            // an XML column gets the document itself, not its text escaped
            Assert.All(customers, c => Assert.Matches(@"^N'<\w+>.*</\w+>'$", c["Doc"]));
            // The table's null setting is left off here, so even the nullable columns must be
            // filled.
            Assert.All(customers, c => Assert.DoesNotContain("NULL", c.Values));
            // identity 1, 2, ... are the keys the server gives the customers
            Assert.All(orders, o => Assert.InRange(int.Parse(o["CustomerId"]), 1, 30));
            // The int primary key without identity is numbered 1 to 30 in row order.
            Assert.Equal(Enumerable.Range(1, 30).Select(i => i.ToString()), orders.Select(o => o["OrderId"]));
            Assert.Equal(30, orders.Select(o => o["Flag"]).Distinct().Count());
            // decimal(8, 2) leaves six digits before the point, so values lie within ±999999.99.
            Assert.All(orders, o => Assert.InRange(decimal.Parse(o["Amount"], System.Globalization.CultureInfo.InvariantCulture), -999999.99m, 999999.99m));
        }

        [Fact]
        public void NullsGoOnlyWhereTheColumnAllowsThem()
        {
            DataGeneratorProject project = Load(60);
            // Setting nulls on the table alone is not enough; SetValuesFromParent copies the
            // setting into each column's generator, given whether the column is nullable and
            // whether it must be unique or part of the key.
            Table customer = project.Tables[1];
            customer.AllowNull = true;
            customer.PercentageOfNull = 50;
            foreach (Column c in customer.Generator.Columns.Where(c => c.Generator != null))
                c.Generator.SetValuesFromParent(c.Generator, customer, c.BaseColumn.IsNullable, c.IsUnique || c.BaseColumn.InPrimaryKey);

            project.GenerateOutput(m_dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL);

            List<Dictionary<string, string>> customers = Rows("Customer");
            foreach (string nullable in new[] { "Score", "Joined", "Photo" })
                Assert.InRange(customers.Count(c => c[nullable] == "NULL"), 10, 50);
            foreach (string required in new[] { "Code", "Name", "Token" })
                Assert.DoesNotContain(customers, c => c[required] == "NULL");
        }

        [Fact]
        public void ScriptOptionsShapeTheScript()
        {
            DataGeneratorProject project = Load(5);
            ScriptOptions options = GlobalOptions.Instance.ScriptOptions;
            // With 5 rows and batches of 2, the batches hold 2, 2 and 1 rows, each closed by GO,
            // so there are three GO lines and the first sits at lines[3], after the SET line and
            // two INSERTs.
            options.BatchSize = 2;
            options.IncludeTransactionHandling = false;
            options.IncludeComments = false;
            options.IncludePrints = false;
            options.IncludeHeader = false;
            // Turning on identity insert makes the Id column appear with the values 1 to 5.
            options.SetIdentityInsertOn = true;

            project.GenerateOutput(m_dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL);

            string[] lines = File.ReadAllLines(Path.Combine(m_dir, "Customer.sql")).Where(l => l.Trim().Length > 0).ToArray();
            Assert.Equal("SET IDENTITY_INSERT [dbo].[Customer] ON", lines[0]);
            Assert.Equal("SET IDENTITY_INSERT [dbo].[Customer] OFF", lines[lines.Length - 1]);
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Rows("Customer").Select(r => r["Id"]));
            Assert.Equal("GO", lines[3]);
            Assert.Equal(3, lines.Count(l => l == "GO"));
            Assert.DoesNotContain(lines, l => l.StartsWith("BEGIN TRAN") || l.StartsWith("--") || l.StartsWith("Print"));
        }

        [Fact]
        public void ACheckBetweenTwoColumnsFlagsTheValuesThatBreakIt()
        {
            string file = Path.Combine(m_dir, "stock.sql");
            File.WriteAllText(file, "CREATE TABLE Stock (Low int NOT NULL, High int NOT NULL CHECK (High >= Low), Cap smallint NOT NULL, Fill smallint NOT NULL CHECK (Fill <= Cap), Code varchar(5) NOT NULL CHECK (Code IN ('A', 'B')))");
            Table stock = DataGeneratorProject.GetDataFromScript(file).Tables[0];
            Func<string, Column> column = name => stock.Generator.Columns.Single(c => c.BaseColumn.Name == name);

            // random values on both sides break the check somewhere
            Assert.Contains("Check constraint", GeneratorFactory.CheckSqlConstraint(column("High"), null, stock));
            Assert.Contains("Check constraint", GeneratorFactory.CheckSqlConstraint(column("Fill"), null, stock));
            // every High above every Low keeps to it
            ((IntRandomGenerator)column("Low").Generator).MaxValue = 10;
            ((IntRandomGenerator)column("High").Generator).MinValue = 11;
            Assert.Equal(string.Empty, GeneratorFactory.CheckSqlConstraint(column("High"), null, stock));
            // a generator the check cannot be held to reaches the caller, which logs it
            column("Code").Generator = new VarCharRandomGenerator();
            Assert.Throws<NotSupportedException>(() => GeneratorFactory.CheckSqlConstraint(column("Code"), null, stock));
        }

        [Fact]
        public void VerifyWarnsOfTooFewUniqueValuesAndParentRows()
        {
            DataGeneratorProject project = Load(10);
            Table order = project.Tables[0];
            order.CountRows = 300;

            // With allowModifyGenerator set, Verify both warns and lowers the row count: 300 rows
            // cannot all get distinct tinyint Flag values, so CountRows drops to 256.
            List<DataGeneratorWarning> warnings = project.Verify(allowModifyGenerator: true);

            Assert.Contains(warnings, w => w.Code == WarningType.WRN_TABLE_UNIQUE_SIZE_TOO_SMALL && w.Text.Contains("[Flag]"));
            // The missing-parent-rows warning lists the child table first, then the parent it
            // references.
            Assert.Contains(warnings, w => w.Code == WarningType.WRN_PRIMARY_TABLE_NOT_ENOUGH_ROWS
                && w.ErrorItems.SequenceEqual(new[] { "[sales].[Order]", "[dbo].[Customer]" }));
            Assert.Equal(256, order.CountRows);
        }
    }
}
