using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using SelsaRen.Common.Dependency;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Exceptions;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Common.UI;
using SelsaRen.DataGenerator.Properties;
using System.Data;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using SelsaRen.DataGenerator.PostGenerationSummary;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SelsaRen.DataGenerator.ActionPlan;
using SelsaRen.DataGenerator.OutputGenerators;

namespace SelsaRen.DataGenerator
{
    /// <summary>
    /// Main project
	/// Direct serialization and "manual" import and export works
    /// </summary>
    public class DataGeneratorProject
    {
        /// <summary>
        /// Generator types
        /// </summary>
        public enum GeneratorType
        {
            /// <summary>
            /// GetGeneratorType produces only GT_CSV, GT_TABLE, GT_QUERY, GT_LIST, GT_REGEXP,
            /// GT_DIRECTORY, GT_INCREMENTAL, GT_RANDOM and GT_SERVERASSIGNED; no method in this
            /// class returns the other values.
            /// </summary>
            GT_RANDOM,
            GT_INCREMENTAL,
            GT_LIST,
            GT_TABLE,
            GT_QUERY,
            GT_CSV,
            GT_DIRECTORY,
            GT_REGEXP,
            GT_FOREIGNKEY,
            GT_SERVERASSIGNED,
            GT_PREDEFINED,
            GT_USERDEFINED,
            GT_CROSS_COLUMN,
            GT_TEXT,
            GT_MANUAL_FK,
            GT_LIST_REGEX,
            GT_IRONPYTHON,
            GT_RANGED_LIST,
            GT_TEXT_FILE,
            GT_EXCEL_FILE,
            GT_JSON_FILE,
            GT_XML_FILE,
            GT_GRAPH
        }

        /// <summary>
        /// Step counter bumped once per table cleared, once per table generated and once per script
        /// run; it is reset to 0 after the clearing phase (when any checked table clears data) and
        /// again after all tables are generated.
        /// </summary>
        public int Progress { get; set; }
        /// <summary>
        /// Global event when the output is generated
        /// </summary>
        public EventHandler<OutputProgressEventArgs> progresssListener { get; set; }
        /// <summary>
        /// Project settings and options (primary etc)
        /// </summary>
        public DataGeneratorProjectSettings ProjectSettings { get; set; }
        /// <summary>
        /// Default count of rows to generate
        /// </summary>
        const int DEFAULT_COUNT_OF_ROWS = 100;
        /// <summary>
        /// Default percent to generate
        /// </summary>
        const int DEFAULT_COUNT_OF_PERCENT = 100;
        /// <summary>
        /// Default count of time to generate
        /// </summary>
        static TimeSpan DEFAULT_COUNT_OF_TIME = TimeSpan.FromSeconds(30);
        /// <summary>
        /// The current instance
        /// </summary>
        public static DataGeneratorProject This { get; set; }
        /// <summary>
        /// The script file name
        /// </summary>
        public string PreProcessingScriptFileName { get; set; }

        /// <summary>
        /// The integrated script file name
        /// </summary>
        public string PostProcessingScriptFileName { get; set; }
        /// <summary>
        /// The pre-processing script type
        /// </summary>
        public ScriptType AdditionalPreScriptType { get; set; }

        /// <summary>
        /// The post-processing script type
        /// </summary>
        public ScriptType AdditionalPostScriptType { get; set; }

        /// <summary>
        /// Column content will be exported as single array
        /// </summary>
        public bool JsonArray { get; set; }

        /// <summary>
        /// Paths of the generated output files
        /// </summary>
        public StringCollection FilePaths
        {
            get
            {
                return m_filePaths;
            }
            set
            {
                m_filePaths = value;
            }
        }
        /// <summary>
        /// Backing list for FilePaths; GenerateOutput(string, ...) replaces it with an empty
        /// collection at the start of every run, so it only lists the files from the latest run.
        /// </summary>
        StringCollection m_filePaths = new StringCollection();

        string s_exportToExcelPath = string.Empty;

        /// <summary>
        /// Path where the excel sheet will be created
        /// </summary>
        public string ExportToExcelPath
        {
            get
            {
                return s_exportToExcelPath;
            }
            set
            {
                s_exportToExcelPath = value;
            }
        }

        /// <summary>
        /// Default naming parts for populate-to-table output; the three properties below start from
        /// these values and are passed unchanged, together with ServerName and DatabaseName, to
        /// each table generator's GenerateOutput.
        /// </summary>
        const string DEF_PopulateTableNamePopulatePrefix = "Populate_";
        const string DEF_PopulateTableNameTagPrefix = @"%Server%_%Database%";
        const string DEF_PopulateTableNameAllTableName = @"EXPORT_DATA";

        /// <summary>
        /// Populate to table table name prefix
        /// </summary>
        public string TableNamePopulatePrefix { get; set; } = DEF_PopulateTableNamePopulatePrefix;

        /// <summary>
        /// Populate to table table name server/database
        /// </summary>
        public string TableNameTagPrefix { get; set; } = DEF_PopulateTableNameTagPrefix;
        /// <summary>
        /// Populate to table base table name
        /// </summary>
        public string AllTableName { get; set; } = DEF_PopulateTableNameAllTableName;

        /// <summary>
        /// Whether to implement templating randomization generation
        /// </summary>
        public bool RandomizeSeedOnGeneration { get; set; } = true;

        /// <summary>
        /// Randomizes the seed on generation.
        /// </summary>
        /// <param name="table">Table.</param>
        private void randomizeSeedOnGeneration(Table table)
        {
            // Only checked columns whose generator derives from BaseRandomGenerator get a new
            // seed; other generators keep their state. It is called after each table's live
            // generation when RandomizeSeedOnGeneration is true, so a later run produces different
            // random values.
            foreach (Column _c in table.Generator.Columns)
                if (_c.Checked && _c.Generator is BaseRandomGenerator)
                    (_c.Generator as BaseRandomGenerator).RandomizeSeed();
        }

        /// <summary>
        /// The tables
        /// </summary>
        List<Table> tables = new List<Table>();

        /// <summary>
        /// Tables
        /// </summary>
        public List<Table> Tables
        {
            get
            {
                return tables;
            }
            set
            {
                tables = value;
            }
        }

        /// <summary>
        /// Sorted tables
        /// </summary>
        public List<Table> SortedTables { get; set; }

        /// <summary>
        /// The views
        /// </summary>
        List<View> views = new List<View>();

        /// <summary>
        /// Views
        /// </summary>
        public List<View> Views
        {
            get
            {
                return views;
            }
            set
            {
                views = value;
            }
        }
        /// <summary>
        /// Currently parsed table
        /// </summary>
        public static Table CurrentTable { get; set; }

        /// <summary>
        /// The DB name
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// The server name
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Currently parsed column
        /// </summary>
        public static Column SelectedColumn { get; set; }

        /// <summary>
        /// Scripting module
        /// </summary>
        public static Scripting Scripter { get; set; }

        /// <summary>
        /// ADO connection
        /// </summary>
        public static IConnection Connection { get; set; }

        /// <summary>
        /// Before Generation
        /// </summary>
        public List<string> BeforeScripts
        {
            get
            {
                return beforeScripts;
            }
            set
            {
                beforeScripts = value;
            }
        }

        /// <summary>
        /// After Generation
        /// </summary>
        public List<string> AfterScripts
        {
            get
            {
                return afterScripts;
            }
            set
            {
                afterScripts = value;
            }
        }

        /// <summary>
        /// The pre and post summary
        /// </summary>
        public DataGeneratorPostGenerationSummary PostSummary { get; set; }

