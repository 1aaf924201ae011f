/*
 * Declares the command-line switches of a data-generation console tool, each typed as a string,
 * integer, boolean, multi-string, enum or backup switch with a short name, a long name and a help
 * text. The constructor creates three categories (connection, specific and export options), then
 * builds each switch, stores it in a get-only property and adds it to one category. After the
 * switches are parsed, callers read them through these properties, and the Is* helpers report only
 * whether a switch was applied. LoggingMode is static, so every instance shares it.
 */
using SelsaRen.Generate.Properties;
using System;
using SelsaRen.Common.Cli;

namespace SelsaRen.Generate.Console
{
    /// <summary>
    /// Extends CliSwitchCollection, so categories and switches are registered on the instance
    /// itself through the inherited AddCategory and Add.
    /// </summary>
    internal class CliSwitches : CliSwitchCollection
    {
        private readonly CliCategory m_catConnection;
        private readonly CliCategory m_catExport;
        private readonly CliCategory m_catSpecific;

        /// <summary>
        /// A second collection, distinct from this instance; the constructor puts nothing into it,
        /// and Scs returns this same object.
        /// </summary>
        public CliSwitchCollection m_scs = new CliSwitchCollection();

        #region Constructor

        /// <summary>
        /// The categories must exist before any switch is added to them, so they are created first;
        /// their AddCategory order is connection, specific, export.
        /// </summary>
        public CliSwitches()
        {
            m_catConnection = AddCategory("Connection", CliStrings.CatConnection);
            m_catSpecific = AddCategory("Specific", CliStrings.CatSpecific);
            m_catExport = AddCategory("Export options", CliStrings.CatExport);
            // ServerName is the only string switch here built with a default value, "(local)"; the
            // other string switches get just the names and a description.
            ServerName = new CliStringSwitch("s", "server", CliStrings.SwServer, "(local)");
            m_catConnection.Add(ServerName);
            Database = new CliStringSwitch("d", "database", CliStrings.SwDatabase);
            m_catConnection.Add(Database);
            // Backup is built among the connection switches but is added to the export category.
            Backup = new BackupSwitch();
            m_catExport.Add(Backup);
            Username = new CliStringSwitch("u", "user", CliStrings.SwUser);
            m_catConnection.Add(Username);
            Password = new CliStringSwitch("p", "password", CliStrings.SwPass);
            m_catConnection.Add(Password);
                        
            ProjectFile = new CliStringSwitch("pr", "project", CliStrings.SwProjectFile);
            m_catSpecific.Add(ProjectFile);

            // The description comes from the Tooltips resources rather than CliStrings, as it does
            // for several export switches below.
            SqlScriptSourcePath = new CliStringSwitch("sp", "sql_script_source_path", Tooltips.Connect_SQLScript_Desc);
            m_catSpecific.Add(SqlScriptSourcePath);

            // RowCount and ExecutionTime are integer switches; their values are read after parsing
            // through the properties.
            RowCount = new CliIntegerSwitch("r", "rows", CliStrings.SwRowCount);
            m_catSpecific.Add(RowCount);

            ExecutionTime = new CliIntegerSwitch("et", "exec_time", CliStrings.SwExecutionTime);
            m_catSpecific.Add(ExecutionTime);

            ClearData = new CliBooleanSwitch("c", "clear", CliStrings.SwClear);
            m_catSpecific.Add(ClearData);

            DisableInsertTriggers = new CliBooleanSwitch("dit", "dis_ins_trig", CliStrings.SwDisableInsertTriggers);
            m_catSpecific.Add(DisableInsertTriggers);
            DisableDeleteTriggers = new CliBooleanSwitch("ddt", "dis_del_trig", CliStrings.SwDisableDeleteTriggers);
            m_catSpecific.Add(DisableDeleteTriggers);
            DisableCheckConstraint = new CliBooleanSwitch("dcc", "dis_check_con", CliStrings.SwDisableCheckConstraint);
            m_catSpecific.Add(DisableCheckConstraint);

            PreProcessingScript = new CliStringSwitch("prs", "pre_script", Tooltips.Preprocessing_scriptDesc);
            m_catSpecific.Add(PreProcessingScript);
            PostProcessingScript = new CliStringSwitch("pos", "post_script", Tooltips.Postprocessing_scriptDesc);
            m_catSpecific.Add(PostProcessingScript);

            Unique = new CliBooleanSwitch("unq", "unique", CliStrings.SwUnique);
            m_catSpecific.Add(Unique);

            // AllowNull takes an integer value, but IsAllowNull only reports whether the switch
            // was given, not that value.
            AllowNull = new CliIntegerSwitch("aln", "allow_null", CliStrings.SwAllowNull);
            m_catSpecific.Add(AllowNull);

            Shuffle = new CliBooleanSwitch("shf", "shuffle", CliStrings.SwShuffle);
            m_catSpecific.Add(Shuffle);

            Loop = new CliBooleanSwitch("lp", "loop", CliStrings.SwLoop);
            m_catSpecific.Add(Loop);

            ErrorHandling = new CliStringSwitch("erh", "error_handling", CliStrings.swErrorHandling);
            m_catSpecific.Add(ErrorHandling);

            // Include and Exclude are multi-string switches, so each can carry several names;
            // IsInclude and IsExclude report whether they were applied.
            Include = new CliMultiStringSwitch("inc", "include", CliStrings.SwInclude);
            m_catSpecific.Add(Include);
            Exclude = new CliMultiStringSwitch("exc", "exclude", CliStrings.SwExclude);
            m_catSpecific.Add(Exclude);

            IncludeDependent = new CliBooleanSwitch("id", "include_dependent", CliStrings.SwIncludeDependent);
            m_catSpecific.Add(IncludeDependent);

            IgnoreProjectObjectSelection = new CliBooleanSwitch("ipos", "ignore_project_object_selection", CliStrings.SwIgnoreProjectObjectSelection);
            m_catSpecific.Add(IgnoreProjectObjectSelection);

            ExportAndPopulate = new CliBooleanSwitch("eae", "export_and_execute", CliStrings.SwExportAndPopulate);
            m_catSpecific.Add(ExportAndPopulate);

            // Output type and name come in two pairs, the second pair using the "2" suffix on both
            // the short and long names.
            OutputType = new CliStringSwitch("ot", "output_type", CliStrings.SwOutputType);
            m_catExport.Add(OutputType);
            OutputType2 = new CliStringSwitch("ot2", "output_type2", CliStrings.SwOutputType2);
            m_catExport.Add(OutputType2);

            OutputName = new CliStringSwitch("on", "output_name", CliStrings.SwOutputName);
            m_catExport.Add(OutputName);
            OutputName2 = new CliStringSwitch("on2", "output_name2", CliStrings.SwOutputName2);
            m_catExport.Add(OutputName2);

            CsvDelimiter = new CliStringSwitch("del", "csv_delimiter", CliStrings.CsvDelimiter);
            m_catExport.Add(CsvDelimiter);
            CsvIncludeColumnHeaders = new CliBooleanSwitch("ich", "csv_include_column_headers", CliStrings.CsvIncludeColumnHeaders);
            m_catExport.Add(CsvIncludeColumnHeaders);

            IncludeTransactionHandling = new CliBooleanSwitch("ith", "include_transaction_handling", Tooltips.IncludeTransactionDesc);
            m_catExport.Add(IncludeTransactionHandling);

            BatchSize = new CliIntegerSwitch("bs", "batch_size", Tooltips.BatchingDesc);
            m_catExport.Add(BatchSize);

            DateFormat = new CliStringSwitch("df", "date_format", Tooltips.DateFormatDesc);
            m_catExport.Add(DateFormat);

            SetInsertIdentityOn = new CliBooleanSwitch("iid", "set_insert_identity_on", Tooltips.InsertIdentityDesc);
            m_catExport.Add(SetInsertIdentityOn);

            // The enum switch is tied to the Sfs flags type with Sfs.Default as its default;
            // unlike most switches, its description is a literal string, not a resource.
            OutputElements = new CliEnumSwitch("oe", "output_elements", "A set of the output elements options.", typeof(Sfs), Sfs.Default);
            m_catExport.Add(OutputElements);

            AuthorName = new CliStringSwitch("auth", "author", Tooltips.AuthorDesc);
            m_catExport.Add(AuthorName);

            LegalText = new CliStringSwitch("leg", "legal", Tooltips.LegalDesc);
            m_catExport.Add(LegalText);

            ExcelHeader = new CliBooleanSwitch("ieh", "inc_excel_header", Tooltips.ExcelHeaderDesc);
            m_catExport.Add(ExcelHeader);

            // LoggingMode is added to the collection itself, not to a category, and because it is
            // static the same switch object is added by every CliSwitches instance.
            Add(LoggingMode);

            JsonAsArray = new CliBooleanSwitch("a", "as_array", Tooltips.ExportDataAsArrayDesc);
            m_catExport.Add(JsonAsArray);

            // Hidden, with an empty description.
            AutomateTestMode = new CliBooleanSwitch("atm", "automate_test_mode", "") {Hidden = true};
            m_catSpecific.Add(AutomateTestMode);

            // Hidden is set to false explicitly, and the description is an inline literal.
            FillEmptyTables = new CliBooleanSwitch("foet", "fill_only_empty_tables", "Inserts data in empty tables only") { Hidden = false };
            m_catSpecific.Add(FillEmptyTables);
        }
        #endregion
        /// <summary>
        /// Bit flags for output elements: each named value except None and Default is a single bit,
        /// so values combine with bitwise OR, and the CliAlias attributes give the short names. For
        /// example, Author | Legal is 1 + 4 = 5.
        /// </summary>
        [Flags]
        private enum Sfs
        {
            [CliAlias("n")] None = 0,
            [CliAlias("a")] Author = 1,
            [CliAlias("dt")] DateTime = 2,
            [CliAlias("l")] Legal = 4,
            [CliAlias("cmt")] Comments = 8,
            [CliAlias("ps")] PrintStatements = 16,
            /// <summary>
            /// Default is the combination 24 = Comments (8) + PrintStatements (16), so it sets
            /// those two bits; its help text is read from the named resource key in CliStrings.
            /// </summary>
            [CliAlias("dft")]
            [CliDescription("ScriptFormattingDefaultValueHelp", typeof(SelsaRen.Generate.Properties.CliStrings))]
            Default = 24

        }

