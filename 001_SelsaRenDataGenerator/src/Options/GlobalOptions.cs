/*
 * Holds the application's option groups as one serializable object, reached through the static
 * Instance that the static constructor creates once. The instance constructor fills the database,
 * script, CSV, JSON, XML and Excel groups with their defaults. It leaves GeneralOptions,
 * MainGridColumnVisibility and CliSettings null until something assigns them. The group classes
 * only store values; their meaning comes from the code that reads them, such as the command-line
 * run, which overwrites several of these defaults from its switches.
 */
using System;
using SelsaRen.DataGenerator.Options;

namespace SelsaRen.DataGenerator
{
    /// <summary>
    /// Application-wide options, kept in the options file
    /// </summary>
    [Serializable]
    public class GlobalOptions
    {
        static GlobalOptions()
        {
            // Instance exists before its first use. Replacing it through the setter swaps every
            // option group at once for all later readers.
            Instance = new GlobalOptions();
        }

        public GlobalOptions()
        {
            DatabaseOptions = new DatabaseOptions();
            ScriptOptions = new ScriptOptions();
            CsvOptions = new CsvOptions();
            JsonOptions = new JsonOptions();
            XmlOptions = new XmlOptions();
            ExcelOptions = new ExcelOptions();
        }

        public static GlobalOptions Instance { get; set; }

        public DatabaseOptions DatabaseOptions { get; set; }

        public ScriptOptions ScriptOptions { get; set; }

        public CsvOptions CsvOptions { get; set; }

        public JsonOptions JsonOptions { get; set; }

        public XmlOptions XmlOptions { get; set; }

        public ExcelOptions ExcelOptions { get; set; }

        public GeneralOptions GeneralOptions { get; set; }

        public MainGridColumnVisibility MainGridColumnVisibility { get; set; }

        public CliSettings CliSettings { get; set; }
    }

    /// <summary>
    /// Options of a generation into a database and of the project's defaults for new tables and columns
    /// </summary>
    [Serializable]
    public class DatabaseOptions
    {
        /// <summary>
        /// A new DatabaseOptions asks for 100 rows, with loop and shuffle on, and stops on error.
        /// PercentageOfNull stays at 0 and every disable, clear and backup flag stays off.
        /// </summary>
        public DatabaseOptions()
        {
            NumberOfRows = 100;
            Loop = true;
            Shuffle = true;
            // Same text as Table's InvalidData default.
            OnError = "Stop generation";
        }

        public int NumberOfRows { get; set; }

        /// <summary>
        /// A percentage; the command line only accepts 0 to 100 for it.
        /// </summary>
        public int PercentageOfNull { get; set; }

        public bool ClearData { get; set; }

        public bool DisableCheckConstraints { get; set; }

        public bool DisableDeleteTriggers { get; set; }

        public bool DisableInsertTriggers { get; set; }

        public bool Loop { get; set; }

        public string OnError { get; set; }

        public bool Shuffle { get; set; }

        public bool Unique { get; set; }

        public bool AllowNull { get; set; }

        public string UserDefinedFolder { get; set; }

        /// <summary>
        /// Read the database structure from a SQL script (ScriptSourcePath) instead of a server
        /// </summary>
        public bool UseScriptSource { get; set; }

        /// <summary>
        /// Read together with UseScriptSource; the command line stores it as a full path.
        /// </summary>
        public string ScriptSourcePath { get; set; }

        /// <summary>
        /// Generate only for tables that hold no rows
        /// </summary>
        public bool FillEmptyTables { get; set; }

        public bool IgnoreProjectObjectSelection { get; set; }

        public bool DoBackup { get; set; }

        /// <summary>
        /// Paired with DoBackup; the command line sets both from its backup switch.
        /// </summary>
        public string BackupPath { get; set; }
    }

    /// <summary>
    /// Options of the SQL INSERT script
    /// </summary>
    [Serializable]
    public class ScriptOptions
    {
        public ScriptOptions()
        {
            // Defaults: 500 rows a batch, with batching, comments, header, prints and transaction
            // handling on. Author, legal text, date-time, identity insert and the trigger and
            // constraint flags stay off.
            BatchSize = 500;
            // A .NET custom format: two-digit day, abbreviated month name and four-digit year,
            // separated by dashes. ApplyDateFormat starts false, and the command line sets both
            // together.
            DateFormat = "dd-MMM-yyyy";
            IncludeBatching = true;
            IncludeComments = true;
            IncludeHeader = true;
            IncludePrints = true;
            IncludeTransactionHandling = true;
        }