        /// <summary>
        /// The exception helper
        /// </summary>
        public static Exception ExceptionHelper { get; set; }

        /// <summary>
        /// The connection string
        /// </summary>
        public string ConnectionString { get; set; }


        /// <summary>
        /// Set from each table's ComplexityLevel just before that table is generated, so it always
        /// reflects the table currently being produced.
        /// </summary>
        public static int CacheSize { get; set; }

        /// <summary>
        /// ScriptExist reads only element 0 of these lists: a file path for ScriptType.External,
        /// the SQL text itself for ScriptType.Internal.
        /// </summary>
        List<string> beforeScripts = new List<string>();
        List<string> afterScripts = new List<string>();

        /// <summary>
        /// UpdateSubStep event handler
        /// </summary>
        public event EventHandler UpdateSubStep;

        /// <summary>
        /// ProgresssListener event handler
        /// </summary>
        public EventHandler<OutputProgressEventArgs> ProgresssListener { get; set; }

        /// <summary>
        /// Generation Warnings
        /// </summary>
        List<DataGeneratorWarning> m_warnings = new List<DataGeneratorWarning>();

        /// <summary>
        /// Verify clears this list and refills it; GenerateOutput(string, ...) calls Verify first
        /// and then appends generation warnings, so after a run it holds both kinds.
        /// </summary>
        public List<DataGeneratorWarning> Warnings
        {
            get
            {
                return m_warnings;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DataGeneratorProject()
        {
        }

        /// <summary>
        /// Imports the project from XML
        /// </summary>
        /// <returns>The project from XML.</returns>
        /// <param name="filename">Filename.</param>
        public static DataGeneratorProject ImportFromXml(string filename)
        {
            // XmlSerializer ignores static members, so Scripter, Connection and the other static
            // properties are not restored by this import and need to be set separately.
            XmlSerializer serializer = new XmlSerializer(typeof(DataGeneratorProject));
            using (StreamReader objSR = new StreamReader(filename))
                return (DataGeneratorProject)serializer.Deserialize(objSR);
        }

        /// <summary>
        /// Imports from scripting
        /// </summary>
        /// <returns>The from scripting.</returns>
        /// <param name="scripting">Scripting.</param>
        /// <param name="connection">Connection.</param>
        public static DataGeneratorProject ImportFromScripting(SelsaRen.Common.Scripting.IScripting scripting, IConnection connection)
        {
            // Side effect on shared static state: the `as` cast leaves Scripter null when the
            // given IScripting is not a Scripting instance, and GetObjectsOrder later reads
            // Scripter.
            Scripter = scripting as SelsaRen.Common.Scripting.Scripting;

            DataGeneratorProject project = new DataGeneratorProject();

            // One Table is created per scripted SqlTable, keeping the order in which scripting
            // lists them.
            foreach (SqlTable st in scripting.Tables)
            {
                Table newTable = new Table(st);
                project.tables.Add(newTable);
            }

            // this way is faster, rather don't close
            connection.OpenConnection();

            // Each imported table starts checked with 100 rows, 100 percent and a 30-second time
            // limit, then the factory sets up its column generators over the connection opened
            // just above.
            foreach (Table table in project.tables)
            {
                table.Generator.CountRows = DEFAULT_COUNT_OF_ROWS;
                table.Generator.CountPercent = DEFAULT_COUNT_OF_PERCENT;
                table.Generator.CountTime = DEFAULT_COUNT_OF_TIME;
                table.Checked = true;

                GeneratorFactory.Instance.SetupTable(table, connection, scripting);
            }

            foreach (SqlView sv in scripting.Views)
            {
                View newView = new View(sv);
                project.views.Add(newView);
            }

            // Foreign-key setup gets the whole table list, so it runs in a separate pass after
            // every table has been created and set up; a referenced table later in the list is
            // then already present.
            foreach (Table table in project.tables)
            {
                GeneratorFactory.Instance.SetupTableFk(project.tables, table);
            }

            connection.CloseConnection();

            return project;
        }

        /// <summary>
        /// Exports to XML
        /// </summary>
        /// <param name="filename">File to export to</param>
        public void ExportToXml(string filename)
        {
            // Uses the runtime type, so a derived instance is serialized with its own members; the
            // file is overwritten rather than appended to.
            XmlSerializer serializer = new XmlSerializer(this.GetType());

            // we need explicit disposing of serializer, otherwise the file will not be accessible in the same application instance
            using (StreamWriter objSR = new StreamWriter(filename, false))
                serializer.Serialize(objSR, this);
        }

        /// <summary>
        /// Checks substrings of the generator's ToString text in a fixed order and returns the
        /// first match. For example, text containing both "Table" and "List" yields GT_TABLE. The
        /// "Incremental" test reads column.GeneratorType instead of column.Generator, and anything
        /// matching none of the tests maps to GT_SERVERASSIGNED.
        /// </summary>
        public static GeneratorType GetGeneratorType(Column column)
        {
            if (column.Generator.ToString().Contains("CSV"))
            {
                return GeneratorType.GT_CSV;
            }
            else if (column.Generator.ToString().Contains("Table"))
            {
                return GeneratorType.GT_TABLE;
            }
            else if (column.Generator.ToString().Contains("Query"))
            {
                return GeneratorType.GT_QUERY;
            }
            else if (column.Generator.ToString().Contains("List"))
            {
                return GeneratorType.GT_LIST;
            }
            else if (column.Generator.ToString().Contains("RegExp"))
            {
                return GeneratorType.GT_REGEXP;
            }
            else if (column.Generator.ToString().Contains("Directory"))
            {
                return GeneratorType.GT_DIRECTORY;
            }
            else if (column.GeneratorType.ToString().Contains("Incremental"))
            {
                return GeneratorType.GT_INCREMENTAL;
            }
            else if (column.Generator.ToString().Contains("Random"))
            {
                return GeneratorType.GT_RANDOM;
            }
            return GeneratorType.GT_SERVERASSIGNED;
        }

        /// <summary>
        /// Generates the output. The output can be written via its own IOutputManager
        /// </summary>
        /// <param name="output">Output.</param>
        public int GenerateOutput(OutputGenerators.IOutputGenerator output)
        {
            // Walks Tables in list order (not SortedTables) and skips unchecked tables. An
            // exception from one table is swallowed so the remaining tables are still written.
            foreach (Table table in Tables)
                if (table.Checked)
                    try
                    {
                        table.Generator.GenerateOutput(output, ProjectSettings);
                    }
                    catch
                    {
                    }

            // The returned count comes from the output's data writer, not from the tables; with no
            // writer the result is 0 even if tables produced output.
            IDataWriter datawriter = output.GetDataWriter();
            if (datawriter != null)
                return datawriter.RowsWritten;
            return 0;
        }

        /// <summary>
        /// Gets the sorted ordered list.
        /// </summary>
        /// <returns>The sorted list.</returns>
        public List<Table> getSortedList()
        {
            // Only checked tables are passed to the dependency sort; the OrderItemSet half of the
            // result is dropped.
            List<Table> selectedTables = new List<Table>();
            foreach (Table table in tables)
            {
                if (table.Checked)
                {
                    selectedTables.Add(table);
                }
            }

            return GetObjectsOrder(selectedTables).Item1;
        }

        /// <summary>
        /// Generates the output. This generator generates data to list of string arrays (list of records)
        /// </summary>
        /// <returns>The output.</returns>
        /// <param name="path">Path.</param>
        /// <param name="outputType">Output type.</param>
        /// <param name="actionListener"></param>
		/// <param name="isSimulate"></param>
		public int GenerateOutput(string path, BaseOutputGenerator.OutputGeneratorType outputType, EventHandler<ActionPlanEventArgs> actionListener = null, bool isSimulate = false)
        {
            // path is a connection string for live output and an output directory for file outputs
            // (CheckAndAddFilepaths combines it with table names). The return value is the sum of
            // rows produced by all checked tables.
            int totalRows = 0;
            DatabaseOptions options = GlobalOptions.Instance.DatabaseOptions;

            // Maps each referenced (parent) table to the checked child tables pointing at it. With
            // Orders referencing Customers, the entry is Customers → [Orders]; if Customers later
            // falls short of rows, a warning naming both tables is added. A child with two keys to
            // the same parent appears twice in its list.
            Dictionary<SqlTable, List<SqlTable>> primaryTablesDictionary = new Dictionary<SqlTable, List<SqlTable>>();

            foreach (Table table in Tables)
            {
                if (table.Checked &&
                    table.BaseTable.ForeignKeys.Count > 0)
                {
                    foreach (SqlForeignKey fk in table.BaseTable.ForeignKeys)
                    {
                        SqlTable _primaryTable = fk.RefTable as SqlTable;

                        if (!primaryTablesDictionary.ContainsKey(_primaryTable))
                        {
                            primaryTablesDictionary.Add(_primaryTable, new List<SqlTable>());
                        }
                        primaryTablesDictionary[_primaryTable].Add(table.BaseTable);
                    }
                }
            }

            // checkk pre generate
            Verify(allowModifyGenerator: true);

            // important!
            m_filePaths = new StringCollection();

            // By now Verify has cleared Warnings and, with allowModifyGenerator true, may have
            // lowered a table's CountRows to its unique capacity; StartTime is taken after that
            // verification.
            DataGeneratorPostGenerationSummary postSummary = new DataGeneratorPostGenerationSummary()
            {
                Server = ServerName,
                Database = DatabaseName,
                StartTime = DateTime.Now
            };
            // Shared by the pre- and post-processing script steps; ScriptExist overwrites it each
            // time.
            String sqlQuery;

            // Database work before generation happens only for live output: foreign-key and unique
            // setup, pre-script, trigger handling, clearing and identity reseeding.
            if (outputType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE)
            {
                // This connection is not opened in this block; SetupTableForUnique receives it as
                // created.
                using (SqlConnection connection = new SqlConnection(path))
                {
                    foreach (Table table in SortedTables)
                    {
                        GeneratorFactory.Instance.SetupTableFk(Tables, table);
                        GeneratorFactory.Instance.SetupTableForUnique(table, connection);
                    }
                }

                // The script result is stored in both PreProcessingScripts and SummaryObjects. A
                // failure while executing statements comes back as the returned exception instead
                // of being thrown.
                if (ScriptExist(BeforeScripts, AdditionalPreScriptType, out sqlQuery))
                {
                    // Object initializer assignments run in written order, so StartTime is read
                    // before RunScripts executes and EndTime after it, giving the script's
                    // duration.
                    ProcessingScript script = new ProcessingScript
                    {
                        FileName = PreProcessingScriptFileName,
                        StartTime = DateTime.Now,
                        Type = AdditionalPreScriptType,
                        ProcessingException = RunScripts(sqlQuery, PreProcessingScriptFileName, path, SelsaRen.DataGenerator.Actions.ExecutingPreProcessingScript),
                        EndTime = DateTime.Now,
                        Hierarchy = ScriptHierarchy.PreProcessing
                    };

                    postSummary.PreProcessingScripts.Add(script);
                    postSummary.SummaryObjects.Add(script);
                }

                // Delete triggers are disabled before the clearing loop so DELETE statements below
                // do not fire them; they are enabled again after clearing.
                if (options.DisableDeleteTriggers)
                {
                    foreach (Table table in SortedTables)
                    {
                        SetupTriggers(table.Generator, isDisable: true, stringParam: path, outputType: outputType, databaseOptions: options);
                    }
                }

                // CommandTimeout 0 lets TRUNCATE or DELETE on large tables run without an ADO.NET
                // time limit.
                using (SqlConnection connection = new SqlConnection(path))
                {
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandTimeout = 0;
                        connection.Open();
                        // Reverse of the creation order, so child tables are emptied before the
                        // parents they reference. With SortedTables = Customers, Orders, the loop
                        // clears Orders first, then Customers.
                        foreach (Table table in SortedTables.AsEnumerable().Reverse())
                        {
                            // Nothing is deleted in simulation mode, and only checked tables whose
                            // generator has ClearData set are cleared.
                            if (!isSimulate && table.Generator.ClearData && table.Checked)
                            {
                                // The listener hears of the clearing before the statement runs, so
                                // it is recorded even if the delete then fails.
                                actionListener?.Invoke(this, new ActionPlanEventArgs(new OperationClearingData(table)));

                                try
                                {
                                    this.Progress += 1;
                                    // The progress event fires only when the table differs from
                                    // OutputProgressEventArgs.CurrentTable, a static that every
                                    // new event args object overwrites. The table label is "dbo."
                                    // plus the table name whatever the owner is.
                                    if (this.progresssListener != null && table.ToString() != OutputProgressEventArgs.CurrentTable)
                                        progresssListener(this, new OutputProgressEventArgs(1, "dbo." + table.BaseTable.Name, SelsaRen.DataGenerator.Actions.Deleting));
                                    // Tables with references get DELETE FROM, others TRUNCATE
                                    // TABLE. Owner and name are bracketed after EscapeIdentifier
                                    // doubles any closing bracket, so owner dbo and name a]b give
                                    // [dbo].[a]]b].
                                    command.CommandText = string.Format("{0} [{1}].[{2}]", table.BaseTable.HasReferences ? "DELETE FROM" : "TRUNCATE TABLE", EscapeIdentifier(table.BaseTable.Owner), EscapeIdentifier(table.BaseTable.Name));

                                    command.ExecuteNonQuery();
                                }
                                catch (SqlException e)
                                {
                                    // When trying to truncate a table referenced to by any FK
                                    if (e.Message.StartsWith("Cannot TRUNCATE TABLE"))
                                    {
                                        // Only a "Cannot TRUNCATE TABLE" error triggers a DELETE
                                        // retry; any other SqlException is dropped and the loop
                                        // continues with reseeding for this table.
                                        try
                                        {
                                            command.CommandText = string.Format("DELETE FROM [{0}].[{1}]", EscapeIdentifier(table.BaseTable.Owner), EscapeIdentifier(table.BaseTable.Name));
                                            command.ExecuteNonQuery();
                                        }
                                        catch (SqlException ce)
                                        {
                                            // Logs the original TRUNCATE error text, with the
                                            // DELETE failure attached as the exception.
                                            Log.d(e.ToString(), LogLevel.Warning, ce);
                                        }
                                    }
                                }
                                catch (System.InvalidOperationException)
                                {
                                    // Delete triggers are enabled again before the early return.
                                    // PostSummary is not set and 0 is returned, even though a
                                    // pre-processing script may already have run.
                                    MetroMessages.Warning("Please close all connections and then try again", MessageBoxButtons.OK);
                                    if (options.DisableDeleteTriggers)
                                        foreach (Table t in SortedTables)
                                            SetupTriggers(t.Generator, isDisable: false, stringParam: path, outputType: outputType, databaseOptions: options);
                                    return 0;
                                }
                                catch
                                {
                                    // Every exception type other than SqlException and
                                    // InvalidOperationException lands here and is reported with
                                    // the timeout message.
                                    MetroMessages.Warning("Timeout expired\r\n\r\nThe timeout period elapsed prior to completion of the operation or the server is not responding", MessageBoxButtons.OK);
                                    if (options.DisableDeleteTriggers)
                                        foreach (Table t in SortedTables)
                                            SetupTriggers(t.Generator, isDisable: false, stringParam: path, outputType: outputType, databaseOptions: options);
                                    return 0;
                                }

                                // Reseeding
                                foreach (Column _c in table.Generator.Columns)
                                    if (_c.BaseColumn != null && _c.BaseColumn.IsIdentity)
                                    {
                                        // For each identity column, the value passed to
                                        // ReseedIdentity is IdentSeed plus the highest remaining
                                        // value (if any) minus 1. With IdentSeed 1 and no rows
                                        // left, maxValue is null or DBNull and 0 is passed; with
                                        // 50 as the highest remaining value, 50 is passed.
                                        decimal newseed = _c.BaseColumn.IdentSeed;
                                        object maxValue = GeneratorFactory.GetHighestPKValue(new SqlDbConnection(connection), _c.BaseColumn.Name, _c.BaseColumn.ParentOwnerName, _c.BaseColumn.ParentName);
                                        if (maxValue != null && maxValue != DBNull.Value)
                                            newseed += Convert.ToDecimal(maxValue);
                                        var _path = String.Format("[{0}].[{1}]", EscapeIdentifier(table.BaseTable.Owner), EscapeIdentifier(table.BaseTable.Name));
                                        GeneratorFactory.ReseedIdentity(connection, _path, newseed - 1);
                                    }
                            }
                        }
                    }

                    // Resets the step counter and signals the next sub-step once clearing is done;
                    // this checks the Table's ClearData, while the loop above used
                    // Generator.ClearData.
                    if (Tables.Any(t => t.Checked && t.ClearData))
                    {
                        Progress = 0;
                        this.UpdateSubStep?.Invoke(this, EventArgs.Empty);
                    }
                }
            }

            // Runs for every output type, but SetupTriggers only acts for live output, so file
            // runs issue no statements here.
            if (options.DisableDeleteTriggers)
            {
                // After clearing data (delete), delete triggers could be disabled again
                foreach (Table table in SortedTables)
                {
                    SetupTriggers(table.Generator, isDisable: false, stringParam: path, outputType: outputType, databaseOptions: options);
                }
            }

            // Every checked table's before-generation hook runs, in dependency order and before
            // any rows are generated, using the static Connection; exceptions from a hook are
            // ignored.
            foreach (Table tbl in SortedTables)
            {
                if (tbl.Checked)
                {
                    try
                    {
                        tbl.Generator.RunBeforeGeneration(Connection);
                    }
                    catch (Exception)
                    {
                    }
                }
            }


            // Generation follows SortedTables so parent rows exist before child tables that
            // reference them are filled.
            foreach (Table table in SortedTables)
            {
                if (table.Checked)
                {
                    try
                    {
                        // The disable notices for check constraints and triggers only go to
                        // actionListener; no SQL is issued for them in this method.
                        if (actionListener != null && options.DisableCheckConstraints)
                        {
                            foreach (var check in table.BaseTable.Checks)
                            {
                                actionListener.Invoke(this, new ActionPlanEventArgs(new OperationDisablingCheckConstraint(table, true, check.Name)));
                            }
                        }
                        if (actionListener != null && options.DisableInsertTriggers)
                        {
                            foreach (var trigger in table.BaseTable.Triggers)
                            {
                                if (trigger.IsInsert)
                                {
                                    actionListener.Invoke(this, new ActionPlanEventArgs(new OperationDisablingInsertTriggers(table, true, name: trigger.Name)));
                                }
                            }
                        }
                        if (actionListener != null && options.DisableDeleteTriggers)
                        {
                            foreach (var trigger in table.BaseTable.Triggers)
                            {
                                if (trigger.IsDelete)
                                {
                                    actionListener.Invoke(this, new ActionPlanEventArgs(new OperationDisablingDeleteTriggers(table, true, trigger.Name)));
                                }
                            }
                        }
                        // In simulation no data is produced; only an OperationInserting with the
                        // planned count is reported (the else branch below).
                        if (!isSimulate)
                        {
                            if (this.progresssListener != null && outputType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE)
                            {
                                var action = SelsaRen.DataGenerator.Actions.Inserting;
                                // The event carries the planned row count (table.CountRows), not
                                // the number actually generated.
                                progresssListener(this, new OutputProgressEventArgs((int)table.CountRows, "dbo." + table.BaseTable.Name, action));
                            }

                            // Cleared so that whatever ExceptionHelper holds after this table's
                            // generation is what gets stored in this table's TableLevel.
                            ExceptionHelper = null;

                            // Snapshot of the running total; TotalRows in the statistics below is
                            // totalRows - startRowStamp, which equals this table's countRows.
                            int startRowStamp = totalRows;
                            DateTime startTime = DateTime.Now;

                            // CacheSize and ActionOnError are static, so they are set per table
                            // just before its generation. Only the exact text "Skip row" selects
                            // SkipRow; any other InvalidData value stops generation.
                            CacheSize = table.ComplexityLevel;
                            Objects.Table.ActionOnError = table.InvalidData == "Skip row" ? Enums.InvalidData.SkipRow : Enums.InvalidData.StopGeneration;

                            // Progress rises by one per generated table, after the clearing phase
                            // has reset it.
                            this.Progress += 1;
                            var cgcType = table.Generator.GenerationCountType;
                            var savTime = table.Generator.CountTime;
                            bool swapGenCount = false;
                            // A positive MaxGenerationTime turns count mode into time mode for
                            // this call, with UseCountInTimeGeneration keeping the count in force.
                            // With CountRows 1000 and MaxGenerationTime 60, generation runs by
                            // time with a 60-second limit; the original mode and CountTime are
                            // saved first.
                            if (table.MaxGenerationTime > 0 && table.Generator.GenerationCountType == DbTableGenerator.TableGenerationCountType.GENERATE_BY_COUNT)
                            {
                                table.Generator.GenerationCountType = DbTableGenerator.TableGenerationCountType.GENERATE_BY_TIME;
                                table.Generator.CountTime = TimeSpan.FromSeconds(table.MaxGenerationTime);
                                table.Generator.UseCountInTimeGeneration = true;
                                swapGenCount = true;
                            }
                            var countRows = table.Generator.GenerateOutput(path, outputType, ProjectSettings, progresssListener, TableNamePopulatePrefix, TableNameTagPrefix, AllTableName, ServerName, DatabaseName);
                            // Restores the saved mode and CountTime once the table generator
                            // returns, so the project settings are left as they were.
                            if (swapGenCount)
                            {
                                table.Generator.GenerationCountType = cgcType;
                                table.Generator.CountTime = savTime;
                                table.Generator.UseCountInTimeGeneration = false;
                            }
                            // For file outputs a path is recorded only if the table produced at
                            // least one row; live output records no file paths.
                            if (countRows > 0)
                                if (outputType != BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE)
                                    CheckAndAddFilepaths(outputType, path, table.BaseTable.Name);

                            if (RandomizeSeedOnGeneration && outputType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE)
                                randomizeSeedOnGeneration(table);

                            // Checked after the mode has been restored, so a table that was
                            // temporarily run by time is still compared against its requested
                            // count. With CountRows 1000 and 800 generated, an Info log entry and
                            // a WRN_MIN_ROWS_COUNT_REACHED warning are added.
                            if (countRows < table.Generator.CountRows && table.Generator.GenerationCountType == DbTableGenerator.TableGenerationCountType.GENERATE_BY_COUNT)
                            {
                                Log.d(String.Format("Count of generated rows ({0}) less than RowCount={1} for Table \"{2}\"", countRows, table.Generator.CountRows, table.Generator.TableSchemaName), LogLevel.Info);
                                Warnings.Add(new DataGeneratorWarning(WarningType.WRN_MIN_ROWS_COUNT_REACHED, string.Format(Resources.WARNING_6, countRows, table.Generator.CountRows, table.BaseTable.QualifiedName), tableNames: new string[] { table.BaseTable.QualifiedName }, table: table));
                                // If this table is a parent in primaryTablesDictionary, each child
                                // referencing it gets a warning that the parent has too few rows
                                // for it.
                                if (primaryTablesDictionary.ContainsKey(table.BaseTable))
                                {
                                    foreach (SqlTable _p in primaryTablesDictionary[table.BaseTable])
                                        Warnings.Add(new DataGeneratorWarning(WarningType.WRN_PRIMARY_TABLE_NOT_ENOUGH_ROWS,
                                                                              string.Format(Resources.WARNING_7, countRows, table.Generator.CountRows, table.BaseTable.QualifiedName, _p.QualifiedName),
                                                                              tableNames: new string[] { table.BaseTable.QualifiedName, _p.QualifiedName }, table: table));
                                }
                                // Each unique column whose maximum count of distinct values is
                                // below CountRows gets a warning, which explains why the shortfall
                                // happened.
                                foreach (Column column in table.Generator.Columns)
                                {
                                    var maxUniquecount = GeneratorFactory.GetMaxUniqueCount(column, true);
                                    if (column.Generator != null && column.BaseColumn != null && column.Generator.Unique && table.Generator.CountRows > maxUniquecount)
                                        Warnings.Add(new DataGeneratorWarning(WarningType.WRN_RANDOM_UNIQUE_ISNT_UNIQUE,
                                                                              string.Format(Resources.WARNING_8, table.BaseTable.QualifiedName, column.BaseColumn.Name),
                                                                              columnName: column.BaseColumn.QualifiedName, item: table.BaseTable.QualifiedName, table: table, column: column));
                                }
                            }

                            if (actionListener != null)
                            {
                                // In a real run the listener gets both the planned count and the
                                // actual countRows.
                                actionListener.Invoke(this, new ActionPlanEventArgs(new OperationInserting(table, table.Generator.CountRows) { ActualCountRows = countRows }));
                            }

                            // statistics
                            {
                                totalRows += countRows;

                                DateTime endTime = DateTime.Now;
                                {
                                    // One TableLevel per generated table, holding its elapsed
                                    // seconds, rows produced, any exception left in
                                    // ExceptionHelper and the expected count; all go into the same
                                    // summary.
                                    TableLevel tableLevel = new TableLevel()
                                    {
                                        Name = table.ToString(),
                                        TotalTime = (endTime - startTime).TotalSeconds,
                                        TotalRows = totalRows - startRowStamp,
                                        Exception = ExceptionHelper,
                                        ExpectedNumberOfRows = table.CountRows
                                    };
                                    postSummary.SummaryObjects.Add(tableLevel);
                                }
                            }
                        }
                        else if (actionListener != null)
                        {
                            actionListener.Invoke(this, new ActionPlanEventArgs(new OperationInserting(table, table.Generator.CountRows)));
                        }
                        // Matching enable notices are sent after insertion for the same triggers
                        // and checks reported as disabled above.
                        if (actionListener != null && options.DisableInsertTriggers)
                        {
                            foreach (var trigger in table.BaseTable.Triggers)
                            {
                                if (trigger.IsInsert)
                                {
                                    actionListener.Invoke(this, new ActionPlanEventArgs(new OperationDisablingInsertTriggers(table, false, name: trigger.Name)));
                                }
                            }
                        }
                        if (actionListener != null && options.DisableDeleteTriggers)
                        {
                            foreach (var trigger in table.BaseTable.Triggers)
                            {
                                if (trigger.IsDelete)
                                {
                                    actionListener.Invoke(this, new ActionPlanEventArgs(new OperationDisablingDeleteTriggers(table, false, name: trigger.Name)));
                                }
                            }
                        }
                        if (actionListener != null && options.DisableCheckConstraints)
                        {
                            foreach (var check in table.BaseTable.Checks)
                            {
                                actionListener.Invoke(this, new ActionPlanEventArgs(new OperationDisablingCheckConstraint(table, false, check.Name)));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception for one table becomes a warning with its message, and
                        // children referencing it get a further warning; the loop then goes on
                        // with the next table.
                        Warnings.Add(new DataGeneratorWarning(WarningType.WRN_ERROR_WHILE_GENERATION,
                                                              string.Format(Resources.WARNING_9, table.BaseTable.QualifiedName, e.Message),
                                                              tableNames: new string[] { table.BaseTable.QualifiedName }, table: table));
                        if (primaryTablesDictionary.ContainsKey(table.BaseTable))
                        {
                            foreach (SqlTable _p in primaryTablesDictionary[table.BaseTable])
                                Warnings.Add(new DataGeneratorWarning(WarningType.WRN_ERROR_WHILE_GENERATION_ON_PRIMARY,
                                                                      string.Format(Resources.WARNING_10, table.BaseTable.QualifiedName, _p.QualifiedName),
                                                                      tableNames: new string[] { table.BaseTable.QualifiedName, _p.QualifiedName }, table: table));
                        }
                    }
                }
            }

            foreach (Table table in SortedTables)
            {
                if (table.Checked)
                {
                    // Unlike the before-generation hooks, exceptions here are not caught; one ends
                    // the method before PostSummary is assigned.
                    table.Generator.RunAfterGeneration();
                }
            }

            Progress = 0;
            // The next sub-step is only signalled when post-processing scripts are configured and
            // a handler is attached.
            if (AfterScripts != null && AfterScripts.Count > 0 && UpdateSubStep != null)
            {
                this.UpdateSubStep(this, EventArgs.Empty);
            }

            // Table metadata is refreshed in reverse sorted order over an opened connection, and
            // then the post-processing script runs; both happen only for live output.
            if (outputType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE)
            {
                using (SqlConnection connection = new SqlConnection(path))
                {
                    connection.Open();
                    IConnection conn = new SqlDbConnection(connection);
                    foreach (Table table in SortedTables.AsEnumerable().Reverse())
                    {
                        GeneratorFactory.Instance.RefreshTable(table, conn);
                    }
                }

                sqlQuery = "";

                if (ScriptExist(AfterScripts, AdditionalPostScriptType, out sqlQuery))
                {
                    ProcessingScript script = new ProcessingScript
                    {
                        FileName = PostProcessingScriptFileName,
                        Type = AdditionalPostScriptType,
                        StartTime = DateTime.Now,
                        ProcessingException = RunScripts(sqlQuery, PostProcessingScriptFileName, path, SelsaRen.DataGenerator.Actions.ExecutingPostProcessingScript),
                        EndTime = DateTime.Now,
                        Hierarchy = ScriptHierarchy.PostProcessing
                    };

                    postSummary.PostProcessingScripts.Add(script);
                    postSummary.SummaryObjects.Add(script);
                }
            }

            // PostSummary is replaced only when the run reaches this point; earlier returns leave
            // the previous summary in place.
            postSummary.EndTime = System.DateTime.Now;
            postSummary.TotalRows = totalRows;

            PostSummary = postSummary;

            return totalRows;
        }

        /// <summary>
        /// Gets the action plan.
        /// </summary>
        /// <returns>The action plan.</returns>
		/// <param name="realActionConnectionString">Real action connection string</param>
		public DataGeneratorActionPlan GetActionPlan(string realActionConnectionString = null)
        {
            // With no connection string a plan is built from settings only. With one, a real live
            // generation is run (isSimulate false, so data is cleared and inserted) and every
            // operation it reports is collected.
            var res = new DataGeneratorActionPlan();
            var options = GlobalOptions.Instance.DatabaseOptions;

            if (string.IsNullOrEmpty(realActionConnectionString))
            {
                if (options.DoBackup)
                {
                    // The backup operation is tied to SortedTables[0], so this branch needs at
                    // least one sorted table.
                    res.ActionPlan.Add(new OperationBackupDatabase(this.SortedTables[0]));
                }

                // Script operations are listed only when exactly one script entry exists, matching
                // ScriptExist, which reads element 0.
                if (BeforeScripts != null && BeforeScripts.Count == 1)
                {
                    foreach (var script in BeforeScripts)
                    {
                        res.ActionPlan.Add(new OperationPreExecutionScript(script, this.AdditionalPreScriptType));
                    }
                }

                // Every table in SortedTables with Generator.ClearData set is listed, in forward
                // order and regardless of Checked.
                foreach (Table table in SortedTables)
                {
                    if (table.Generator.ClearData)
                    {
                        res.ActionPlan.Add(new OperationClearingData(table));
                    }
                }

                foreach (Table table in SortedTables)
                {
                    if (options.DisableCheckConstraints)
                    {
                        foreach (var check in table.BaseTable.Checks)
                        {
                            res.ActionPlan.Add(new OperationDisablingCheckConstraint(table, true, check.Name));
                        }
                    }
                    // When either trigger option is set, both the insert and the delete triggers
                    // of the table are listed as disabled, and later as enabled.
                    if ((options.DisableInsertTriggers || options.DisableDeleteTriggers))
                    {
                        foreach (var trigger in table.BaseTable.Triggers)
                        {
                            if (trigger.IsInsert)
                            {
                                res.ActionPlan.Add(new OperationDisablingInsertTriggers(table, true, name: trigger.Name));
                            }
                            if (trigger.IsDelete)
                            {
                                res.ActionPlan.Add(new OperationDisablingDeleteTriggers(table, true, name: trigger.Name));
                            }
                        }
                    }
                    // Each table in SortedTables gets one insertion step with its planned row
                    // count, placed between its disable and enable steps.
                    res.ActionPlan.Add(new OperationInserting(table, table.Generator.CountRows));
                    if ((options.DisableInsertTriggers || options.DisableDeleteTriggers))
                    {
                        foreach (var trigger in table.BaseTable.Triggers)
                        {
                            if (trigger.IsInsert)
                            {
                                res.ActionPlan.Add(new OperationDisablingInsertTriggers(table, false, name: trigger.Name));
                            }
                            if (trigger.IsDelete)
                            {
                                res.ActionPlan.Add(new OperationDisablingDeleteTriggers(table, false, name: trigger.Name));
                            }
                        }
                    }
                    if (options.DisableCheckConstraints)
                    {
                        foreach (var check in table.BaseTable.Checks)
                        {
                            res.ActionPlan.Add(new OperationDisablingCheckConstraint(table, false, check.Name));
                        }
                    }
                }

                if (AfterScripts != null && AfterScripts.Count == 1)
                {
                    foreach (var script in AfterScripts)
                    {
                        res.ActionPlan.Add(new OperationPostExecutionScript(script, this.AdditionalPostScriptType));
                    }
                }
            }
            else
            {
                // The lambda appends each operation in the order GenerateOutput reports it, which
                // then becomes the plan.
                GenerateOutput(realActionConnectionString, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE, (sender, v) =>
                {
                    res.ActionPlan.Add(v.operation);
                }, false);
            }

            return res;
        }

        /// <summary>
        /// Gets the scriptor (scripting module)
        /// </summary>
        /// <returns>The scriptor.</returns>
        /// <param name="scriptFile">Script file.</param>
        public static Scripting GetScriptor(string scriptFile)
        {
            // The parse-error handler is attached after Init, so it receives errors raised after
            // that point, such as during a later Reload.
            var mdsource = new MetadataSource(new string[] { scriptFile });
            Scripting scripting = new Scripting();
            scripting.Init(mdsource);
            mdsource.OnParseError += ProcessParseErrors;

            return scripting;
        }

        /// <summary>
        /// From script file
        /// </summary>
        /// <returns>The data from script.</returns>
        /// <param name="sqlFilePath">SQL file path.</param>
        public static DataGeneratorProject GetDataFromScript(string sqlFilePath)
        {
            Scripting scripting = GetScriptor(sqlFilePath);

            // All load classes are cleared and only tables, types, columns and views are enabled
            // before Reload, so other object kinds are not loaded.
            scripting.FormatProvider.Options.Load.UncheckAll();
            // Tables option
            scripting.FormatProvider.Options.Load[SqlObjClass.Table] = true;
            // Types option
            scripting.FormatProvider.Options.Load[SqlObjClass.Type] = true;
            // Columns option
            scripting.FormatProvider.Options.Load[SqlObjClass.Column] = true;
            // Views option
            scripting.FormatProvider.Options.Load[SqlObjClass.View] = true;

            scripting.Reload();

            // The query connection is stored in the static Connection, which generation later
            // passes to each table's RunBeforeGeneration.
            IConnection connection = new QueryConnection(scripting);
            DataGeneratorProject.Connection = connection;
            return DataGeneratorProject.ImportFromScripting(scripting, connection);
        }

        /// <summary>
        /// Verify the project
		/// allowModifyGenerator = false by default. Make it true when you are modifying generators automatically
        /// </summary>
        public List<DataGeneratorWarning> Verify(bool allowModifyGenerator = false)
        {
            // Verification always starts from an empty warning list, and the same list object is
            // returned.
            Warnings.Clear();

            List<Column> columns = new List<Column>();
            List<Table> generationTables = new List<Table>();
            Dictionary<Column, Table> couples = new Dictionary<Column, Table>();

            // Only checked columns of checked tables are verified; couples records each column's
            // owning table for the lookups below.
            foreach (Table table in tables)
            {
                if (!table.Checked)
                    continue;

                foreach (Column column in table.Generator.Columns)
                {
                    if (!column.Checked)
                        continue;

                    couples.Add(column, table);
                    columns.Add(column);
                }

                generationTables.Add(table);
            }

            foreach (Column column in columns)
            {
                // Warnings name the qualified database column when one exists, otherwise the
                // column's own text.
                var bigOrNot = column.BaseColumn == null ? column.ToString() : column.BaseColumn.QualifiedName;
                var mainTable = couples[column];

                // Verify unique index
                //     primary generator does not have unique enabled it can generated primary key issues
                if (column.Generator != null && column.Generator.DbUnique && !column.Generator.Unique)
                {
                    // The database enforces uniqueness but the generator does not, so generated
                    // values may collide; this is flagged as an info warning.
                    Warnings.Add(new DataGeneratorWarning(WarningType.INFO_UNIQUE_CHECKS_RECOMMENDED,
                                                          string.Format(Resources.INFO_1, bigOrNot),
                                                          bigOrNot, mainTable, column, true));
                }

                // Verify pre-generated unique values
                if (column.Generator != null && column.Generator.Unique && mainTable.BaseTable.RowCount > 0 && !mainTable.ClearData)
                {
                    // A unique generator on a table that already has rows and is not cleared may
                    // produce values that already exist.
                    Warnings.Add(new DataGeneratorWarning(WarningType.INFO_UNIQ_MAT_EXIST,
                                                          string.Format(Resources.INFO_2, bigOrNot, mainTable.BaseTable.QualifiedName),
                                                          bigOrNot, mainTable.BaseTable.QualifiedName, mainTable, column, true));
                }

                // Verify unique count rows
                var uniqueCount = GeneratorFactory.GetMaxUniqueCount(column, false);
                // When more rows are requested than distinct values exist, a warning is added, and
                // with allowModifyGenerator CountRows is lowered. Because each check uses the
                // current CountRows, the table ends at the smallest capacity: with 100 rows and
                // unique capacities 50 and 30, CountRows becomes 30 in either order.
                if (column.Generator != null && column.Generator.Unique && mainTable.CountRows > uniqueCount)
                {
                    Warnings.Add(new DataGeneratorWarning(WarningType.WRN_TABLE_UNIQUE_SIZE_TOO_SMALL,
                                                          string.Format(Resources.WARNING_3, mainTable.BaseTable.QualifiedName, bigOrNot),
                                                          bigOrNot, mainTable.BaseTable.QualifiedName, mainTable, column));

                    if (allowModifyGenerator)
                        mainTable.CountRows = (int)uniqueCount;
                }
            }

            // For every foreign key of a checked table, the referenced project table is found by
            // qualified name; a key whose target is not a project table adds no warning.
            foreach (Table table in generationTables)
            {
                if (table.BaseTable.ForeignKeys.Count > 0)
                {
                    foreach (SqlForeignKey fk in table.BaseTable.ForeignKeys)
                    {
                        var tref = fk.RefTable as SqlTable;
                        if (tref != null)
                        {
                            var fkTable = tables.FirstOrDefault(_t => _t.BaseTable.QualifiedName == tref.QualifiedName);
                            if (fkTable != null)
                            {
                                if (fkTable.Checked)
                                {
                                    // Available parent rows are the planned count plus existing
                                    // rows unless the parent is cleared. A parent with CountRows
                                    // 100 and 20 existing rows gives 120, so a child asking for
                                    // 150 gets a warning.
                                    long primaryTableRows = fkTable.CountRows;

                                    if (!fkTable.ClearData)
                                        primaryTableRows += tref.RowCount;

                                    if (primaryTableRows < table.CountRows)
                                        Warnings.Add(new DataGeneratorWarning(WarningType.WRN_PRIMARY_TABLE_NOT_ENOUGH_ROWS,
                                                                              string.Format(Resources.WARNING_4, table.BaseTable.QualifiedName, tref.QualifiedName, primaryTableRows, table.CountRows),
                                                                              tableNames: new string[] { table.BaseTable.QualifiedName, tref.QualifiedName }, table: table));
                                }
                                else
                                {
                                    Warnings.Add(new DataGeneratorWarning(WarningType.WRN_PRIMARY_TABLE_UNCHECKED,
                                                                          string.Format(Resources.WARNING_5, table.BaseTable.QualifiedName, tref.QualifiedName),
                                                                          tableNames: new string[] { table.BaseTable.QualifiedName, tref.QualifiedName }, table: table));
                                }
                            }
                        }
                    }
                }
            }

            return Warnings;
        }

        /// <summary>
        /// Scripts the exist.
        /// </summary>
        /// <returns><c>true</c>, if the script exists, <c>false</c> otherwise.</returns>
        /// <param name="scripts">Scripts.</param>
        /// <param name="additionalScriptType">The Script type</param>
        /// <param name="sqlQuery">Output sql query</param>
        private bool ScriptExist(List<string> scripts, ScriptType additionalScriptType, out string sqlQuery)
        {
            // An empty list gives false. External reads the file named by the first entry and
            // fails if it is missing; Internal uses the first entry as SQL and fails when it is
            // empty; None and any other type give false.
            sqlQuery = "";
            if (scripts.Count == 0)
                return false;

            switch (additionalScriptType)
            {
                case ScriptType.External:
                    if (!File.Exists(scripts[0]))
                        return false;
                    sqlQuery = File.ReadAllText(scripts[0]);
                    return true;
                case ScriptType.Internal:
                    sqlQuery = scripts[0];
                    return !string.IsNullOrEmpty(scripts[0]);
                case ScriptType.None:
                default:
                    return false;

            }
        }

        /// <summary>
        /// Disable or Enable Delete triggers if generated on live individual table
        /// </summary>
        /// <returns></returns>
        private void SetupTriggers(DbTableGenerator dbTableGenerator, bool isDisable, string stringParam, BaseOutputGenerator.OutputGeneratorType outputType, DatabaseOptions databaseOptions)
        {
            // Acts only for live output, with DisableDeleteTriggers on, on a table that has
            // triggers. All delete triggers of the table go into one batch; two delete triggers
            // give two DISABLE (or ENABLE) TRIGGER statements separated by semicolons.
            if (outputType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE && databaseOptions != null && databaseOptions.DisableDeleteTriggers && dbTableGenerator.BaseTable.HasTriggers)
            {
                StringBuilder triggerDisableEnableDelete = new StringBuilder();

                foreach (SqlTrigger trigger in dbTableGenerator.BaseTable.Triggers)
                {
                    if (trigger.IsDelete && databaseOptions.DisableDeleteTriggers)
                    {
                        if (isDisable)
                        {
                            triggerDisableEnableDelete.AppendFormat($"DISABLE TRIGGER {trigger.QualifiedName} ON {dbTableGenerator.BaseTable.QualifiedName};");
                        }
                        else
                        {
                            triggerDisableEnableDelete.AppendFormat($"ENABLE TRIGGER {trigger.QualifiedName} ON {dbTableGenerator.BaseTable.QualifiedName};");
                        }
                    }
                }

                var finalQueryDelete = triggerDisableEnableDelete.ToString();

                // A table with triggers but no delete trigger builds an empty batch, and nothing
                // is sent.
                if (!string.IsNullOrEmpty(finalQueryDelete))
                {
                    RunScript(finalQueryDelete, stringParam);
                }
            }
        }

        /// <summary>
        /// ADO style, simple run raw Sql statement
        /// </summary>
        /// <param name="sql">Sql string</param>
        /// <param name="connectionStr">connection string</param>
        private void RunScript(string sql, string connectionStr)
        {
            // Each call opens its own connection; errors are only logged, so trigger changes that
            // fail do not stop generation.
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionStr))
                {
                    using (SqlCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.d("Internal run script error", LogLevel.Warning, ex);
            }
        }

        /// <summary>
        /// ADO style, runs a raw Sql script split on GO statements
        /// </summary>
        /// <param name="script">Sql string</param>
        /// <param name="scriptFileName">script file path</param>
        /// <param name="connectionString">connection string</param>
        private Exception RunScripts(string script, string scriptFileName, string connectionString, Actions actionType)
        {
            // A progress event marks the script start; its label is "ScriptFileName" directly
            // followed by the file name.
            this.Progress += 1;
            if (this.progresssListener != null)
                progresssListener(this, new OutputProgressEventArgs(0, "ScriptFileName" + scriptFileName, actionType));

            SqlConnection connection = new SqlConnection(connectionString);
            connection.Open();
            try
            {
                if (connection.State == ConnectionState.Open)
                {
                    // Batches run in order on one connection. The first failing batch stops the
                    // rest and its exception is returned, and UpdateSubStep is then not raised.
                    foreach (var sln in SplitSqlStatements(script))
                    {
                        SqlCommand myCommand = new SqlCommand(sln, connection);
                        myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.d(e.ToString(), LogLevel.Warning, e);
                return e;
            }
            finally
            {
                connection.Dispose();
            }

            // Only a pre-processing script that succeeds signals the next sub-step here;
            // post-processing signalling happens in GenerateOutput.
            if (actionType == Actions.ExecutingPreProcessingScript)
                this.UpdateSubStep?.Invoke(this, EventArgs.Empty);

            return null;
        }

        /// <summary>
        /// Splits the sql statements. SQL Server GO statements
        /// </summary>
        /// <returns>The sql statements.</returns>
        /// <param name="sqlScript">Sql script.</param>
        private static IEnumerable<String> SplitSqlStatements(string sqlScript)
        {
            // Splits on lines holding only GO (any case), optionally followed by a "--" comment.
            // IgnorePatternWhitespace makes the spaces in the pattern insignificant and Multiline
            // anchors ^ and $ per line, so "A\nGO\nB" gives "A" and "B". The alternation is a
            // capturing group, so Regex.Split also returns its captures; empty ones are removed by
            // the whitespace filter, and the rest are trimmed.
            return
                Regex.Split(
                    sqlScript,
                    @"^\s*GO\s* ($ | \-\- .*$)",
                    RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase)
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x.Trim(' ', '\r', '\n'));
        }

        /// <summary>
        /// Escapes a name for use inside a bracketed SQL identifier
        /// </summary>
        /// <returns>The escaped name.</returns>
        /// <param name="name">Name.</param>
        private static string EscapeIdentifier(string name)
        {
            // Doubling "]" keeps a name inside [ ] intact, so "a]b" becomes "a]]b"; null stays
            // null.
            return name?.Replace("]", "]]");
        }

        /// <summary>
        /// Gets the order of objects given objects type of parametarized collection applying dependency tool
        /// </summary>
        /// <returns>Sorted tables. Item1 - ordered object collection, Item2 - order item set (as is stat)</returns>
        public Tuple<List<Table>, OrderItemSet> GetObjectsOrder(List<Table> tables)
        {
            // Parses the database behind the static Scripter and asks for a creation order of
            // every parsed table, not only the given ones. A parse failure is logged, and ordering
            // continues with whatever was parsed.
            ServerParser served = new ServerParser();

            served.ConnectToDatabases(new IScripting[] { Scripter });
            try
            {

                served.ParseServer(true);
            }
            catch (Exception ex)
            {
                SelsaRen.Common.Logging.Logger.Exception(ex);
            }

            served.GetAllParsedObjects();

            var parsedObjects = served.GetAllParsedObjects().Where(o => o.ObjectType == ItemClass.Table).ToList();

            var rts = served.EstablishCreationOrder(new CreationOrderOptions
            {
                ForObjects = parsedObjects.ToArray(),
                ForObjectsClasses = parsedObjects.Select(o => o.ObjectType).ToArray(),
                ReverseOrder = false
            }, Scripter.Description.Name);

            // Disconnect from databases
            served.DisconnectFromDatabases();

            List<Table> res = new List<Table>();
            List<Table> edges = new List<Table>();

            foreach (var o in rts)
            {
                // Order entries are matched back to the given tables by owner and name; entries
                // with no match are skipped.
                var tableIndex = tables.Find(e => e.BaseTable.Owner == o.SchemaName && e.BaseTable.Name == o.ObjectName);
                if (tableIndex != null)
                {
                    // Graph edge tables are kept apart and appended after all other tables, so
                    // node tables come first.
                    if (tableIndex.BaseTable is Sql2017Table table && table.IsEdge)
                    {
                        edges.Add(tableIndex);
                    }
                    else
                    {
                        res.Add(tableIndex);
                    }
                }
            }

            res.AddRange(edges);
            // Given tables missing from the computed order are appended in input order. With input
            // A, B, C and order C, A, the result is C, A, B.
            if (tables.Count != res.Count)
            {
                foreach (Table table in tables)
                {
                    if (!res.Contains(table))
                    {
                        res.Add(table);
                    }
                }
            }
            return new Tuple<List<Table>, OrderItemSet>(res, rts);
        }

        /// <summary>
        /// Checks the and add filepaths.
        /// </summary>
        /// <param name="outputType">Output type.</param>
        /// <param name="stringParam">String parameter.</param>
        /// <param name="tableName">Table name.</param>
        private void CheckAndAddFilepaths(BaseOutputGenerator.OutputGeneratorType outputType, string stringParam, string tableName)
        {
            // The extension depends on the output type; any other type gets no extension. Slashes
            // and backslashes are removed from the table name, so table a/b with text output in
            // directory out becomes out combined with ab.csv.
            var contents = string.Empty;
            switch (outputType)
            {
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL:
                    contents = ".sql";
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML:
                    contents = ".xml";
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT:
                    contents = ".csv";
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_EXCEL:
                    contents = ".xlsx";
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON:
                    contents = ".json";
                    break;
                default:
                    break;
            }

            tableName = tableName.Replace(@"\", "");
            tableName = tableName.Replace("/", "");
            FilePaths.Add(Path.Combine(stringParam, string.Format("{0}{1}", tableName, contents)));
        }

        /// <summary>
        /// Generates the output. Internal usage (export options part - user export)
        /// </summary>
        /// <returns>The output.</returns>
        /// <param name="table">Table.</param>
        /// <param name="outputGeneratorType">Output generator type.</param>
        internal string GenerateOutput(Table table, BaseOutputGenerator.OutputGeneratorType outputGeneratorType)
        {
            // Column generators are passed in column order, and the matching Outputs method builds
            // the text; an unsupported type returns an empty string.
            IEnumerable<IGenerator> generators = table.Generator.Columns.Select(c => c.Generator);

            if (outputGeneratorType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT)
                return Outputs.GetCsvData(table, generators);
            else if (outputGeneratorType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL)
                return Outputs.GetSqlData(table, generators);
            else if (outputGeneratorType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML)
                return Outputs.GetXmlData(table, generators);
            else if (outputGeneratorType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON)
                return Outputs.GetJsonData(table, generators);
            else if (outputGeneratorType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_EXCEL)
                return Outputs.GetExcelData(table, generators);
            else
                return string.Empty;
        }

        /// <summary>
        /// Parsing ADO script
        /// </summary>
        /// <param name="error">Error</param>
        static void ProcessParseErrors(string error)
        {
            // Parse errors from the metadata source are only logged; parsing is not stopped here.
            Log.d(error);
        }

        /// <summary>
        /// Action plan event args
        /// </summary>
        public class ActionPlanEventArgs : EventArgs
        {
            /// <summary>
            /// Carries one operation; GetActionPlan's listener adds it to the plan.
            /// </summary>
            public ActionPlanEventArgs(OperationBase _operation)
            {
                this.operation = _operation;
            }
            public OperationBase operation { get; set; }
        }

        /// <summary>
        /// Output progress event args
        /// </summary>
        public class OutputProgressEventArgs : EventArgs
        {
            /// <summary>
            /// Besides filling its own properties, the constructor overwrites the static
            /// CurrentTable, which GenerateOutput compares against to avoid repeating a deleting
            /// event.
            /// </summary>
            public OutputProgressEventArgs(int rowsCount, string tableName, Actions action)
            {
                RowsCount = rowsCount;
                TableName = tableName;
                CurrentTable = tableName;
                CurrentAction = action;
            }

            public string TableName { get; set; }

            public int RowsCount { get; set; }

            /// <summary>
            /// Shared by all instances and holds the table name of the most recently created event
            /// args.
            /// </summary>
            public static string CurrentTable { get; set; }

            public Actions CurrentAction { get; set; }
        }
    }
}
