/*
 * Drives the main window's view models and controls in the test process. Each test gets its own
 * temporary folder and a two-table Shop schema script, which ConnectionManager's progress form
 * loads into MainForm's grid. The tests then check table checks, warnings, generator editors,
 * previews, saving and reopening projects, user-defined generators, aliases and option dialogs.
 * Shared singletons such as GlobalOptions.Instance, GenerateCommon.Instance,
 * WarningsManager.Instance and GenerateProcessor's static properties carry state between steps, so
 * the constructor resets them before it builds the form and Dispose resets them again. Many checks
 * find panes' controls by type or call non-public members through reflection, so they depend on
 * how those panes are laid out.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SelsaRen.Common.Cli;
using SelsaRen.Common.Misc;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Console;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.UI.Helpers;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;
using Xunit;

namespace SelsaRen.Tests.Generate
{
    /// <summary>
    /// The window's rules, driven as the window drives them: a SQL script loaded through the connection's progress
    /// form into the main grid (the window is created, not shown; the tests run under an X display)
    /// </summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// Customer has an identity primary key, a unique char(2) Code and an Age checked to 18
        /// through 99; Order references Customer. That gives 4 + 3 = 7 columns, the row count the
        /// grid tests expect, and GO splits the script into two batches.
        /// </summary>
        private const string Schema = @"
CREATE TABLE dbo.Customer (
  CustomerId int IDENTITY(1,1) PRIMARY KEY,
  Name nvarchar(50) NOT NULL,
  Code char(2) NOT NULL UNIQUE,
  Age int NULL CHECK (Age BETWEEN 18 AND 99)
)
GO
CREATE TABLE dbo.[Order] (
  OrderId int IDENTITY(1,1) PRIMARY KEY,
  CustomerId int NOT NULL REFERENCES dbo.Customer(CustomerId),
  Amount decimal(10, 2) NOT NULL
)
";
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder, named by
        /// a new GUID.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly MainForm m_form;

        public WindowTests()
        {
            Directory.CreateDirectory(m_dir);
            // Points the data home at the test's folder, so files the program keeps there are
            // written inside it and removed by Dispose.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_dir, "data"));
            string script = Path.Combine(m_dir, "Shop.sql");
            File.WriteAllText(script, Schema);
            // the window starts with none of the state an earlier command-line run (another test) left
            foreach (var property in typeof(GenerateProcessor).GetProperties(BindingFlags.Public | BindingFlags.Static))
                property.SetValue(null, property.PropertyType == typeof(string[]) ? new string[0] : property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            // New options with new general options, then the script source, so the connection
            // reads the schema from Shop.sql and not from a server.
            GlobalOptions.Instance = new GlobalOptions();
            GlobalOptions.Instance.GeneralOptions = new GeneralOptions();
            GlobalOptions.Instance.DatabaseOptions.UseScriptSource = true;
            GlobalOptions.Instance.DatabaseOptions.ScriptSourcePath = script;
            GenerateCommon.Instance.IsProject = false;
            m_form = new MainForm();
            // Reading Handle creates the native window without showing it; a zero handle would
            // mean the form could not be created.
            Assert.NotEqual(IntPtr.Zero, m_form.Handle);
            // The new manager is not kept; the next line reaches it through
            // ConnectionManager.Instance. StartProgressForm is expected to load the script and
            // fill the grid, returning true on success.
            new ConnectionManager();
            Assert.True(ConnectionManager.Instance.StartProgressForm());
        }

        public void Dispose()
        {
            // Disposes the form first, then resets the options and the data home variable, and
            // finally deletes the folder together with everything the test wrote in it.
            m_form.Dispose();
            GlobalOptions.Instance = new GlobalOptions();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(m_dir, true);
        }

        private static Table TableNamed(string name)
        {
            // Matches the schema-qualified name that Table.ToString gives, e.g. dbo.Order; Single
            // throws if no table or more than one table matches.
            return GenerateCommon.Instance.Tables.Single(t => t.ToString() == name);
        }

        [Fact]
        public void Grid_groups_columns_under_their_tables_and_checks_choose_the_tables()
        {
            var view = m_form.Grid.GridView;
            // The 7 rows are the 7 column rows of the two tables.
            Assert.Equal(7, view.RowCount);
            // Row handle -1 stands for the root here; its child 0 is the database group, named
            // Shop, with the two table groups under it.
            int database = view.GetChildRowHandle(-1, 0);
            Assert.Equal("Shop", view.GetGroupRowValue(database));
            Assert.Equal(2, view.GetChildRowCount(database));
            // After the load every table is checked and all 7 column rows are selected, so the
            // selection follows the checks.
            Assert.True(GenerateCommon.Instance.Tables.All(t => t.Checked));
            Assert.Equal(7, view.GetSelectedRows().Length);

            var order = GenerateCommon.Instance.Tables.Single(t => t.ToString() == "dbo.Order");
            // A change made only in the data source reaches the grid through
            // SyncCheckStateFromDataSource, leaving the 4 Customer rows selected (7 − 3).
            order.Checked = false;
            m_form.Grid.SyncCheckStateFromDataSource();
            Assert.Equal(4, view.GetSelectedRows().Length);

            // Row 0 is CustomerId, an identity primary key; row 3 is Age, which is flagged for its
            // check constraint and has Random as its default generator.
            var row = (CatalogObject)view.GetRow(0);
            Assert.Equal("CustomerId", row.ColumnName);
            Assert.True(row.Identity);
            Assert.Equal("Primary key", row.Keys);
            Assert.True(((CatalogObject)view.GetRow(3)).CheckConstraints);
            Assert.Equal("Random", ((CatalogObject)view.GetRow(3)).Generator);
        }

        [Fact]
        public void Warnings_of_the_rules_and_of_the_editors_reach_the_warnings_list()
        {
            Table customer = TableNamed("dbo.Customer");
            Column age = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Age");
            // A unique Age with 500 rows asks for more values than the 82 that 18 through 99
            // allows, so a warning is expected in the column and in the list; with 10 rows it
            // clears.
            age.Generator.Unique = true;
            customer.CountRows = 500;
            WarningsManager.Instance.Violation.ValidateColumns(customer, age);
            Assert.NotNull(age.Warning);
            Assert.Contains(age.Warning, WarningsManager.Instance.AllWarnings());
            customer.CountRows = 10;
            WarningsManager.Instance.Violation.ValidateColumns(customer, age);
            Assert.Null(age.Warning);

            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            // A CSV generator with no file is not ready, and the readiness check is expected to
            // post its warning to the list.
            name.Generator = GeneratorFactory.Instance.GetGenerator(name, DataGeneratorProject.GeneratorType.GT_CSV);
            Assert.False(CsvHelper.ReadyForGenerate(name, (ICSVGenerator)name.Generator));
            Assert.Contains(name.Warning, WarningsManager.Instance.AllWarnings());
            // Console mode is switched on only around the checks and switched off in finally, so
            // it cannot carry over into other tests.
            ComConsole.InitializeConsoleMode(new string[0]);
            try
            {
                Assert.True(ExceptionHelper.HasErrors());
                Assert.True(ExceptionHelper.HasWarnings());
                // the errors of a table left out do not hold up the export
                customer.Checked = false;
                Assert.False(ExceptionHelper.HasWarnings());
            }
            finally
            {
                ComConsole.UninitializeConsoleMode();
            }
        }

        [Fact]
        public void Saved_project_opens_with_its_settings()
        {
            // Changes the row count, the null percentage, a table check and a regex pattern, then
            // saves the project and loads it back; the tables are looked up again afterwards, so
            // the checks read whatever objects the load left.
            Table customer = TableNamed("dbo.Customer");
            customer.CountRows = 42;
            customer.PercentageOfNull = 30;
            TableNamed("dbo.Order").Checked = false;
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            name.Generator = GeneratorFactory.Instance.GetGenerator(name, DataGeneratorProject.GeneratorType.GT_REGEXP);
            ((IRegExpGenerator)name.Generator).RegExp = "[A-Z]{3}-[0-9]{2}";
            string file = Path.Combine(m_dir, "Shop.axgn");
            GenerateCommon.Instance.Project.Save(file);

            GenerateCommon.Instance.Project.StartDeserialization(file);

            customer = TableNamed("dbo.Customer");
            Assert.Equal(42, customer.CountRows);
            Assert.Equal(30, customer.PercentageOfNull);
            Assert.False(TableNamed("dbo.Order").Checked);
            name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            Assert.Equal("[A-Z]{3}-[0-9]{2}", ((IRegExpGenerator)name.Generator).RegExp);
            // Both RegExp and RegexText are expected to hold the pattern after the load.
            Assert.Equal("[A-Z]{3}-[0-9]{2}", ((IRegExpGenerator)name.Generator).RegexText);
            // The grid selection follows the loaded checks: 4 rows, because Order is unchecked.
            Assert.Equal(4, m_form.Grid.GridView.GetSelectedRows().Length);
        }

        [Fact]
        public void User_defined_generators_are_kept_in_a_file_of_the_user_defined_folder_and_shared_as_files()
        {
            // The user-defined file is expected inside the folder that GenerateCommon names for
            // user-defined generators.
            Assert.Equal(GenerateCommon.Instance.UserDefinedDefaultPath, Path.GetDirectoryName(UserDefinedHelper.DefaultPath));
            Table customer = TableNamed("dbo.Customer");
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            name.Generator = GeneratorFactory.Instance.GetGenerator(name, DataGeneratorProject.GeneratorType.GT_REGEXP);
            ((IRegExpGenerator)name.Generator).RegExp = "[A-Z]{4}";
            string share = Path.Combine(m_dir, "share");
            Directory.CreateDirectory(share);
            // The GUID suffix gives the generator a name that no other saved generator has.
            string generatorName = "Codes" + Guid.NewGuid().ToString("N");
            ((BaseGenerator)name.Generator).SaveAsUserDefined(generatorName, "nvarchar", true, new System.Collections.Generic.List<string> { share });

            // Saving with true and one share folder writes both the default file and name.xml in
            // that folder; the generator is then listed for nvarchar and reads back with its
            // pattern.
            Assert.True(File.Exists(UserDefinedHelper.DefaultPath));
            Assert.Contains(generatorName, UserDefinedHelper.GetGeneratorNamesForType("nvarchar"));
            Assert.Equal("[A-Z]{4}", ((IRegExpGenerator)UserDefinedHelper.GetGenerator(generatorName)).RegExp);
            string shared = Path.Combine(share, generatorName + ".xml");
            Assert.True(File.Exists(shared));

            // Deleting removes the generator from the list, loading the shared xml brings it back,
            // and a second delete leaves the default file without it.
            UserDefinedHelper.Delete(generatorName);
            Assert.DoesNotContain(generatorName, UserDefinedHelper.GetGeneratorNamesForType("nvarchar"));
            new UserDefinedHelper().LoadFromFile(new[] { shared });
            Assert.Contains(generatorName, UserDefinedHelper.GetGeneratorNamesForType("nvarchar"));
            UserDefinedHelper.Delete(generatorName);
        }

        [Fact]
        public void Csv_mapping_gives_columns_the_values_of_their_csv_columns()
        {
            string file = Path.Combine(m_dir, "people.csv");
            // Semicolon-separated with a header row. Mapping column index 1 (FullName) with the
            // header flag set should give Name exactly Ann, Bob and Cy in some order, which is why
            // the values are sorted before the comparison.
            File.WriteAllLines(file, new[] { "Id;FullName", "1;Ann", "2;Bob", "3;Cy" });
            Table customer = TableNamed("dbo.Customer");
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");

            CsvMappingFormDx.MapColumn(customer, name, file, ';', 1, true);

            Assert.Null(name.Warning);
            var values = new System.Collections.Generic.List<string>();
            // GetGeneratedData(3) gives an enumerator over three values, read with MoveNext and
            // Current.
            var data = name.Generator.GetGeneratedData(3);
            while (data.MoveNext())
                values.Add(Convert.ToString(data.Current));
            Assert.Equal(new[] { "Ann", "Bob", "Cy" }, values.OrderBy(v => v).ToArray());
        }

        [Fact]
        public void Aliases_are_kept_and_a_missing_folder_is_refused()
        {
            // Clear, save, clear and load, so the test alias can only come back from the alias
            // file, which is the path GenerateCommon names.
            Alias.Aliases.Clear();
            Alias.Aliases.Add(new Alias { Name = "Test server", ServerName = "127.0.0.1,1433" });
            Alias.Save();
            Alias.Aliases.Clear();
            Alias.Load();
            Assert.Equal("127.0.0.1,1433", Alias.Aliases.Single(a => a.Name == "Test server").ServerName);
            Assert.Equal(Alias.FileName, GenerateCommon.Instance.AliasFileDeployPath);
            // the connection dialog, built before, offers an alias added since when its list opens
            var aliases = ConnectionFormDx.Instance.ConnectToDbGenerate.Controls.OfType<System.Windows.Forms.ComboBox>().Single();
            // This alias is added after the dialog was built. ComboBox.OnDropDown is protected, so
            // it is invoked through reflection to run what opening the list runs; choosing the
            // alias should copy its server into the connection control.
            Alias.Aliases.Add(new Alias { Name = "Later", ServerName = "127.0.0.1,1434" });
            typeof(System.Windows.Forms.ComboBox).GetMethod("OnDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(aliases, new object[] { EventArgs.Empty });
            aliases.SelectedItem = Alias.Aliases.Last();
            Assert.Equal("127.0.0.1,1434", ConnectionFormDx.Instance.ConnectToDbGenerate.AxConnectToDb.ServerName);

            ComConsole.InitializeConsoleMode(new string[0]);
            try
            {
                // ValidatePath is expected to refuse a folder that does not exist and to accept
                // the test's folder.
                Assert.False(new DevExpress.XtraEditors.ButtonEdit { Text = Path.Combine(m_dir, "none") }.ValidatePath());
                Assert.True(new DevExpress.XtraEditors.ButtonEdit { Text = m_dir }.ValidatePath());
            }
            finally
            {
                ComConsole.UninitializeConsoleMode();
            }
        }

        [Fact]
        public void Every_generator_a_column_can_take_opens_its_editor()
        {
            // Builds the column pane for Code and walks through every kind its box offers.
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column code = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Code");
            GenerateCommon.Instance.SelectedColumn = code;
            var pane = new AxColumnGenerationSettingsDx();
            var kinds = pane.Controls.OfType<System.Windows.Forms.ComboBox>().Single();
            // More than 8 kinds are expected, and the graph kind is never among them.
            Assert.True(kinds.Items.Count > 8);
            Assert.DoesNotContain(DataGeneratorProject.GeneratorType.GT_GRAPH, kinds.Items.Cast<object>());
            for (int i = 0; i < kinds.Items.Count; i++)
            {
                // Each selection must set the column's generator type and generator, and leave
                // exactly one editor control in the pane's panel that is not the flow bar.
                kinds.SelectedIndex = i;
                Assert.Equal(kinds.Items[i], code.GeneratorType);
                Assert.NotNull(code.Generator);
                Assert.Single(pane.Controls.OfType<System.Windows.Forms.Panel>().Single(p => !(p is System.Windows.Forms.FlowLayoutPanel)).Controls.Cast<System.Windows.Forms.Control>());
            }
        }

        /// <summary>
        /// The SQL Server stand-in with a Shop database of one table, for the login tester / Secret#1
        /// </summary>
        private SqlServer.TdsServer StartServer()
        {
            // A script that creates the Shop database with a single Category table; the store
            // loads it and the server serves it.
            string script = Path.Combine(m_dir, "server.sql");
            File.WriteAllText(script, "CREATE DATABASE Shop\r\nGO\r\nUSE Shop\r\nGO\r\nCREATE TABLE dbo.Category (Name nvarchar(20))\r\n");
            var store = new SqlServer.Store();
            store.Load(script);
            // Port 0 lets the server choose a free port; the tests read it back from Port to build
            // connection strings.
            var server = new SqlServer.TdsServer(0, "tester", "Secret#1", store);
            server.Start();
            return server;
        }

        [Fact]
        public void A_wrong_query_shows_the_servers_error_in_the_warnings()
        {
            using (SqlServer.TdsServer server = StartServer())
            {
                Table customer = TableNamed("dbo.Customer");
                GenerateCommon.Instance.Table = customer;
                Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
                var query = (IQueryGenerator)GeneratorFactory.Instance.GetGenerator(name, DataGeneratorProject.GeneratorType.GT_QUERY);
                query.Connection = new System.Data.SqlClient.SqlConnection("Data Source=127.0.0.1," + server.Port + ";Initial Catalog=Shop;User ID=tester;Password=Secret#1");
                // SELEC is misspelled, so the server rejects the query; generating the column's
                // test data should put the server's error into the column's warning and the list.
                query.Query = "SELEC Name FROM dbo.Category";
                name.Generator = query;
                // Builds the column's editor before the data is generated.
                SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx.For(name);

                TestData.Instance.Generate(name);

                Assert.Contains("The query is not valid", name.Warning.Msg);
                Assert.Contains(name.Warning, WarningsManager.Instance.AllWarnings());
                // the export's check keeps the error and refuses
                Assert.False(ExceptionHelper.AdditionalChecksIfFileGeneratorsAreOK());
                // The export check must keep the server's message and not replace it with another
                // one.
                Assert.Contains("The query is not valid", name.Warning.Msg);
            }
        }

        /// <summary>
        /// Exposes the protected OnGeneratorChanged, so tests can raise the change notice that the
        /// editor handles after a property edit.
        /// </summary>
        private class EditorProbe : SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx
        {
            public EditorProbe(Column column) : base(column)
            {
            }

            public void Changed(string property)
            {
                OnGeneratorChanged(property);
            }
        }

        /// <summary>
        /// Reads the requested number of values from the column's generator and turns each into
        /// invariant-culture text, so decimals always use '.' whatever the machine's culture is.
        /// </summary>
        private static System.Collections.Generic.List<string> Preview(Column column, int rows)
        {
            var values = new System.Collections.Generic.List<string>();
            var data = column.Generator.GetGeneratedData(rows);
            while (data.MoveNext())
                values.Add(Convert.ToString(data.Current, System.Globalization.CultureInfo.InvariantCulture));
            return values;
        }

        [Fact]
        public void A_regular_expression_starts_from_the_columns_default_and_one_expression_drives_the_values()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            // The regex kind chosen through the kind box starts from a pattern that already
            // produces values, so there is no warning and five non-empty values come out.
            KindBox(name).SelectedItem = DataGeneratorProject.GeneratorType.GT_REGEXP;
            Assert.Null(name.Warning);
            Assert.Equal(5, Preview(name, 5).Count(v => v.Length > 0));

            var probe = new EditorProbe(name);
            var regex = (IRegExpGenerator)name.Generator;
            // An empty expression followed by the change notice should give the empty-expression
            // warning, prefixed with the column's name, and make the export check fail; a real
            // pattern clears both.
            regex.RegexText = "";
            probe.Changed("RegexText");
            Assert.Equal(name + ": " + SelsaRen.Generate.Properties.GuiStrings.FROM_REG_EXP_EMPTY_EXPRESSION, name.Warning.Msg);
            Assert.False(ExceptionHelper.AdditionalChecksIfFileGeneratorsAreOK());
            regex.RegexText = "[A-Z]{4}";
            probe.Changed("RegexText");
            Assert.Null(name.Warning);
            Assert.True(ExceptionHelper.AdditionalChecksIfFileGeneratorsAreOK());
            // Every previewed value then matches four capitals exactly.
            Assert.All(Preview(name, 5), v => Assert.Matches("^[A-Z]{4}$", v));
        }

        [Fact]
        public void Text_lists_and_sql_decimals_are_edited_in_the_editor()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            name.Generator = GeneratorFactory.Instance.GetGenerator(name, DataGeneratorProject.GeneratorType.GT_LIST_REGEX);
            var probe = new EditorProbe(name);
            var values = System.ComponentModel.TypeDescriptor.GetProperties(name.Generator)["Values"];
            // A weighted regex list edits its Values with StringListEditor.
            Assert.IsType<SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx.StringListEditor>(values.GetEditor(typeof(System.Drawing.Design.UITypeEditor)));
            // the grid sets the list the editor returns; the weights follow the values
            values.SetValue(name.Generator, new System.Collections.Generic.List<string> { "A[0-9]", "B[0-9]" });
            // After the notice there is one weight per value, 2 here, and every value matches one
            // of the two patterns.
            probe.Changed("Values");
            Assert.Equal(2, ((SelsaRen.DataGenerator.Generators.WeightedRegexList.IWeightedRegexListGenerator)name.Generator).ValuesWeight.Count);
            Assert.All(Preview(name, 10), v => Assert.Matches("^[AB][0-9]$", v));

            Table order = TableNamed("dbo.Order");
            Column amount = order.Generator.Columns.Single(c => c.BaseColumn.Name == "Amount");
            // Amount is decimal(10, 2). Counting up from 1000 by 2.5 gives 1000, 1002.5, 1005.0,
            // because decimal addition keeps the scale of 2.5, and the text shows that scale.
            amount.Generator = GeneratorFactory.Instance.GetGenerator(amount, DataGeneratorProject.GeneratorType.GT_INCREMENTAL);
            var properties = System.ComponentModel.TypeDescriptor.GetProperties(amount.Generator);
            Assert.False(properties["StartValue"].IsReadOnly);
            // Each value is converted from a string by the property's own converter, as a value
            // typed into a property grid would be.
            properties["StartValue"].SetValue(amount.Generator, properties["StartValue"].Converter.ConvertFromString("1000"));
            properties["Increment"].SetValue(amount.Generator, properties["Increment"].Converter.ConvertFromString("2.5"));
            Assert.Equal(new[] { "1000", "1002.5", "1005.0" }, Preview(amount, 3));
            // the preview keeps a decimal's sign
            properties["StartValue"].SetValue(amount.Generator, properties["StartValue"].Converter.ConvertFromString("-99999999.50"));
            // Generating the table fills the preview table, whose column 2 is Amount: from
            // -99999999.50 by 2.5 the first rows are -99999999.50 and -99999997.00, with the sign
            // and both decimals kept.
            GenerateCommon.Instance.Table = order;
            TestData.Instance.Generate(order);
            Assert.Equal(new[] { "-99999999.50", "-99999997.00" }, AxPreviewDx.Instance.PreviewTable.Rows.Cast<System.Data.DataRow>().Take(2).Select(r => r[2]));
        }

        [Fact]
        public void Ranges_get_their_weights_and_weights_and_row_counts_refresh_at_once()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column age = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Age");
            // the table's number of rows, as a typed number is taken when the field is left: more than Age's unique values
            customer.Unique = true;
            // A unique table of 10 rows does not yet break Age's range.
            customer.CountRows = 10;
            // The pane sits on a form that is shown so focus can leave the box; the using block
            // disposes that form, and the typed 500 is expected to reach CountRows by then.
            using (var shown = new System.Windows.Forms.Form())
            {
                var pane = new AxTableGenerationSettingsDx();
                shown.Controls.Add(pane);
                shown.Show();
                Assert.Null(age.Warning);
                pane.Controls.OfType<System.Windows.Forms.TableLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.NumericUpDown>().First().Value = 500;
            }
            Assert.Equal(500, customer.CountRows);
            // 500 unique rows are more than Age's 82 allowed values, so a warning is now expected.
            Assert.NotNull(age.Warning);

            // A ranged list over 18–20 and 50–60, notified after each list is set, is expected to
            // give each range a weight of 10, and at least one value falls in the first range.
            KindBox(age).SelectedItem = DataGeneratorProject.GeneratorType.GT_RANGED_LIST;
            var probe = new EditorProbe(age);
            var properties = System.ComponentModel.TypeDescriptor.GetProperties(age.Generator);
            properties["ValuesFrom"].SetValue(age.Generator, new System.Collections.Generic.List<string> { "18", "50" });
            probe.Changed("ValuesFrom");
            properties["ValuesTo"].SetValue(age.Generator, new System.Collections.Generic.List<string> { "20", "60" });
            probe.Changed("ValuesTo");
            Assert.Equal(new[] { 10, 10 }, ((SelsaRen.DataGenerator.Generators.RangedList.IRangedList)age.Generator).ValuesWeight);
            Assert.Contains(Preview(age, 20), v => int.Parse(v) <= 20);
            // the weights are edited as a new list, so the grid tells of the change
            Assert.IsType<SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx.NumberListEditor>(properties["ValuesWeight"].GetEditor(typeof(System.Drawing.Design.UITypeEditor)));
            // A new weights list needs no change notice here; a weight of 0 for 18–20 leaves every
            // value in 50–60.
            properties["ValuesWeight"].SetValue(age.Generator, new System.Collections.Generic.List<int> { 0, 10 });
            Assert.All(Preview(age, 20), v => Assert.InRange(int.Parse(v), 50, 60));
        }

        [Fact]
        public void An_empty_list_shows_its_warning_when_chosen_and_the_export_refuses_it()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            // An empty list chosen through the kind box warns at once, the warning appears in the
            // list, and the export check refuses; one element followed by a Values notice clears
            // all three.
            KindBox(name).SelectedItem = DataGeneratorProject.GeneratorType.GT_LIST;
            Assert.Equal(name + ": " + SelsaRen.Generate.Properties.GuiStrings.FROM_LIST_EMPTY, name.Warning.Msg);
            Assert.Contains(name.Warning, WarningsManager.Instance.AllWarnings());
            Assert.False(ExceptionHelper.AdditionalChecksIfFileGeneratorsAreOK());

            ((IListGenerator)name.Generator).AddElement("Ann");
            new EditorProbe(name).Changed("Values");
            Assert.Null(name.Warning);
            Assert.True(ExceptionHelper.AdditionalChecksIfFileGeneratorsAreOK());
        }

        [Fact]
        public void A_new_project_leaves_the_column_errors_of_the_last_one_behind()
        {
            // Leaves Name with an empty list, so IncorrectColumns holds it before the reload.
            GenerateCommon.Instance.Table = TableNamed("dbo.Customer");
            KindBox(TableNamed("dbo.Customer").Generator.Columns.Single(c => c.BaseColumn.Name == "Name")).SelectedItem = DataGeneratorProject.GeneratorType.GT_LIST;
            Assert.NotEmpty(ExceptionHelper.IncorrectColumns);

            // Project > New project on the same script
            GenerateCommon.Instance.ConnectionFormType = ConnectionFormType.Edit;
            // Reloading through a new ConnectionManager in Edit mode is expected to empty
            // IncorrectColumns and clear the error state.
            new ConnectionManager();
            Assert.True(ConnectionManager.Instance.StartProgressForm());
            Assert.Empty(ExceptionHelper.IncorrectColumns);
            Assert.False(ExceptionHelper.HasErrors());
        }

        [Fact]
        public void Warnings_follow_the_columns_generator()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            // Looks a column up by name at each step, so every check reads the column as it is at
            // that moment.
            Func<string, Column> column = n => customer.Generator.Columns.Single(c => c.BaseColumn.Name == n);
            // a query without a server to run it
            KindBox(column("Name")).SelectedItem = DataGeneratorProject.GeneratorType.GT_QUERY;
            ((IQueryGenerator)column("Name").Generator).Query = "SELECT Name FROM dbo.Customer";
            // With no connection, the query cannot be validated and the no-valid-query warning
            // appears; switching to the predefined kind removes it and lets the export check pass.
            new EditorProbe(column("Name")).Changed("Query");
            Assert.Equal(column("Name") + ": " + SelsaRen.Generate.Properties.GuiStrings.FROM_QUERY_NO_VALID_QUERY, column("Name").Warning.Msg);
            KindBox(column("Name")).SelectedItem = DataGeneratorProject.GeneratorType.GT_PREDEFINED;
            Assert.Null(column("Name").Warning);
            Assert.True(ExceptionHelper.AdditionalChecksIfFileGeneratorsAreOK());

            // the check constraint's warning goes when the values keep to it
            KindBox(column("Age")).SelectedItem = DataGeneratorProject.GeneratorType.GT_INCREMENTAL;
            // The incremental kind's default values are expected to break the 18 to 99 check; a
            // start of 18 and a maximum of 99 keep to it, so the warning goes.
            Assert.Contains("Check constraint", column("Age").Warning.Msg);
            var properties = System.ComponentModel.TypeDescriptor.GetProperties(column("Age").Generator);
            properties["StartValue"].SetValue(column("Age").Generator, properties["StartValue"].Converter.ConvertFromString("18"));
            properties["MaxValue"].SetValue(column("Age").Generator, properties["MaxValue"].Converter.ConvertFromString("99"));
            new EditorProbe(column("Age")).Changed("MaxValue");
            Assert.Null(column("Age").Warning);

            // three values cannot fill the unique column's rows
            KindBox(column("Code")).SelectedItem = DataGeneratorProject.GeneratorType.GT_LIST;
            // Code is unique, and three list values are expected to give the 'cannot hold as many
            // unique values' warning for the table's rows.
            new[] { "AA", "BB", "CC" }.ToList().ForEach(((IListGenerator)column("Code").Generator).AddElement);
            new EditorProbe(column("Code")).Changed("Values");
            Assert.Contains("cannot hold as many unique values", column("Code").Warning.Msg);
        }

        [Fact]
        public void The_preview_and_the_referencing_tables_follow_a_new_row_count()
        {
            // Makes a table current, types its row count into the table pane on a shown form, and
            // returns Order's warnings afterwards.
            Func<string, int, System.Collections.Generic.List<SelsaRen.DataGenerator.Logging.LogEventArgs>> rows = (table, count) =>
            {
                GenerateCommon.Instance.Table = TableNamed(table);
                using (var shown = new System.Windows.Forms.Form())
                {
                    var pane = new AxTableGenerationSettingsDx();
                    shown.Controls.Add(pane);
                    shown.Show();
                    pane.Controls.OfType<System.Windows.Forms.TableLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.NumericUpDown>().First().Value = count;
                }
                return TableNamed("dbo.Order").Warnings;
            };
            // Order at 3 rows, selected, then set to 100: the preview should hold 100 rows and its
            // second tab 100 INSERT INTO statements without another selection.
            rows("dbo.Order", 3);
            TreeViewViewModel.OnSelectTable(GenerateCommon.Instance);
            rows("dbo.Order", 100);
            Assert.Equal(100, AxPreviewDx.Instance.PreviewTable.Rows.Count);
            string sql = AxPreviewTestDataPaneDx.Instance.Controls.OfType<System.Windows.Forms.TabControl>().Single().TabPages[1].Controls[0].Text;
            Assert.Equal(100, System.Text.RegularExpressions.Regex.Matches(sql, "INSERT INTO").Count);

            // With Order at 100 rows, Customer at 3 rows gives a warning naming the 3, at 5 rows
            // exactly one warning about [dbo].[Customer], and at 100 rows none.
            Assert.Contains(rows("dbo.Customer", 3), w => w.Msg.Contains("which will have 3 rows"));
            Assert.Single(rows("dbo.Customer", 5), w => w.Msg.Contains("[dbo].[Customer]"));
            Assert.DoesNotContain(rows("dbo.Customer", 100), w => w.Msg.Contains("[dbo].[Customer]"));
        }

        [Fact]
        public void Lists_of_any_type_are_edited_as_a_new_list()
        {
            Column amount = TableNamed("dbo.Order").Generator.Columns.Single(c => c.BaseColumn.Name == "Amount");
            // On a decimal column the plain list's Values uses ListCopyEditor.
            amount.Generator = GeneratorFactory.Instance.GetGenerator(amount, DataGeneratorProject.GeneratorType.GT_LIST);
            new EditorProbe(amount);
            var values = System.ComponentModel.TypeDescriptor.GetProperties(amount.Generator)["Values"];
            var editor = (System.Drawing.Design.UITypeEditor)values.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            Assert.IsType<SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx.ListCopyEditor>(editor);
            // without a window to edit in, the copy comes back as it was: the grid sets it as a new value
            object list = values.GetValue(amount.Generator);
            // Without a service provider the editor should hand back a different object, so
            // setting the result counts as a new value.
            Assert.NotSame(list, editor.EditValue(null, null, list));
        }

        [Fact]
        public void A_second_script_shows_its_own_tables_checked_and_the_preview_names_the_table_shown()
        {
            string library = Path.Combine(m_dir, "Library.sql");
            // Three tables of 2, 3 and 3 columns, 8 rows in all.
            File.WriteAllText(library, "CREATE TABLE dbo.Member (MemberId int PRIMARY KEY, Name nvarchar(20))\r\nGO\r\n" +
                "CREATE TABLE dbo.Book (BookId int PRIMARY KEY, Title nvarchar(20), Pages int)\r\nGO\r\n" +
                "CREATE TABLE dbo.Loan (LoanId int PRIMARY KEY, BookId int REFERENCES dbo.Book(BookId), Fee money)\r\n");
            // Order is unchecked before the switch, so the test shows that the new script's tables
            // all come in checked and that the old check does not carry over.
            TableNamed("dbo.Order").Checked = false;
            m_form.Grid.SyncCheckStateFromDataSource();
            GlobalOptions.Instance.DatabaseOptions.ScriptSourcePath = library;
            GenerateCommon.Instance.ConnectionFormType = ConnectionFormType.Edit;
            new ConnectionManager();
            Assert.True(ConnectionManager.Instance.StartProgressForm());

            var view = m_form.Grid.GridView;
            Assert.Equal(8, view.RowCount);
            Assert.Equal(8, view.GetSelectedRows().Length);
            // The first row handle whose row belongs to the named table.
            Func<string, int> rowOf = table => Enumerable.Range(0, view.RowCount).First(h => ((CatalogObject)view.GetRow(h)).Table.ToString() == table);
            // Focusing Book and then Loan should title the preview after the table focused last:
            // Loan with its 3 columns.
            view.FocusedRowHandle = rowOf("dbo.Book");
            view.FocusedRowHandle = rowOf("dbo.Loan");
            Assert.Equal("dbo.Loan (3 columns)", AxPreviewDx.Instance.TestDataPreviewTitle);
        }

        [Fact]
        public void Cross_column_editor_chooses_the_source_columns()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column code = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Code");
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            GenerateCommon.Instance.SelectedColumn = code;
            // The cross-column editor offers two source pickers. With both set to Name, each Code
            // value is expected to be Name's first letter, a space and that letter again, row for
            // row with Name's preview.
            code.Generator = GeneratorFactory.Instance.GetGenerator(code, DataGeneratorProject.GeneratorType.GT_CROSS_COLUMN);
            var editor = SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx.For(code);
            var sources = editor.Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.ComboBox>().ToList();
            Assert.Equal(2, sources.Count);
            sources.ForEach(s => s.SelectedItem = "Name");

            var names = Preview(name, 5);
            Assert.Equal(names.Select(n => n.Substring(0, 1) + " " + n.Substring(0, 1)), Preview(code, 5));
        }

        /// <summary>
        /// The kind box of the column's pane, as selecting the column shows it
        /// </summary>
        private static System.Windows.Forms.ComboBox KindBox(Column column)
        {
            // Sets the selected column first, so the pane built next shows that column; the pane's
            // only ComboBox is the kind box.
            GenerateCommon.Instance.SelectedColumn = column;
            return new AxColumnGenerationSettingsDx().Controls.OfType<System.Windows.Forms.ComboBox>().Single();
        }

        /// <summary>
        /// Builds the column's editor and returns the combo boxes of its flow panel in order: the
        /// two sources of a cross column, or the parent table and column of a manual foreign key.
        /// </summary>
        private static System.Collections.Generic.List<System.Windows.Forms.ComboBox> Pickers(Column column)
        {
            return SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx.For(column).Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.ComboBox>().ToList();
        }

        [Fact]
        public void A_reopened_project_keeps_its_cross_column_and_manual_foreign_key_generators()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            // Takes 'table:column', e.g. dbo.Order:OrderId, and finds that column.
            Func<string, Column> column = n => TableNamed(n.Split(':')[0]).Generator.Columns.Single(c => c.BaseColumn.Name == n.Split(':')[1]);
            // Name becomes a cross column over Code and CustomerId, and Age a manual foreign key
            // to Order.OrderId; after save and reopen the pickers must show the same choices, and
            // Age must preview OrderId's values.
            KindBox(column("dbo.Customer:Name")).SelectedItem = DataGeneratorProject.GeneratorType.GT_CROSS_COLUMN;
            var sources = Pickers(column("dbo.Customer:Name"));
            sources[0].SelectedItem = "Code";
            sources[1].SelectedItem = "CustomerId";
            KindBox(column("dbo.Customer:Age")).SelectedItem = DataGeneratorProject.GeneratorType.GT_MANUAL_FK;
            var parent = Pickers(column("dbo.Customer:Age"));
            parent[0].SelectedItem = TableNamed("dbo.Order");
            parent[1].SelectedItem = column("dbo.Order:OrderId");
            string file = Path.Combine(m_dir, "Shop.axgn");
            GenerateCommon.Instance.Project.Save(file);

            GenerateCommon.Instance.Project.StartDeserialization(file);

            GenerateCommon.Instance.Table = TableNamed("dbo.Customer");
            GenerateCommon.Instance.SelectedColumn = column("dbo.Customer:Name");
            Assert.Equal(new[] { "Code", "CustomerId" }, Pickers(column("dbo.Customer:Name")).Select(p => p.SelectedItem));
            Assert.Equal(new object[] { TableNamed("dbo.Order"), column("dbo.Order:OrderId") }, Pickers(column("dbo.Customer:Age")).Select(p => p.SelectedItem));
            Assert.Equal(Preview(column("dbo.Order:OrderId"), 5), Preview(column("dbo.Customer:Age"), 5));
            // the initials follow the source column's generator of now
            var codes = (IListGenerator)GeneratorFactory.Instance.GetGenerator(column("dbo.Customer:Code"), DataGeneratorProject.GeneratorType.GT_LIST);
            // With Code now drawn from A1, B2 and C3, Name reads as Code's first letter, a space
            // and CustomerId's first digit, e.g. 'A 1'.
            new[] { "A1", "B2", "C3" }.ToList().ForEach(codes.AddElement);
            column("dbo.Customer:Code").Generator = codes;
            Assert.All(Preview(column("dbo.Customer:Name"), 5), v => Assert.Matches("^[ABC] [1-9]$", v));
            // SQL output goes into the test folder, which already holds Shop.sql, hence the minus
            // 1 before expecting two files.
            GenerateCommon.Instance.Data.GenerateOutput(m_dir, SelsaRen.DataGenerator.OutputGenerators.BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL);
            Assert.Equal(2, Directory.GetFiles(m_dir, "*.sql").Length - 1);
        }

        [Fact]
        public void The_kind_box_shows_the_kind_of_the_columns_generator()
        {
            Func<string, Column> column = n => TableNamed("dbo.Customer").Generator.Columns.Single(c => c.BaseColumn.Name == n);
            GenerateCommon.Instance.Table = TableNamed("dbo.Customer");
            // Defaults: incremental for the identity CustomerId and random for Age.
            Assert.Equal(DataGeneratorProject.GeneratorType.GT_INCREMENTAL, KindBox(column("CustomerId")).SelectedItem);
            Assert.Equal(DataGeneratorProject.GeneratorType.GT_RANDOM, KindBox(column("Age")).SelectedItem);
            // the check constraint's probe leaves the chosen kind
            KindBox(column("Age")).SelectedItem = DataGeneratorProject.GeneratorType.GT_LIST;
            // Generating Age's test data must leave the list kind chosen, and that kind must
            // survive save and reopen while Code stays random.
            TestData.Instance.Generate(column("Age"));
            Assert.Equal(DataGeneratorProject.GeneratorType.GT_LIST, KindBox(column("Age")).SelectedItem);
            string file = Path.Combine(m_dir, "Shop.axgn");
            GenerateCommon.Instance.Project.Save(file);

            GenerateCommon.Instance.Project.StartDeserialization(file);

            GenerateCommon.Instance.Table = TableNamed("dbo.Customer");
            Assert.Equal(DataGeneratorProject.GeneratorType.GT_LIST, KindBox(column("Age")).SelectedItem);
            Assert.Equal(DataGeneratorProject.GeneratorType.GT_RANDOM, KindBox(column("Code")).SelectedItem);
        }

        [Fact]
        public void Manual_foreign_key_takes_the_values_of_the_parent_picked()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            Column code = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Code");
            // Name becomes a manual foreign key to Code in its own table, so its values are
            // expected to equal Code's, row for row.
            name.Generator = GeneratorFactory.Instance.GetGenerator(name, DataGeneratorProject.GeneratorType.GT_MANUAL_FK);
            var editor = SelsaRen.Generate.UI.Controls.GeneratorsUI.GeneratorEditorDx.For(name);
            var pickers = editor.Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.ComboBox>().ToList();
            pickers[0].SelectedItem = customer;
            pickers[1].SelectedItem = code;

            Assert.Equal(DataGeneratorProject.GeneratorType.GT_MANUAL_FK, name.GeneratorType);
            Assert.Equal(Preview(code, 5), Preview(name, 5));
        }

        [Fact]
        public void User_defined_generator_is_applied_to_another_column()
        {
            Table customer = TableNamed("dbo.Customer");
            GenerateCommon.Instance.Table = customer;
            Column name = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Name");
            // Saves a two-capital pattern as a char user-defined generator with no share folders.
            name.Generator = GeneratorFactory.Instance.GetGenerator(name, DataGeneratorProject.GeneratorType.GT_REGEXP);
            ((IRegExpGenerator)name.Generator).RegExp = "[A-Z]{2}";
            string generatorName = "Two" + Guid.NewGuid().ToString("N");
            ((BaseGenerator)name.Generator).SaveAsUserDefined(generatorName, "char", false, new System.Collections.Generic.List<string>());
            Column code = customer.Generator.Columns.Single(c => c.BaseColumn.Name == "Code");
            GenerateCommon.Instance.SelectedColumn = code;
            var pane = new AxColumnGenerationSettingsDx();
            var bar = pane.Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().Single();
            // Picks the saved generator in the bar's box and clicks the bar's first button to
            // apply it to Code; deleting it right after shows that the column keeps the pattern on
            // its own.
            bar.Controls.OfType<System.Windows.Forms.ComboBox>().Single().SelectedItem = generatorName;
            bar.Controls.OfType<System.Windows.Forms.Button>().First().PerformClick();
            UserDefinedHelper.Delete(generatorName);

            Assert.Equal("[A-Z]{2}", ((IRegExpGenerator)code.Generator).RegExp);
            // The kind box then shows the user-defined kind.
            Assert.Equal(DataGeneratorProject.GeneratorType.GT_USERDEFINED, pane.Controls.OfType<System.Windows.Forms.ComboBox>().Single().SelectedItem);
            // fitted to the column as a chosen kind is: Code is unique
            Assert.True(code.Generator.Unique);
        }

        [Fact]
        public void Excel_preview_holds_the_tables_rows()
        {
            // Tab-separated lines: the header with the three column names, then 100 rows, 101
            // lines in all; the first row starts with 1 for both OrderId and CustomerId.
            string[] lines = new SelsaRen.DataGenerator.OutputGenerators.ExcelExportPreviewData(TableNamed("dbo.Order")).GetData().Trim().Split('\n');
            Assert.Equal("OrderId\tCustomerId\tAmount", lines[0].Trim());
            Assert.Equal(101, lines.Length);
            Assert.Equal(new[] { "1", "1" }, lines[1].Split('\t').Take(2));
        }

        [Fact]
        public void A_wrong_password_stops_the_connection_and_the_window_goes_on()
        {
            using (SqlServer.TdsServer server = StartServer())
            {
                // the connection dialog's Connect with these fields
                Func<string, bool> connect = password =>
                {
                    // Runs the dialog's private OnConnect with a connection string to the local
                    // server and counts a DialogResult of OK as success.
                    var dialog = ConnectionFormDx.Instance;
                    dialog.ConnectToDbGenerate.UseScriptSource = false;
                    dialog.ConnectToDbGenerate.ConnectionString = "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=Shop;User ID=tester;Password=" + password;
                    // Reset before each attempt, so an earlier OK cannot hide a later failure.
                    dialog.DialogResult = System.Windows.Forms.DialogResult.None;
                    typeof(ConnectionFormDx).GetMethod("OnConnect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                    return dialog.DialogResult == System.Windows.Forms.DialogResult.OK;
                };
                ComConsole.InitializeConsoleMode(new string[0]);
                try
                {
                    // The wrong password must fail without ending the test; the right one then
                    // replaces the script's tables with the server's single Category table.
                    Assert.False(connect("wrong"));
                    Assert.True(connect("Secret#1"));
                }
                finally
                {
                    ComConsole.UninitializeConsoleMode();
                }
                Assert.Equal(new[] { "dbo.Category" }, GenerateCommon.Instance.Tables.Select(t => t.ToString()));
            }
        }

        [Fact]
        public void Cancel_leaves_the_options_and_the_scripts_as_they_were()
        {
            // The options form is shown and closed without accepting, so the delimiter changed in
            // the meantime is expected back at ','.
            GlobalOptions.Instance.CsvOptions = new CsvOptions { Delimiter = ',' };
            var options = new OptionsFormDx();
            options.Show();
            GlobalOptions.Instance.CsvOptions.Delimiter = ';';
            options.Close();
            Assert.Equal(',', GlobalOptions.Instance.CsvOptions.Delimiter);

            // The same rule holds for the additional scripts form's pre-generation script, which
            // is cleared at the end so the singleton carries nothing over.
            AdditionalScriptService.Instance.PreGenerationScript = "before.sql";
            var scripts = new AdditionalScriptsFormDx();
            scripts.Show();
            AdditionalScriptService.Instance.PreGenerationScript = "other.sql";
            scripts.Close();
            Assert.Equal("before.sql", AdditionalScriptService.Instance.PreGenerationScript);
            AdditionalScriptService.Instance.PreGenerationScript = null;
        }

        [Fact]
        public void Each_way_of_checking_tables_updates_the_order_and_the_status_line()
        {
            Table order = TableNamed("dbo.Order");
            // The first item of the status strip is the status line; the menu helper finds a
            // drop-down item of any top menu by its text.
            var status = m_form.Controls.OfType<System.Windows.Forms.StatusStrip>().Single().Items[0];
            Func<string, System.Windows.Forms.ToolStripItem> menu = text => m_form.Controls.OfType<System.Windows.Forms.MenuStrip>().Single().Items
                .OfType<System.Windows.Forms.ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<System.Windows.Forms.ToolStripItem>()).Single(i => i.Text == text);

            // as the window started by the SSMS add-in checks its one table
            ConnectionManager.Instance.LoadProjectFromSSMS("dbo.Customer");
            // Loading for one table leaves Order out of SortedTables, and the status line counts 2
            // tables with 1 checked.
            Assert.DoesNotContain(order, GenerateCommon.Instance.Data.SortedTables);
            Assert.EndsWith("2 tables, 1 checked", status.Text);

            // Check all and uncheck all from the menu must update SortedTables and the status line
            // together.
            menu(SelsaRen.Generate.Properties.GuiStrings.CHECK_ALL).PerformClick();
            Assert.Contains(order, GenerateCommon.Instance.Data.SortedTables);
            Assert.EndsWith("2 tables, 2 checked", status.Text);

            menu(SelsaRen.Generate.Properties.GuiStrings.UNCHECK_ALL).PerformClick();
            Assert.Empty(GenerateCommon.Instance.Data.SortedTables);
            Assert.EndsWith("2 tables, 0 checked", status.Text);
        }

        [Fact]
        public void Recent_projects_are_read_at_the_start_and_each_opened_one_is_added()
        {
            string first = Path.Combine(m_dir, "First.axgn");
            string second = Path.Combine(m_dir, "Second.axgn");
            GenerateCommon.Instance.Project.Save(first);
            GenerateCommon.Instance.Project.Save(second);
            Directory.CreateDirectory(GenerateCommon.Instance.GenerateLocalAppDirectory);
            // Only the first project is written to the recent-files file before the restart.
            new RecentFilesManagement().RecentProjects.Add(first);
            GenerateCommon.Instance.SerializeObject(RecentFilesManagement.Instance, GenerateCommon.Instance.RecentFilesDeployPath);
            // A new manager before the new form, so the list the form shows can only come from the
            // file.
            new RecentFilesManagement();

            using (var restarted = new MainForm())
            {
                Assert.NotEqual(IntPtr.Zero, restarted.Handle);
                Assert.Equal(new[] { first }, RecentFilesManagement.Instance.RecentProjects.Cast<dynamic>().Select(r => (string)r.FilePath));
                // LoadProjectFile is private, so it is invoked through reflection to open the
                // second project the way the window does.
                typeof(MainForm).GetMethod("LoadProjectFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(restarted, new object[] { second });
            }
            // A new manager filled from the file again; the paths are sorted because their stored
            // order is not what is being checked.
            new RecentFilesManagement();
            GenerateCommon.Instance.DeserializeObject(RecentFilesManagement.Instance, GenerateCommon.Instance.RecentFilesDeployPath);
            Assert.Equal(new[] { first, second }, RecentFilesManagement.Instance.RecentProjects.Cast<dynamic>().Select(r => (string)r.FilePath).OrderBy(f => f));
        }

        [Fact]
        public void Warnings_that_no_longer_hold_leave_the_table_and_the_list()
        {
            Table customer = TableNamed("dbo.Customer");
            Table order = TableNamed("dbo.Order");
            Column amount = order.Generator.Columns.Single(c => c.BaseColumn.Name == "Amount");
            // With Customer unchecked, validating Order's Amount should warn about
            // [dbo].[Customer], which Order references; after checking it again the warning must
            // leave both the table and the list.
            customer.Checked = false;
            WarningsManager.Instance.Violation.ValidateColumns(order, amount);
            Assert.Contains(order.Warnings, w => w.Msg.Contains("[dbo].[Customer]"));
            customer.Checked = true;
            WarningsManager.Instance.Violation.ValidateColumns(order, amount);
            Assert.DoesNotContain(order.Warnings, w => w.Msg.Contains("[dbo].[Customer]"));
            Assert.DoesNotContain(WarningsManager.Instance.AllWarnings(), w => w.Msg.Contains("[dbo].[Customer]"));

            // A delete trigger on Customer; running DeleteTriggers with true and then false should
            // leave no warning that names it.
            customer.BaseTable.Triggers.Add(new SelsaRen.Common.Scripting.SqlTrigger { Name = "trDel", IsDelete = true });
            WarningsManager.Instance.Violation.DeleteTriggers(true, customer);
            WarningsManager.Instance.Violation.DeleteTriggers(false, customer);
            Assert.DoesNotContain(customer.Warnings, w => w.Msg.Contains("trDel"));
        }
    }
}