        public bool ApplyDateFormat { get; set; }

        public string DateFormat { get; set; }

        public string Author { get; set; }

        public bool IncludeAuthor { get; set; }

        public string Legal { get; set; }

        public bool IncludeLegal { get; set; }

        public bool IncludeDateTime { get; set; }

        public bool IncludeHeader { get; set; }

        public bool IncludeComments { get; set; }

        public bool IncludePrints { get; set; }

        public bool IncludeBatching { get; set; }

        /// <summary>
        /// Kept separate from IncludeBatching. When a batch size is given, the command line turns
        /// IncludeBatching on and NoBatching off together.
        /// </summary>
        public bool NoBatching { get; set; }

        /// <summary>
        /// Rows between two GO
        /// </summary>
        public int BatchSize { get; set; }

        public bool IncludeTransactionHandling { get; set; }

        public bool SetIdentityInsertOn { get; set; }

        public bool DisableCheckConstraints { get; set; }

        public bool DisableDeleteTriggers { get; set; }

        public bool DisableInsertTriggers { get; set; }

        public bool AppendToOriginalScript { get; set; }

        public bool ExportToOneFile { get; set; }

        public string ExportPath { get; set; }
    }

    [Serializable]
    public class CsvOptions
    {
        public CsvOptions()
        {
            // A comma by default. The command line maps "tab" to a tab character and otherwise
            // takes the first character of its value.
            Delimiter = ',';
            ShowColumnHeaders = true;
        }

        public char Delimiter { get; set; }

        public bool ShowColumnHeaders { get; set; }
    }

    [Serializable]
    public class JsonOptions
    {
        public JsonOptions()
        {
            // True by default. The command line's switch can only turn it on, never off.
            ExportAsArray = true;
        }

        /// <summary>
        /// All rows in one array, else one object a row
        /// </summary>
        public bool ExportAsArray { get; set; }
    }

    [Serializable]
    public class XmlOptions
    {
        public string Namespace { get; set; }
    }

    [Serializable]
    public class ExcelOptions
    {
        public ExcelOptions()
        {
            // ShowColumnHeaders starts true while Header starts false; the command line can only
            // turn Header on.
            ShowColumnHeaders = true;
        }

        public bool Header { get; set; }

        public bool HeaderDateTime { get; set; }

        public string Author { get; set; }

        public bool UseAuthor { get; set; }

        public string Legal { get; set; }

        public bool UseLegal { get; set; }

        /// <summary>
        /// One sheet a table, else one workbook a table
        /// </summary>
        public bool SeparatedSheet { get; set; }

        public bool ShowColumnHeaders { get; set; }
    }

    [Serializable]
    public class GeneralOptions
    {
        /// <summary>
        /// Every general option starts at false, 0 or null; nothing here sets a default.
        /// </summary>
        public bool ShowNewProjectDialog { get; set; }

        public bool ShowActionPlan { get; set; }

        public bool ShowFilterRow { get; set; }

        public int MaxNumberOfRecentFiles { get; set; }

        public bool NoStartUpAction { get; set; }

        public bool ShowPatches { get; set; }

        public bool CheckForUpdatesAtStartup { get; set; }

        public bool ShowLastOpenedProject { get; set; }

        /// <summary>
        /// The window's skin
        /// </summary>
        public string Theme { get; set; }
    }

    /// <summary>
    /// Which columns the main grid shows
    /// </summary>
    [Serializable]
    public class MainGridColumnVisibility
    {
        /// <summary>
        /// All visibility flags start false.
        /// </summary>
        public bool Keys { get; set; }

        public bool Defaults { get; set; }

        public bool Identity { get; set; }

        public bool DataType { get; set; }

        public bool Unique { get; set; }

        public bool Nullable { get; set; }

        public bool Constraints { get; set; }

        public bool Triggers { get; set; }

        public bool Generator { get; set; }

        public bool Warnings { get; set; }
    }
}