        /// <summary>
        /// Each switch property is get-only and assigned only in the constructor, so the same
        /// switch objects are kept for the life of the instance.
        /// </summary>
        internal CliIntegerSwitch AllowNull { get; }

        internal CliStringSwitch AuthorName { get; }

        public CliBooleanSwitch AutomateTestMode { get; }

        internal BackupSwitch Backup { get; }

        internal CliIntegerSwitch BatchSize { get; }

        internal CliBooleanSwitch ClearData { get; }

        internal CliStringSwitch CsvDelimiter { get; }

        internal CliBooleanSwitch CsvIncludeColumnHeaders { get; }

        internal CliStringSwitch Database { get; }

        internal CliStringSwitch DateFormat { get; }

        internal CliBooleanSwitch DisableCheckConstraint { get; }

        internal CliBooleanSwitch DisableDeleteTriggers { get; }

        internal CliBooleanSwitch DisableInsertTriggers { get; }

        internal CliStringSwitch ErrorHandling { get;}

        internal CliBooleanSwitch ExcelHeader { get; }

        internal CliMultiStringSwitch Exclude { get; }

        internal CliIntegerSwitch ExecutionTime { get; }

        public CliBooleanSwitch ExportAndPopulate { get; }

        public CliBooleanSwitch FillEmptyTables { get; }

