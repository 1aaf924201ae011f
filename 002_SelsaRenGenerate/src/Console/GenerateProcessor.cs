/*
 * Runs one command-line generation: it parses and checks the switches, loads a table schema from a
 * SQL script file, a project file or a live SQL Server database, then writes each requested output
 * in turn and returns a numeric exit code. Process calls Generate, which runs ApplySelection,
 * Outputs, ApplyOptions and Load in that order before the output loop, so the switches are checked
 * and copied into the static properties and the GlobalOptions singleton before any table is read.
 * A failed check throws CliException with its return code, and Process turns that into the exit
 * code. A SqlException becomes the connection-failed code.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using SelsaRen.Activation;
using SelsaRen.Common.Cli;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators;
using SelsaRen.DataGenerator.PostGenerationSummary;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Core.ProjectManagement;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Cli;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.Console
{
    /// <summary>
    /// Runs the program from the command line: reads the switches, loads the schema (a SQL script, a project or a
    /// database), generates the outputs asked for and reports; returns the run's return code.
    /// </summary>
    public class GenerateProcessor
    {
        /// <summary>
        /// Set to true at the start of Process and never reset here; being static, it stays true
        /// for the rest of the process.
        /// </summary>
        public static bool IsConsole { get; set; }

        /// <summary>
        /// Each *Applied flag records whether its switch was given at all, apart from its value, so
        /// a default value can be told from an explicit one. ApplySelection assigns every static
        /// property from here down on each run.
        /// </summary>
        public static bool IncludeApplied { get; set; }

        /// <summary>
        /// Starts as an empty array so a read before ApplySelection finds no null; afterwards it
        /// holds whatever switches.Include.Value gave.
        /// </summary>
        public static string[] incArray { get; set; } = new string[0];

        public static bool ExcludeApplied { get; set; }

        public static string[] excArray { get; set; } = new string[0];

        public static bool IncludeDependentApplied { get; set; }

        public static bool AllowNullApplied { get; set; }

        /// <summary>
        /// A percentage. ApplySelection accepts 0 to 100 inclusive, and only checks it when
        /// AllowNullApplied is set.
        /// </summary>
        public static int AllowNull { get; set; }

        public static bool ClearData { get; set; }

        public static bool RowCountApplied { get; set; }

        /// <summary>
        /// TotalRows and ExecutionTime are exclusive: ApplySelection rejects a run that gives both
        /// the row-count and the execution-time switch.
        /// </summary>
        public static int TotalRows { get; set; }

        public static int ExecutionTime { get; set; }

        public static bool ShuffleApplied { get; set; }

        public static bool UniqueApplied { get; set; }

        public static bool ErrorHandlingApplied { get; set; }

        /// <summary>
        /// Holds "skip" or "stop" in any letter case once ApplySelection has accepted it;
        /// ApplyOptions maps it to the OnError text.
        /// </summary>
        public static string ErrorHandling { get; set; }

        public static bool FillEmptyTablesOnly { get; set; }

        public static bool IgnoreProjectObjectSelection { get; set; }

        public int Process(string[] args)
        {
            // Both CLI flags are set before parsing, so anything that runs later in this call
            // already sees a command-line run.
            IsConsole = true;
            GlobalOptions.Instance.CliSettings.IsCliExecution = true;
            var switches = new CliSwitches();
            try
            {
                switches.Parse(args);
                // Help is handled before the trial check, so help still prints after the trial has
                // expired.
                if (switches.IsHelp)
                    return PrintHelp(switches);
                if (ActivationManager.Instance().State == ActivationState.TrialExpired)
                    throw new CliException((int)CliReturnCodes.TrialExpired, "The trial has expired.");
                return Generate(switches);
            }
            catch (CliException e)
            {
                // Every validation failure in this class arrives here, carrying the return code
                // chosen at the throw site. It is logged and also written to the console.
                Logger.Error(e.Message);
                System.Console.WriteLine(e.Message);
                return e.Code;
            }
            catch (SqlException e)
            {
                // Any SqlException from loading, backup or generation lands here and is reported
                // as ConnectionFailed, even when the connection itself opened. Other exception
                // types are not caught and leave Process.
                Logger.Exception(e);
                System.Console.WriteLine(e.Message);
                return (int)CliReturnCodes.ConnectionFailed;
            }
        }

        private static int PrintHelp(CliSwitches switches)
        {
            // Writes help either to an HTML file or to the console, never both, and returns
            // Success either way.
            string title = ProductInfo.Instance.ProductName + " " + ProductInfo.Instance.FormatVersion;
            // Extracted return codes are added to the fetched table under keys counting up from
            // 101. For example, the first pair goes in as entry 101 and reads "key: value", and
            // the second as 102. Assigning through the indexer replaces any entry already at that
            // key.
            var codes = CliReturnCodesHelper.GetReturnCodeString();
            int number = 101;
            foreach (var code in CliOutputHelper.ExtractReturnCodes())
                codes[number++] = code.Key + ": " + code.Value;
            if (switches.HelpToHtml.IsApplied)
            {
                // The HTML path takes the merged codes table built above; the console path below
                // does not use it.
                using (var writer = new StreamWriter(switches.HelpToHtml.Value))
                    switches.WriteHelpHtml(writer, title, codes);
                return (int)CliReturnCodes.Success;
            }
            System.Console.WriteLine(title);
            switches.WriteHelp(System.Console.Out, ConsoleWidth);
            System.Console.WriteLine();
            System.Console.WriteLine(CliStrings.SwReturnCodes);
            // The console listing prints GetReturnCodeString's entries as "code - text", with the
            // code right-aligned in four columns, and PrintReturnCodes then prints the extracted
            // codes.
            foreach (var code in CliReturnCodesHelper.GetReturnCodeString())
                System.Console.WriteLine("{0,4} - {1}", code.Key, code.Value);
            new CliOutputHelper().PrintReturnCodes(ConsoleWidth);
            return (int)CliReturnCodes.Success;
        }

        private static int ConsoleWidth
        {
            get
            {
                try
                {
                    // Falls back to 100 columns when output is redirected or the window is
                    // narrower than 60. For example, a 40-column window gives 100 and a 120-column
                    // window gives 120.
                    return System.Console.IsOutputRedirected || System.Console.WindowWidth < 60 ? 100 : System.Console.WindowWidth;
                }
                catch (IOException)
                {
                    // Reading WindowWidth can throw IOException when no console window is
                    // attached, so the fallback width is used instead.
                    return 100;
                }
            }
        }

        /// <summary>
        /// The keys match in any letter case, so "CSV", "Csv" and "csv" all choose the text
        /// generator. AddOutput rejects any name not listed.
        /// </summary>
        private static readonly Dictionary<string, BaseOutputGenerator.OutputGeneratorType> s_outputTypes =
            new Dictionary<string, BaseOutputGenerator.OutputGeneratorType>(StringComparer.OrdinalIgnoreCase)
            {
                { "sql", BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL },
                { "csv", BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT },
                { "xml", BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML },
                { "json", BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON },
                { "excel", BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_EXCEL },
                { "database", BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE }
            };

        /// <summary>
        /// Generate indexes this table directly, without TryGetValue, so each type reachable from
        /// s_outputTypes needs an entry here or the lookup throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<BaseOutputGenerator.OutputGeneratorType, string> s_exporting =
            new Dictionary<BaseOutputGenerator.OutputGeneratorType, string>
            {
                { BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL, CliStrings.ExportingToSql3Dots },
                { BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT, CliStrings.ExportingToCsv3Dots },
                { BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML, CliStrings.ExportingToXml3Dots },
                { BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON, CliStrings.ExportingToJson3Dots },
                { BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_EXCEL, CliStrings.ExportingToExcel3Dots },
                { BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE, CliStrings.ExecutingAgainstDatabase3Dots }
            };

        private static void Print(string format, params object[] args)
        {
            // With no arguments the text is printed as it is, so a message holding a brace, such
            // as a table name, does not go through string.Format and cannot throw FormatException.
            string text = args.Length == 0 ? format : string.Format(format, args);
            Logger.Info(text);
            System.Console.WriteLine(text);
        }

        private int Generate(CliSwitches switches)
        {
            // The selection switches are checked first, so their errors come out before an
            // output-type error is reported.
            ApplySelection(switches);
            var outputs = Outputs(switches);
            // Options are written into GlobalOptions before Load runs, so they are already set
            // while the tables are read.
            ApplyOptions(switches);
            if (switches.AutomateTestMode.IsApplied)
                Print(CliStrings.AutomateTestModeIsActive);

            Load(switches);
            // Runs after Load, so the template is filled from ProjectOptions as Load left them.
            DataGenerator.OutputGenerators.Sql.SqlFileOutputGenerator.ExportToOneFileName = UI.Controls.AxOutputOptionsDx.FillTemplate(ProjectOptions.Instance.SqlScriptOutputTemplate);
            GenerateCommon common = GenerateCommon.Instance;
            if (common.Data == null || common.Tables == null)
                throw new CliException((int)CliReturnCodes.GeneralError, CliStrings.CANNOT_LOAD_TABLES);
            // With the fill-empty-tables switch, finding no tables at all ends the run with its
            // own return code.
            if (FillEmptyTablesOnly && common.Data.Tables.Count == 0)
                throw new CliException(CliOutputHelper.NoEmptyTables, CliStrings.NO_EMPTY_TABLES);

            Print(CliStrings.DataGenerationStartedForDatabaseTwoDotsDbName, common.Data.DatabaseName);
            var tables = new CliOutputHelper();
            tables.OnMessagePrint += message => Print(message);
            tables.PrintTables();
            // Tables left unchecked are listed by their string form as skipped. They still belong
            // to common.Data.
            var skipped = common.Data.Tables.Where(t => !t.Checked).ToList();
            if (skipped.Count > 0)
            {
                Print(CliStrings.TablesToSkip);
                skipped.ForEach(t => Print("  {0}", t));
            }
            if (outputs.Count > 1)
                Print(CliStrings.TestDataWillBeExportedInAllOutputTypes);

            // Scripts and the backup are prepared once, before the loop, and only when one of the
            // outputs is the database.
            if (outputs.Any(o => o.Key == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE))
                PrepareDatabase(common.Data);

            // Starts as Success and only ever turns to ExecutionError. A later output that
            // succeeds does not reset it, and a failed output does not stop the loop.
            int code = (int)CliReturnCodes.Success;
            foreach (var output in outputs)
            {
                Print(s_exporting[output.Key]);
                // The database output ignores its stored value, which is null when
                // export-and-populate added it, and uses the current connection string. The other
                // outputs use their folder.
                string target = output.Key == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE ? ConnectionManager.Instance.ConnectionString : output.Value;
                // A missing output folder is created, including any missing parent folders, and
                // the new path is reported.
                if (output.Key != BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE && !Directory.Exists(target))
                {
                    Directory.CreateDirectory(target);
                    Print(CliStrings.DirectoryCreated, target);
                }
                // The callback prints one line per exported table as GenerateOutput reports it.
                common.Data.GenerateOutput(target, output.Key, (sender, e) => Print(CliStrings.ExportDataForTable, e.operation.Object));
                string logPath;
                // A fresh report for each output. FormatSummary fills it and the log path, and the
                // report's DbReport decides this output's result.
                var report = new PostGenerationReport();
                Print(CliLogger.FormatSummary(report, common.Data.PostSummary, out logPath));
                Print(CliStrings.DatabaseLogWrittenTo, logPath);
                if (output.Key != BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE)
                    Print(CliStrings.ExportResultsAreSavedToDirectory, target);
                if (!report.DbReport.Succeded)
                    code = (int)CliReturnCodes.ExecutionError;
            }
            Print(code == (int)CliReturnCodes.Success ? CliStrings.ExecutionSuccessfullyFinished : CliStrings.ExecutionFinishedWithErrors);
            return code;
        }

        /// <summary>
        /// Before the rows go into the database: the pre- and post-processing scripts of /prs and /pos, and the backup of /bu
        /// </summary>
        private static void PrepareDatabase(DataGeneratorProject data)
        {
            AdditionalScriptService scripts = AdditionalScriptService.Instance;
            // Only the paths are copied. An empty path gives ScriptType.None and leaves the file
            // out of the before or after list.
            data.PreProcessingScriptFileName = scripts.PreGenerationScript;
            data.PostProcessingScriptFileName = scripts.PostGenerationScript;
            data.AdditionalPreScriptType = string.IsNullOrEmpty(scripts.PreGenerationScript) ? ScriptType.None : ScriptType.External;
            data.AdditionalPostScriptType = string.IsNullOrEmpty(scripts.PostGenerationScript) ? ScriptType.None : ScriptType.External;
            // Each list holds at most the one script path and is empty when no script was given.
            data.BeforeScripts = new List<string> { scripts.PreGenerationScript }.Where(f => !string.IsNullOrEmpty(f)).ToList();
            data.AfterScripts = new List<string> { scripts.PostGenerationScript }.Where(f => !string.IsNullOrEmpty(f)).ToList();
            // ApplyOptions turns DoBackup on when the backup switch is given without its none
            // form.
            if (GlobalOptions.Instance.DatabaseOptions.DoBackup)
            {
                Print(CliStrings.BackupDatabase);
                // The backup uses the connection string that Load stored in ConnectionManager.
                new ExecuteQuery().ExecuteBackup(new SqlConnection(ConnectionManager.Instance.ConnectionString));
            }
        }

        /// <summary>
        /// The switches that choose the tables and their settings, which ConnectionManager reads
        /// </summary>
        private static void ApplySelection(CliSwitches switches)
        {
            IncludeApplied = switches.IsInclude;
            incArray = switches.Include.Value;
            ExcludeApplied = switches.IsExclude;
            excArray = switches.Exclude.Value;
            IncludeDependentApplied = switches.IsIncludeDependent;
            AllowNullApplied = switches.IsAllowNull;
            AllowNull = switches.AllowNull.Value;
            ClearData = switches.ClearData.IsApplied;
            RowCountApplied = switches.RowCount.IsApplied;
            TotalRows = switches.RowCount.Value;
            ExecutionTime = switches.ExecutionTime.Value;
            ShuffleApplied = switches.Shuffle.IsApplied;
            UniqueApplied = switches.Unique.IsApplied;
            ErrorHandlingApplied = switches.ErrorHandling.IsApplied;
            ErrorHandling = switches.ErrorHandling.Value;
            FillEmptyTablesOnly = switches.FillEmptyTables.IsApplied;
            IgnoreProjectObjectSelection = switches.IgnoreProjectObjectSelection.IsApplied;

            // A project run may skip the row-count and include checks below. The other checks run
            // for every source.
            bool project = switches.ProjectFile.IsApplied;
            // The checks run in this order, and the first that fails picks the return code. For
            // example, an allow-null value of 150 together with both row-count switches gives
            // ValueOutOfRange, not IncompatibleSwitches.
            if (AllowNullApplied && (AllowNull < 0 || AllowNull > 100))
                throw new CliException((int)CliReturnCodes.ValueOutOfRange, CliStrings.AllowNullValueError);
            // Only "skip" and "stop" are accepted, in any letter case.
            if (ErrorHandlingApplied && !ErrorHandling.Equals("skip", StringComparison.OrdinalIgnoreCase) && !ErrorHandling.Equals("stop", StringComparison.OrdinalIgnoreCase))
                throw new CliException((int)CliReturnCodes.InvalidValue, CliStrings.ErrorHandlingWrongValue);
            if (RowCountApplied && switches.ExecutionTime.IsApplied)
                throw new CliException((int)CliReturnCodes.IncompatibleSwitches, CliStrings.BothRowCountsApplied);
            // Unique values and a share of nulls cannot be asked for together.
            if (UniqueApplied && AllowNullApplied)
                throw new CliException((int)CliReturnCodes.IncompatibleSwitches, CliStrings.UniqueAndAllowNullErr);
            // Without a project, either a row count or an execution time must be given.
            if (!project && !RowCountApplied && !switches.ExecutionTime.IsApplied)
                throw new CliException((int)CliReturnCodes.MissingArgument, CliStrings.MissingRowCount);
            if (!project && ExcludeApplied && !IncludeApplied)
                throw new CliException((int)CliReturnCodes.InvalidSwitch, CliStrings.MissingIncludeSwitch);
            // Unlike the exclude check, this one also applies to project runs.
            if (switches.IsIncludeDependent && !IncludeApplied)
                throw new CliException((int)CliReturnCodes.MissingDependentSwitch, CliStrings.MissingInclude);
        }

        /// <summary>
        /// The outputs asked for, each with its folder (or, for the database, its connection string)
        /// </summary>
        private static List<KeyValuePair<BaseOutputGenerator.OutputGeneratorType, string>> Outputs(CliSwitches switches)
        {
            // The first output type is required. The second is optional, and only one type may be
            // given per switch.
            if (!switches.OutputType.IsApplied)
                throw new CliException((int)CliReturnCodes.MissingArgument, CliStrings.MissingOutputType);
            var outputs = new List<KeyValuePair<BaseOutputGenerator.OutputGeneratorType, string>>();
            AddOutput(outputs, switches, switches.OutputType, switches.OutputName);
            if (switches.OutputType2.IsApplied)
                AddOutput(outputs, switches, switches.OutputType2, switches.OutputName2);
            // Export-and-populate adds a database output with a null target, but only when neither
            // given output is already the database, so the database never appears twice. For
            // example, a csv output plus this switch gives a text output and then a database
            // output.
            if (switches.ExportAndPopulate.IsApplied && outputs.All(o => o.Key != BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE))
                outputs.Add(new KeyValuePair<BaseOutputGenerator.OutputGeneratorType, string>(BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE, null));
            // A schema read from a SQL script file cannot be written back to a database.
            if (switches.SqlScriptSourcePath.IsApplied && outputs.Any(o => o.Key == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE))
                throw new CliException((int)CliReturnCodes.IncompatibleSwitches, GuiStrings.DB_CANT_BE_SET_AS_OT_TYPE_WHEN_SOURCE_IS_SQL_SCRIPT);
            return outputs;
        }

        private static void AddOutput(List<KeyValuePair<BaseOutputGenerator.OutputGeneratorType, string>> outputs, CliSwitches switches, CliStringSwitch type, CliStringSwitch name)
        {
            BaseOutputGenerator.OutputGeneratorType outputType;
            // An unknown type name is reported as InvalidValue, using the same message as a
            // missing output type.
            if (!s_outputTypes.TryGetValue(type.Value, out outputType))
                throw new CliException((int)CliReturnCodes.InvalidValue, CliStrings.MissingOutputType);
            // A relative name is resolved against the current directory, and with no name the
            // current directory itself is used. Two outputs may end up in the same folder.
            string target = name.IsApplied ? Path.GetFullPath(name.Value) : Directory.GetCurrentDirectory();
            outputs.Add(new KeyValuePair<BaseOutputGenerator.OutputGeneratorType, string>(outputType, target));
        }

        /// <summary>
        /// The switches that set the generation, script, CSV, JSON and Excel options
        /// </summary>
        private static void ApplyOptions(CliSwitches switches)
        {
            GlobalOptions options = GlobalOptions.Instance;
            DatabaseOptions database = options.DatabaseOptions;
            ScriptOptions script = options.ScriptOptions;
            // These settings are always overwritten, so each run replaces whatever the options
            // held before.
            database.Unique = UniqueApplied;
            database.Shuffle = ShuffleApplied;
            database.Loop = switches.Loop.IsApplied;
            database.ClearData = ClearData;
            database.AllowNull = AllowNullApplied;
            database.PercentageOfNull = AllowNull;
            database.FillEmptyTables = FillEmptyTablesOnly;
            database.IgnoreProjectObjectSelection = IgnoreProjectObjectSelection;
            // Each chained assignment sets the database option and the script option to the same
            // switch value.
            database.DisableInsertTriggers = script.DisableInsertTriggers = switches.DisableInsertTriggers.IsApplied;
            database.DisableDeleteTriggers = script.DisableDeleteTriggers = switches.DisableDeleteTriggers.IsApplied;
            database.DisableCheckConstraints = script.DisableCheckConstraints = switches.DisableCheckConstraint.IsApplied;
            // OnError is changed only when the switch is given; otherwise it keeps its existing
            // value.
            if (ErrorHandlingApplied)
                database.OnError = ErrorHandling.Equals("skip", StringComparison.OrdinalIgnoreCase) ? "Skip row" : "Stop generating";
            if (switches.Backup.IsApplied)
            {
                // The none form of the backup switch turns backups off, and BackupPath is still
                // copied.
                database.DoBackup = !switches.Backup.None;
                database.BackupPath = switches.Backup.BackupPath;
            }

            // "tab" in any letter case means a tab character. Any other value uses only its first
            // character, so ";;" gives ';'.
            if (switches.CsvDelimiter.IsApplied)
                options.CsvOptions.Delimiter = switches.CsvDelimiter.Value.Equals("tab", StringComparison.OrdinalIgnoreCase) ? '\t' : switches.CsvDelimiter.Value[0];
            // The |= lines can turn a setting on but never off, so a setting that is already true
            // stays true when its switch is absent.
            options.CsvOptions.ShowColumnHeaders |= switches.CsvIncludeColumnHeaders.IsApplied;
            options.JsonOptions.ExportAsArray |= switches.JsonAsArray.IsApplied;
            options.ExcelOptions.Header |= switches.ExcelHeader.IsApplied;

            script.IncludeTransactionHandling |= switches.IncludeTransactionHandling.IsApplied;
            script.SetIdentityInsertOn |= switches.SetInsertIdentityOn.IsApplied;
            if (switches.BatchSize.IsApplied)
            {
                // A batch size of 0 or less is rejected. A valid size turns batching on and clears
                // NoBatching, so the two flags agree.
                if (switches.BatchSize.Value < 1)
                    throw new CliException((int)CliReturnCodes.ValueOutOfRange, Tooltips.BatchingDesc);
                script.BatchSize = switches.BatchSize.Value;
                script.IncludeBatching = true;
                script.NoBatching = false;
            }
            if (switches.DateFormat.IsApplied)
            {
                script.DateFormat = switches.DateFormat.Value;
                script.ApplyDateFormat = true;
            }
            // A bit mask: 1 author, 2 date and time, 4 legal text, 8 comments, 16 prints. The
            // header is on when any of the lowest three bits is set. For example, 5 gives author,
            // legal text and header; 24 gives comments and prints with no header.
            int elements = Convert.ToInt32(switches.OutputElements.Value);
            script.IncludeAuthor = (elements & 1) != 0;
            script.IncludeDateTime = (elements & 2) != 0;
            script.IncludeLegal = (elements & 4) != 0;
            script.IncludeComments = (elements & 8) != 0;
            script.IncludePrints = (elements & 16) != 0;
            script.IncludeHeader = (elements & 7) != 0;
            // The author and legal text go to both the script and the Excel options, and the Excel
            // Use flags follow below.
            if (switches.AuthorName.IsApplied)
                script.Author = options.ExcelOptions.Author = switches.AuthorName.Value;
            if (switches.LegalText.IsApplied)
                script.Legal = options.ExcelOptions.Legal = switches.LegalText.Value;
            options.ExcelOptions.UseAuthor |= switches.AuthorName.IsApplied;
            options.ExcelOptions.UseLegal |= switches.LegalText.IsApplied;
        }

        /// <summary>
        /// Loads the tables: from the SQL script, from the project, or from the database
        /// </summary>
        private static void Load(CliSwitches switches)
        {
            DatabaseOptions database = GlobalOptions.Instance.DatabaseOptions;
            // Cleared for a plain run; LoadProjectFromCli sets it back to true.
            GenerateCommon.Instance.IsProject = false;
            database.UseScriptSource = switches.SqlScriptSourcePath.IsApplied;
            if (database.UseScriptSource)
            {
                database.ScriptSourcePath = Path.GetFullPath(switches.SqlScriptSourcePath.Value);
                if (!File.Exists(database.ScriptSourcePath))
                    throw new CliException((int)CliReturnCodes.InvalidFilePath, string.Format(ResourceStrings.FileNotFound, database.ScriptSourcePath));
                // The server name becomes the script's file name; for example, C:\s\schema.sql
                // gives "schema.sql".
                ProjectOptions.ServerName = Path.GetFileName(database.ScriptSourcePath);
            }
            else
            {
                // Without a script, either a project or a database name is required.
                if (!switches.ProjectFile.IsApplied && !switches.Database.IsApplied)
                    throw new CliException((int)CliReturnCodes.MissingArgument, CliStrings.MissingDatabase);
                // The user name and password must be given together. Either one alone is a missing
                // argument.
                if (switches.Username.IsApplied && !switches.Password.IsApplied)
                    throw new CliException((int)CliReturnCodes.MissingArgument, CliStrings.MissingPassword);
                if (switches.Password.IsApplied && !switches.Username.IsApplied)
                    throw new CliException((int)CliReturnCodes.MissingArgument, CliStrings.MissingUsername);
                // a project keeps its server unless /s names another
                ProjectOptions.ServerName = switches.ServerName.IsApplied || !switches.ProjectFile.IsApplied ? switches.ServerName.Value : null;
                // A missing database becomes empty, and LoadProjectFromCli replaces the project's
                // catalog only when this is non-empty.
                ProjectOptions.Database = switches.Database.Value ?? string.Empty;
                ProjectOptions.Username = switches.Username.Value ?? string.Empty;
                ProjectOptions.Password = switches.Password.Value ?? string.Empty;
                // Windows authentication is used whenever no user name is given.
                ProjectOptions.TrustedConnection = !switches.Username.IsApplied;
            }
            if (switches.PreProcessingScript.IsApplied)
                AdditionalScriptService.Instance.PreGenerationScript = Path.GetFullPath(switches.PreProcessingScript.Value);
            if (switches.PostProcessingScript.IsApplied)
                AdditionalScriptService.Instance.PostGenerationScript = Path.GetFullPath(switches.PostProcessingScript.Value);

            if (switches.ProjectFile.IsApplied)
            {
                string file = Path.GetFullPath(switches.ProjectFile.Value);
                if (!File.Exists(file))
                    throw new CliException((int)CliReturnCodes.InvalidFilePath, string.Format(ResourceStrings.FileNotFound, file));
                // The project branch only deserializes the file and checks that a project with a
                // database came back. It reads no tables here, and neither branch below runs.
                GenerateCommon.Instance.Project.StartDeserialization(file);
                if (GenerateProject.SerProject == null || GenerateProject.SerProject.Db == null)
                    throw new CliException((int)CliReturnCodes.InvalidProjectFile, ResourceStrings.CannotLoadProject);
            }
            else if (database.UseScriptSource)
            {
                Print(CliStrings.ReadingTablesFromScript, database.ScriptSourcePath);
                ConnectionManager.Instance.LoadTables(new QueryConnection(DataGeneratorProject.GetScriptor(database.ScriptSourcePath)));
            }
            else
            {
                // The message differs when only empty tables are to be filled.
                Print(FillEmptyTablesOnly ? CliStrings.READING_EMPTY_TABLES_FROM_DATABASE : GuiStrings.READING_TABLES_FROM_DATABASE, ProjectOptions.Database);
                // The connection string is stored before the tables load, and Generate later uses
                // it as the target of the database output.
                ConnectionManager.Instance.ConnectionString = ConnectionString();
                ConnectionManager.Instance.LoadTables(new SqlDbConnection(new SqlConnection(ConnectionManager.Instance.ConnectionString)));
            }
        }

        /// <summary>
        /// The connection string of the server, database and login the switches (or the project) name
        /// </summary>
        private static string ConnectionString()
        {
            // Example: server "srv", database "db" and a trusted connection give integrated
            // security and no login.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = ProjectOptions.ServerName,
                InitialCatalog = ProjectOptions.Database,
                IntegratedSecurity = ProjectOptions.TrustedConnection
            };
            // The login is added only for SQL authentication; with a trusted connection it is left
            // out.
            if (!ProjectOptions.TrustedConnection)
            {
                builder.UserID = ProjectOptions.Username;
                builder.Password = ProjectOptions.Password;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Reads a database's schema for a command-line run
        /// </summary>
        public static Scripting SetScripter(SqlConnection connection)
        {
            var scripter = new Scripting();
            scripter.Init(connection);
            // Every object class is cleared first, so only the five classes set below are loaded.
            // Reload comes last so that it runs with these settings.
            scripter.FormatProvider.Options.Load.UncheckAll();
            scripter.FormatProvider.Options.Load[SqlObjClass.Tables] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Default] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Based] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Edge] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Node] = true;
            scripter.Reload();
            return scripter;
        }

        /// <summary>
        /// Loads an opened project's tables for a command-line run
        /// </summary>
        public static void LoadProjectFromCli(string connectionString)
        {
            // Marks the run as a project run, which Load cleared before.
            GenerateCommon.Instance.IsProject = true;
            DatabaseOptions database = GlobalOptions.Instance.DatabaseOptions;
            // A script source comes first and returns early. The connection string is then neither
            // built nor stored.
            if (database.UseScriptSource)
            {
                Print(CliStrings.ReadingTablesFromScript, database.ScriptSourcePath);
                ConnectionManager.Instance.LoadTables(new QueryConnection(DataGeneratorProject.GetScriptor(database.ScriptSourcePath)));
                return;
            }
            // Starts from the given connection string and overrides only what the switches set.
            var builder = new SqlConnectionStringBuilder(connectionString);
            // The project's own catalog is kept unless a database name was given.
            if (!string.IsNullOrEmpty(ProjectOptions.Database))
                builder.InitialCatalog = ProjectOptions.Database;
            // A null ServerName, meaning a project run without /s, keeps the connection string's
            // server.
            builder.DataSource = ProjectOptions.ServerName ?? builder.DataSource;
            // With a trusted connection, the given string's own authentication is left as it is. A
            // SQL login replaces it and turns integrated security off.
            if (!ProjectOptions.TrustedConnection)
            {
                builder.IntegratedSecurity = false;
                builder.UserID = ProjectOptions.Username;
                builder.Password = ProjectOptions.Password;
            }
            // ServerName is written back so it holds the server this run actually uses.
            ProjectOptions.ServerName = builder.DataSource;
            ConnectionManager.Instance.ConnectionString = builder.ConnectionString;
            Print(GuiStrings.READING_TABLES_FROM_DATABASE, builder.InitialCatalog);
            ConnectionManager.Instance.LoadTables(new SqlDbConnection(new SqlConnection(builder.ConnectionString)));
        }
    }
}