        internal CliBooleanSwitch IgnoreProjectObjectSelection { get; }

        internal CliMultiStringSwitch Include { get; }

        internal CliBooleanSwitch IncludeDependent { get; }

        internal CliBooleanSwitch IncludeTransactionHandling { get; }

        /// <summary>
        /// These Is* helpers read the switch's IsApplied flag, so they tell whether the option was
        /// applied, independent of any value it carries.
        /// </summary>
        internal bool IsAllowNull => AllowNull.IsApplied;

        internal bool IsExclude => Exclude.IsApplied;

        internal bool IsInclude => Include.IsApplied;

        internal bool IsIncludeDependent => IncludeDependent.IsApplied;

        internal CliBooleanSwitch JsonAsArray { get; }

        internal CliStringSwitch LegalText { get; }

        internal CliBooleanSwitch Loop { get; }

        /// <summary>
        /// The static initializer creates LoggingMode before any instance constructor can run,
        /// which is why the constructor can pass it to Add without assigning it first.
        /// </summary>
        internal static CliBooleanSwitch LoggingMode { get; } = new CliBooleanSwitch("lg", "logging", "Logging mode");

        internal CliEnumSwitch OutputElements { get; }

        internal CliStringSwitch OutputName { get; }

        internal CliStringSwitch OutputName2 { get; }

        internal CliStringSwitch OutputType { get; }

        internal CliStringSwitch OutputType2 { get; }

        internal CliStringSwitch Password { get; }

        internal CliStringSwitch PostProcessingScript { get; }

        internal CliStringSwitch PreProcessingScript { get; }

        internal CliStringSwitch ProjectFile { get; }

        internal CliIntegerSwitch RowCount { get; }

        /// <summary>
        /// Returns the m_scs field directly, so changes made through Scs or the public field reach
        /// the same collection.
        /// </summary>
        public CliSwitchCollection Scs => m_scs;

        internal CliStringSwitch ServerName { get; }

        internal CliBooleanSwitch SetInsertIdentityOn { get; }

        internal CliBooleanSwitch Shuffle { get; }

        internal CliStringSwitch SqlScriptSourcePath { get; }

        internal CliBooleanSwitch Unique { get; }

        internal CliStringSwitch Username { get; }
    }
}
