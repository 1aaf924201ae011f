/*
 * Turns generated or previously read rows into a T-SQL insert script for one table. GenerateOutput
 * takes each row from an IDataReader, or from one enumerator per generator, and hands it to a
 * SqlFileDataWriter. Around the inserts it writes optional sections chosen by
 * GlobalOptions.Instance.ScriptOptions: a header, IDENTITY_INSERT, trigger disabling, NOCHECK
 * constraints, transaction handling and GO separators. GetData builds the same script shape into a
 * string instead, using PreviewData.Transfer for its enumerators and its own WriteNextRow for each
 * INSERT. SqlFormatStrings.FormatFieldValue turns every value into SQL literal text. The header,
 * comment, print and constraint options all need Table, which only the table constructor sets.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelsaRen.Common.Scripting;
using static SelsaRen.DataGenerator.DataGeneratorProject;
using SelsaRen.DataGenerator.Exceptions;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using SelsaRen.DataGenerator.Properties;
using OutputProgressEventArgs = SelsaRen.DataGenerator.DataGeneratorProject.OutputProgressEventArgs;


namespace SelsaRen.DataGenerator.OutputGenerators.Sql
{
    /// <summary>
    /// Script generator for a single table. The sections it writes are paired around the inserts,
    /// and each pair tests the same options and lists: identity insert ON/OFF, triggers
    /// disabled/enabled, constraints NOCHECK/CHECK, and BEGIN TRAN with its commit block.
    /// </summary>
    public sealed class SqlFileOutputGenerator : BaseOutputGenerator
    {
        /// <summary>
        /// Holds value which the user selects 
        /// to export all tables to one file.
        /// </summary>
        private static bool m_exportToOneFile = false;

        /// <summary>
        /// Holds value of file name in which 
        /// all data from the tables will be saved.
        /// </summary>
        private static string m_exportToOneFileName = "";

        /// <summary>
        /// Set only by the table constructor. GenerateOutput and GetData read the base class's
        /// m_generators instead.
        /// </summary>
        private IEnumerable<IGenerator> generators;

        /// <summary>
        /// Gets or sets if all data from all tables 
        /// will be saved into one script.
        /// </summary>
        public static bool ExportToOneFile
        {
            // Backed by the shared GlobalOptions.Instance.ScriptOptions rather than a field, so
            // setting it affects every generator that reads those options.
            get { return GlobalOptions.Instance.ScriptOptions.ExportToOneFile; }
            set { GlobalOptions.Instance.ScriptOptions.ExportToOneFile = value; }
        }

        /// <summary>
        /// Gets or sets the script name 
        /// which will be script of all data from all tables.
        /// </summary>
        public static string ExportToOneFileName
        {
            get
            {
                // Combined in GenerateOutput with DbTableGenerator.ExportPath and ".sql". For
                // example, "AllTables" becomes the file AllTables.sql inside that path.
                return m_exportToOneFileName;
            }
            set
            {
                m_exportToOneFileName = value;
            }
        }



        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SqlFileOutputGenerator class.
        /// </summary>
        /// <param name="generators">The Database generators.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        public SqlFileOutputGenerator(IEnumerable<IGenerator> generators, string fileName, string schema, string tableName, string[] columnName)
            : base(generators)
        {
            // Table is left null by this constructor, so GenerateOutput throws if the header,
            // comments, prints or constraint disabling options are on.
            DataWriter = new SqlFileDataWriter(fileName, schema, tableName, columnName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlFileOutputGenerator"/> class.
        /// </summary>
        /// <param name="generators">The Database generators.</param>
        /// <param name="table">The table.</param>
        /// <param name="columnNames">The column names.</param>
        public SqlFileOutputGenerator(IEnumerable<IGenerator> generators, SelsaRen.DataGenerator.Objects.Table table, string[] columnNames)
            : base(generators)
        {
            // Starts with an empty file name, which GenerateOutput replaces when ExportToOneFile
            // is set. The table's Owner and Name become the schema and table of every INSERT.
            DataWriter = new SqlFileDataWriter("", table.BaseTable.Owner, table.BaseTable.Name, columnNames);
            this.generators = generators;
            // Having Table set is what lets the header, identity, trigger and check constraint
            // sections be written.
            this.Table = table.BaseTable;
            p1 = table.BaseTable.Owner;
            p2 = table.BaseTable.Name;
            // Used by WriteNextRow during GetData. Its length must equal the number of values in
            // each row.
            this.columnNames = columnNames;
        }

        /// <summary>
        /// Initializes a new instance of the SqlFileOutputGenerator class with the specified reader
        /// </summary>
        /// <param name="reader">Data reader that provides acces to previously retrieved data</param>
        public SqlFileOutputGenerator(IDataReader reader)
            : base(reader)
        {

        } 
        #endregion

        #region Properties

        /// <summary>
        /// Used to keep the table information for SqlFileOutputGenerator.
        /// </summary>
        public SqlTable Table
        {
            // Null unless set by the table constructor or by a caller. Most sections of the script
            // test it or read it.
            get;
            set;
        }
        #endregion

        private string p1;

        private string p2;

        private string[] columnNames;
        
        #region BaseOutputGenerator methods

        /// <summary>
        /// Generates output data
        /// </summary>
        public override void GenerateOutput(DataGeneratorProjectSettings projectSettings)
        {
            // Every option check in this method reads from this one shared options object.
            var options = GlobalOptions.Instance.ScriptOptions;

            // Get enumerators
            var enumerators = new List<System.Collections.IEnumerator>();
            // Creates one enumerator per generator, in generator order. Column i of each row
            // therefore comes from the i-th generator.
            if (m_generators != null)
            {
                foreach (var generator in m_generators)
                {
                    System.Collections.IEnumerator enumerator = generator.GetGeneratedData(-1);
                    enumerators.Add(enumerator);
                }
            }

            // Raise event for the first time only to prevent flooding form the UI thread
            if (ProgresssListener != null && Table != null &&
                Table.Name != OutputProgressEventArgs.CurrentTable)
            {
                // Progress is reported only when this table's name differs from
                // OutputProgressEventArgs.CurrentTable. Repeated calls for the same table
                // therefore don't raise the event again.
                ProgresssListener(this,
                    new OutputProgressEventArgs(
                        m_dataWriter.RowsWritten,
                        string.Format("{0}.{1}", Table.Owner, Table.Name),
                        Actions.Exporting));
            }
            // Fetch data
            bool allEnumeratorsEnded = false;
            var row = new List<object>();

            // With neither generators nor a reader there is nothing to write, so the method
            // returns before any header or GO is appended.
            if (enumerators.Count == 0 && m_reader == null)
            {
                return;
            }
            // The cast relies on the writer being a SqlFileDataWriter. The table and file
            // constructors set it that way.
            var outputGenerator = DataWriter as SqlFileDataWriter;

            if (ExportToOneFile)
            {
                // Points every table at the same file, for example ExportPath\AllTables.sql, so
                // each table's script lands in one combined script.
                outputGenerator.FileName = System.IO.Path.Combine(DbTableGenerator.ExportPath, m_exportToOneFileName + ".sql");
            }
            // The date format goes to the writer only when ApplyDateFormat is set; otherwise the
            // writer keeps its own setting.
            if (options.ApplyDateFormat)
            {
                ((SqlFileDataWriter)DataWriter).DateFormat = options.DateFormat;
            }
            // Guard: these options read Table.QualifiedName, Owner or Checks later on, so they are
            // refused when no table is known.
            if (Table == null)
            {
                if (options.IncludeHeader || options.DisableCheckConstraints || options.IncludeComments ||
                    options.IncludePrints)
                {
                    throw new
                        DataGeneratorException(
                        "You should set Table properties for SqlFileOutputGenerator if you used additional functionality like script header, include comments, disable constraints or include prints!");
                }
            }

            #region Script headers            

            // When appending to an existing script, an empty string is appended first to separate
            // this table's section from what precedes it.
            if (options.AppendToOriginalScript)
            {
                outputGenerator.AppendString(string.Empty);
            }
            if (options.IncludeHeader)
            {
                var header = new System.Text.StringBuilder();
                header.Append("/* ------------------------------------------------------------\n" +
                              "   Description:  Script for object(s)\n     Tables:\n");
                header.AppendFormat("          {0}\n", Table.QualifiedName);
                header.AppendFormat("   Database {0}.{1}\n\n", Table.Db.ServerName, Table.Db.Name);
                if (options.IncludeAuthor)
                {
                    header.AppendFormat("   Author:  {0}\n\n", options.Author);
                }
                if (options.IncludeDateTime)
                {
                    header.AppendFormat("   Date:    {0}\n\n", DateTime.Now);
                }
                if (options.IncludeLegal)
                {
                    header.AppendFormat("   Legal:   {0}\n\n", options.Legal);
                }
                header.Append(
                    "   ------------------------------------------------------------ */");
                // The header is built with \n and converted to Environment.NewLine so its line
                // breaks follow the platform's convention.
                outputGenerator.AppendString(header.ToString().Replace("\n", Environment.NewLine));
            }
            outputGenerator.AppendString(string.Empty);
            // IDENTITY_INSERT ON lets the INSERTs supply explicit identity values. It is switched
            // off by the matching block near the end, which tests the same three conditions.
            if (options.SetIdentityInsertOn && Table != null && Table.HasIdentity)
            {
                outputGenerator.AppendString(string.Format("SET IDENTITY_INSERT [{0}].[{1}] ON", Table.Owner, Table.Name));
                outputGenerator.AppendString(string.Empty);
            }

            // Disables triggers before the inserts. The banner comment is written only when
            // IncludeComments is also set.
            if (Table != null && Table.HasTriggers)
            {
                if (options.DisableInsertTriggers || options.DisableDeleteTriggers)
                {
                    if (Table != null && Table.HasTriggers)
                    {
                        if (options.DisableInsertTriggers || options.DisableDeleteTriggers)
                        {
                            if (options.IncludeComments)
                            {
                                outputGenerator.AppendString("-- =======================================================");
                                outputGenerator.AppendString(string.Format("-- Disable INSERT Triggers for Table: {0}",
                                    Table.QualifiedName));
                                outputGenerator.AppendString("-- =======================================================");
                            }
                        }
                    }
                    if (options.IncludePrints)
                    {
                        outputGenerator.AppendString(string.Format("Print 'Insert Triggers for Table: {0}'", Table.QualifiedName));
                        outputGenerator.AppendString("GO");
                    }
                    // A trigger is disabled when it fires on INSERT and insert disabling is on, or
                    // on DELETE and delete disabling is on. The enabling loop later uses the same
                    // test, so exactly these triggers are re-enabled.
                    foreach (SqlTrigger trigger in Table.Triggers)
                    {
                        if ((trigger.IsInsert && options.DisableInsertTriggers) ||
                            (trigger.IsDelete && options.DisableDeleteTriggers))
                        {
                            outputGenerator.AppendString(string.Format("DISABLE TRIGGER {0} ON {1};",
                                trigger.QualifiedName,
                                Table.QualifiedName));
                        }
                    }

                    // GO ends the batch so the DISABLE TRIGGER statements run before the inserts.
                    if (Table.HasTriggers)
                    {
                        outputGenerator.AppendString("GO");
                    }
                }
            }
            // Opens the transaction that the TRANSACTION HANDLING block after the inserts commits
            // or rolls back.
            if (options.IncludeTransactionHandling)
            {
                outputGenerator.AppendString("BEGIN TRAN ");
            }
            // Turns off checking of every check constraint on the table, so the generated rows are
            // inserted without them. The matching section after the inserts turns CHECK back on
            // for the same list.
            if (options.DisableCheckConstraints && Table.Checks.Count > 0)
            {
                if (options.IncludeComments)
                {
                    outputGenerator.AppendString("-- =======================================================");
                    outputGenerator.AppendString(string.Format("-- Check Constraint Nochecks's for Table: {0}",
                        Table.QualifiedName));
                    outputGenerator.AppendString("-- =======================================================");
                }
                if (options.IncludePrints)
                {
                    outputGenerator.AppendString(string.Format("Print 'Check Constraint Nochecks''s for Table: {0}'",
                        Table.QualifiedName));
                }
                foreach (SqlCheckConstraint cconst in Table.Checks)
                {
                    outputGenerator.AppendString(string.Format("ALTER TABLE [{0}].[{1}] NOCHECK CONSTRAINT [{2}]", Table.Owner,
                        Table.Name, cconst.Name));
                }
                if (Table.Checks.Count > 0)
                {
                    outputGenerator.AppendString("GO");
                }
            }

            #endregion

            #region Inserting data
            // rowsLeftBeforeGO counts rows since the last GO. goWasAdded records whether the most
            // recent row ended a batch, which avoids a doubled GO after the loop.
            int rowsLeftBeforeGO = 0;
            bool goWasAdded = false;
            if (options.IncludeComments)
            {
                outputGenerator.AppendString("-- =======================================================");
                outputGenerator.AppendString(string.Format("-- Inserting script for Table: {0}", Table.QualifiedName));
                outputGenerator.AppendString("-- =======================================================");
            }
            if (options.IncludePrints)
            {
                // With QUOTED_IDENTIFIER OFF the double-quoted Print text is read as a string
                // literal. The setting is turned back ON right after.
                outputGenerator.AppendString("SET QUOTED_IDENTIFIER OFF");
                outputGenerator.AppendString(string.Format("Print \"Inserting Script for Table: {0}\"", Table.QualifiedName));
                outputGenerator.AppendString("SET QUOTED_IDENTIFIER ON");
            }

            // One buffer sized to the reader's field count is reused for every row.
            object[] reader = null;
            if (m_reader != null)
                reader = new object[m_reader.FieldCount];

            while (true)
            {
                // In reader mode, the loop stops when Read returns false. In generator mode, it
                // stops as soon as any non-null enumerator has no next item, so the number of rows
                // written equals the shortest generator's output.
                allEnumeratorsEnded = (m_reader != null ? !m_reader.Read() : enumerators.Any(enumerator => (enumerator != null) && !enumerator.MoveNext()));
                if (allEnumeratorsEnded) break;
                row.Clear();
                if (m_reader != null)
                {
                    m_reader.GetValues(reader);
                    row.AddRange(reader);
                }
                else
                    row.AddRange(enumerators.Select(enumerator => enumerator.Current));
                goWasAdded = false;
                // Each row goes to the data writer, which turns it into an INSERT statement in its
                // output.
                m_dataWriter.WriteNextRow(row.ToArray());
                // A BatchSize of zero or less means no GO is written between rows.
                if (!(options.BatchSize > 0)) continue;
                rowsLeftBeforeGO++;
                // Example with BatchSize 100 and 250 rows: GO follows rows 100 and 200. The
                // remaining 50 rows get their GO from the check after the loop.
                if (rowsLeftBeforeGO >= options.BatchSize)
                {
                    rowsLeftBeforeGO = 0;
                    outputGenerator.AppendString("GO");
                    goWasAdded = true;
                }
            }
            // Adds the closing GO unless the last row already ended a batch. With zero rows
            // goWasAdded stays false, so exactly one GO is written.
            if (!goWasAdded)
            {
                outputGenerator.AppendString("GO");
            }
            #endregion

            #region Download
            // Re-enables the same check constraints that were set to NOCHECK before the inserts.
            if (options.DisableCheckConstraints && Table.Checks.Count > 0)
            {
                if (options.IncludeComments)
                {
                    outputGenerator.AppendString("-- =======================================================");
                    outputGenerator.AppendString(string.Format("-- Check Constraint Checks's for Table: {0}",
                        Table.QualifiedName));
                    outputGenerator.AppendString("-- =======================================================");
                }
                if (options.IncludePrints)
                {
                    outputGenerator.AppendString(string.Format("Print 'Check Constraint Checks''s for Table: {0}'",
                        Table.QualifiedName));
                }
                foreach (SqlCheckConstraint cconst in Table.Checks)
                {
                    outputGenerator.AppendString(string.Format("ALTER TABLE [{0}].[{1}] CHECK CONSTRAINT [{2}]", Table.Owner,
                       Table.Name, cconst.Name));
                }
                if (Table.Checks.Count > 0)
                {
                    outputGenerator.AppendString("GO");
                }
            }
            // Re-enables the triggers disabled earlier. Unlike the disable section, these banner
            // lines are written whether or not IncludeComments is set.
            if (Table != null && Table.HasTriggers)
            {
                if (options.DisableInsertTriggers || options.DisableDeleteTriggers)
                {
                    if (options != null &&
                        (options.DisableInsertTriggers || options.DisableDeleteTriggers))
                    {
                        outputGenerator.AppendString("-- =======================================================");
                        outputGenerator.AppendString(string.Format("-- Enable Triggers for Table: {0}",
                            Table.QualifiedName));
                        outputGenerator.AppendString("-- =======================================================");
                    }
                    if (options.IncludePrints)
                    {
                        outputGenerator.AppendString(string.Format("Print 'Enabling triggers for Table: {0}'", Table.QualifiedName));
                        outputGenerator.AppendString("GO");
                    }
                    foreach (SqlTrigger trigger in Table.Triggers)
                    {
                        if ((trigger.IsInsert && options.DisableInsertTriggers) ||
                            (trigger.IsDelete && options.DisableDeleteTriggers))
                        {
                            outputGenerator.AppendString(string.Format("ENABLE TRIGGER {0} ON {1};",
                                trigger.QualifiedName,
                                Table.QualifiedName));
                        }
                    }
                    if (Table.HasTriggers)
                    {
                        outputGenerator.AppendString("GO");
                    }
                }
            }
            // If the last batch raised an error or no transaction is open, any open transaction is
            // rolled back and NOEXEC is set ON, so the following statements are compiled but not
            // run. Otherwise the open transaction is committed. NOEXEC is then switched off again.
            if (options.IncludeTransactionHandling)
            {
                outputGenerator.AppendString("-- TRANSACTION HANDLING");
                outputGenerator.AppendString("IF @@ERROR<>0 OR @@TRANCOUNT=0 BEGIN IF @@TRANCOUNT>0 ROLLBACK SET NOEXEC ON END");
                outputGenerator.AppendString("GO");
                outputGenerator.AppendString("IF @@TRANCOUNT>0");
                outputGenerator.AppendString("\tCOMMIT");
                outputGenerator.AppendString("");
                outputGenerator.AppendString("SET NOEXEC OFF");
                outputGenerator.AppendString("GO");
            }
            // Mirrors the IDENTITY_INSERT ON block under the same three conditions, so ON and OFF
            // are always written as a pair.
            if (options.SetIdentityInsertOn && Table != null && Table.HasIdentity)
            {
                outputGenerator.AppendString(string.Empty);
                outputGenerator.AppendString(string.Format("SET IDENTITY_INSERT [{0}].[{1}] OFF", Table.Owner, Table.Name));
            }
            #endregion

            // Called last, once every section has been appended to the writer.
            outputGenerator.FlushBuffer();
        }
        #endregion

        /// <summary>
        /// Builds the complete script as a string from preview data instead of writing it. Unlike
        /// GenerateOutput, it has no reader path and raises no progress event. It honours
        /// NoBatching, and it writes IDENTITY_INSERT whenever the option is on, without checking
        /// HasIdentity.
        /// </summary>
        internal string GetData()
        {
            var options = GlobalOptions.Instance.ScriptOptions;

            // With no script options there is nothing to build, so an empty string is returned.
            if (options == null)
            {
                return "";
            }

            var result = new System.Text.StringBuilder();
            // PreviewData.Transfer supplies the enumerators, one per generator, from which the
            // rows are taken.
            var enumerators = PreviewData.Transfer(m_generators);
            // Fetch data
            bool allEnumeratorsEnded = false;
            var row = new List<object>();

            // No enumerators means no rows, so the method returns an empty string before writing
            // any header.
            if (enumerators.Count == 0)
            {
                return string.Empty;
            }

            if (Table == null)
            {
                if (options.IncludeHeader || options.DisableCheckConstraints || options.IncludeComments ||
                    options.IncludePrints)
                {
                    throw new
                        DataGeneratorException(
                        "You should set Table properties for SqlFileOutputGenerator if you used additional functionality like script header, include comments, disable constraints or include prints!");
                }
            }

            #region Script headers          

            if (options.IncludeHeader)
            {
                var header = new System.Text.StringBuilder();
                header.Append("/* ------------------------------------------------------------\n" +
                              "   Description:  Script for object(s)\n     Tables:\n");
                header.AppendFormat("          {0}\n", Table.QualifiedName);
                header.AppendFormat("     Database {0}.{1}\n\n", Table.Db.ServerName, Table.Db.Name);
                if (options.IncludeAuthor)
                {
                    header.AppendFormat("   Author:  {0}\n\n", options.Author);
                }
                if (options.IncludeDateTime)
                {
                    header.AppendFormat("   Date:    {0}\n\n", DateTime.Now);
                }
                if (options.IncludeLegal)
                {
                    header.AppendFormat("   Legal:   {0}\n\n", options.Legal);
                }
                header.Append(
                    "   ------------------------------------------------------------ */");
                // AppendLine adds one more line break after the converted header block.
                result.AppendLine(header.ToString().Replace("\n", Environment.NewLine));

            }
            result.AppendLine(string.Empty);
            // Only the option is tested here, so the ON/OFF pair is written even for tables
            // without an identity column.
            if (options.SetIdentityInsertOn)
            {
                result.AppendLine(string.Format("SET IDENTITY_INSERT [{0}].[{1}] ON", Table.Owner, Table.Name));
                result.AppendLine(string.Empty);
            }
            if (Table != null && Table.HasTriggers)
            {
                if (options.DisableInsertTriggers || options.DisableDeleteTriggers)
                {
                    if (Table != null && Table.HasTriggers)
                    {
                        if (options.DisableInsertTriggers || options.DisableDeleteTriggers)
                        {
                            // In this preview the disable banner is written without checking
                            // IncludeComments.
                            result.AppendLine("-- =======================================================");
                            result.AppendLine(string.Format("-- Disable INSERT Triggers for Table: {0}",
                                Table.QualifiedName));
                            result.AppendLine("-- =======================================================");
                        }
                    }
                    if (options.IncludePrints)
                    {
                        result.AppendLine(string.Format("Print 'Insert Triggers for Table: {0}'", Table.QualifiedName));
                        result.AppendLine("GO");
                    }
                    foreach (SqlTrigger trigger in Table.Triggers)
                    {
                        if ((trigger.IsInsert && options.DisableInsertTriggers) ||
                            (trigger.IsDelete && options.DisableDeleteTriggers))
                        {
                            result.AppendLine(string.Format("DISABLE TRIGGER {0} ON {1};",
                                trigger.QualifiedName,
                                Table.QualifiedName));
                        }
                    }
                    if (Table.HasTriggers)
                    {
                        result.AppendLine("GO");
                    }
                }
            }
            if (options.IncludeTransactionHandling)
            {
                result.AppendLine("BEGIN TRAN ");
            }
            if (options.DisableCheckConstraints && Table.Checks.Count > 0)
            {
                if (options.IncludeComments)
                {
                    result.AppendLine("-- =======================================================");
                    result.AppendLine(string.Format("-- Check Constraint Nochecks's for Table: {0}",
                        Table.QualifiedName));
                    result.AppendLine("-- =======================================================");
                }
                if (options.IncludePrints)
                {
                    result.AppendLine(string.Format("Print 'Check Constraint Nochecks''s for Table: {0}'",
                        Table.QualifiedName));
                }
                foreach (SqlCheckConstraint cconst in Table.Checks)
                {
                    result.AppendLine(string.Format("ALTER TABLE [{0}].[{1}] NOCHECK CONSTRAINT [{2}]", Table.Owner,
                        Table.Name, cconst.Name));
                }
                if (Table.Checks.Count > 0)
                {
                    result.AppendLine("GO");
                }
            }

            #endregion

            #region Inserting data
            int rowsLeftBeforeGO = 0;
            bool goWasAdded = false;
            if (options.IncludeComments)
            {
                result.AppendLine("-- =======================================================");
                result.AppendLine(string.Format("-- Inserting script for Table: {0}", Table.QualifiedName));
                result.AppendLine("-- =======================================================");
            }
            if (options.IncludePrints)
            {
                // Single quotes are used here, so unlike GenerateOutput no QUOTED_IDENTIFIER
                // switching is needed.
                result.AppendLine(string.Format("Print 'Inserting script for Table: {0}'", Table.QualifiedName));
            }

            while (true)
            {
                // Stops at the first non-null enumerator that runs out, so the preview has as many
                // rows as the shortest generator.
                allEnumeratorsEnded =
                    enumerators.Any(enumerator => (enumerator != null) && !enumerator.MoveNext());
                if (allEnumeratorsEnded) break;
                row.Clear();
                row.AddRange(enumerators.Select(enumerator => enumerator.Current));
                goWasAdded = false;
                // Uses this class's own WriteNextRow rather than the data writer, so the INSERT
                // text goes into the returned string.
                result.AppendLine(WriteNextRow(row.ToArray()));
                // Either NoBatching or a BatchSize of zero or less keeps GO lines out of the
                // middle of the inserts.
                if (options.NoBatching || !(options.BatchSize > 0)) continue;
                rowsLeftBeforeGO++;
                if (rowsLeftBeforeGO >= options.BatchSize)
                {
                    rowsLeftBeforeGO = 0;
                    result.AppendLine("GO");
                    goWasAdded = true;
                }
            }
            // Same rule as in GenerateOutput: one GO after the rows unless the last row already
            // wrote one, including when no rows were produced.
            if (!goWasAdded)
            {
                result.AppendLine("GO");
            }
            #endregion

            #region Download Data
            if (options.DisableCheckConstraints && Table.Checks.Count > 0)
            {
                if (options.IncludeComments)
                {
                    result.AppendLine("-- =======================================================");
                    result.AppendLine(string.Format("-- Check Constraint Checks's for Table: {0}",
                        Table.QualifiedName));
                    result.AppendLine("-- =======================================================");
                }
                if (options.IncludePrints)
                {
                    result.AppendLine(string.Format("Print 'Check Constraint Checks''s for Table: {0}'",
                        Table.QualifiedName));
                }
                foreach (SqlCheckConstraint cconst in Table.Checks)
                {
                    result.AppendLine(string.Format("ALTER TABLE [{0}].[{1}] CHECK CONSTRAINT [{2}]", Table.Owner,
                       Table.Name, cconst.Name));
                }
                if (Table.Checks.Count > 0)
                {
                    result.AppendLine("GO");
                }
            }
            if (Table != null && Table.HasTriggers)
            {
                if (options.DisableInsertTriggers || options.DisableDeleteTriggers)
                {
                    // options was already dereferenced above, so this null test cannot change the
                    // outcome; the banner depends only on the trigger flags.
                    if (options != null &&
                        (options.DisableInsertTriggers || options.DisableDeleteTriggers))
                    {
                        result.AppendLine("-- =======================================================");
                        result.AppendLine(string.Format("-- Enable Triggers for Table: {0}",
                            Table.QualifiedName));
                        result.AppendLine("-- =======================================================");
                    }
                    if (options.IncludePrints)
                    {
                        result.AppendLine(string.Format("Print 'Enabling triggers for Table: {0}'", Table.QualifiedName));
                        result.AppendLine("GO");
                    }
                    foreach (SqlTrigger trigger in Table.Triggers)
                    {
                        if ((trigger.IsInsert && options.DisableInsertTriggers) ||
                            (trigger.IsDelete && options.DisableDeleteTriggers))
                        {
                            result.AppendLine(string.Format("ENABLE TRIGGER {0} ON {1};",
                                trigger.QualifiedName,
                                Table.QualifiedName));
                        }
                    }
                    if (Table.HasTriggers)
                    {
                        result.AppendLine("GO");
                    }
                }
            }
            if (options.IncludeTransactionHandling)
            {
                result.AppendLine("-- TRANSACTION HANDLING");
                result.AppendLine("IF @@ERROR<>0 OR @@TRANCOUNT=0 BEGIN IF @@TRANCOUNT>0 ROLLBACK SET NOEXEC ON END");
                result.AppendLine("GO");
                result.AppendLine("IF @@TRANCOUNT>0");
                result.AppendLine("\tCOMMIT");
                result.AppendLine("");
                result.AppendLine("SET NOEXEC OFF");
                result.AppendLine("GO");
            }
            // Closes the IDENTITY_INSERT opened near the top under the same single option check.
            if (options.SetIdentityInsertOn)
            {
                result.AppendLine(string.Empty);
                result.AppendLine(string.Format("SET IDENTITY_INSERT [{0}].[{1}] OFF", Table.Owner, Table.Name));
            }
            #endregion

            return result.ToString();
        }

        /// <summary>
        /// Writes single data row from set of fields values.
        /// </summary>
        /// <param name="row">Fields' values.</param>
        /// <returns>Insert data query.</returns>
        private String WriteNextRow(object[] row)
        {
            // Builds one INSERT statement from Table.Owner, Table.Name and columnNames, with one
            // formatted value per column.
            var sql = new System.Text.StringBuilder();
            string schema = Table.Owner;
            string tableName = Table.Name;
            // Refuses to build a statement without a table text or without any columns. This also
            // keeps the columnNames.Length - 1 index below from becoming -1.
            if (string.IsNullOrEmpty(Table.ToString()) || columnNames.Length == 0)
            {
                throw new NullReferenceException(Resources.NULL_NAMES);
            }
            // Each value is paired with a column by position, so the counts must match exactly.
            if (row.Length != columnNames.Length)
            {
                throw new ArgumentException(Resources.COLUMNS_OBJECTS_MISMATCH);
            }
            sql.Append("INSERT INTO ");
            sql.Append("[" + schema + "].[" + tableName + "]");
            sql.Append('(');
            // Writes every column but the last followed by a comma, then the last one alone.
            // Example: columns Id and Name with row 1, "Ann" give INSERT INTO
            // [dbo].[People]([Id],[Name]) VALUES (1,N'Ann'). With one column the loop runs zero
            // times.
            for (int i = 0; i != columnNames.Length - 1; i++)
            {
                sql.Append(String.Format("[{0}]", columnNames[i]));
                sql.Append(',');
            }
            sql.Append(String.Format("[{0}]", columnNames[columnNames.Length - 1]));
            sql.Append(')');

            sql.Append(" VALUES (");

            for (int i = 0; i < row.Length; i++)
            {
                object field = row[i];
                // Uses the global DateFormat whether or not ApplyDateFormat is set. A null format
                // makes FormatFieldValue use invariant-culture date text.
                sql.Append(SqlFormatStrings.FormatFieldValue(field, GlobalOptions.Instance.ScriptOptions.DateFormat));
                if (i != row.Length - 1)
                {
                    sql.Append(",");
                }
            }
            sql.Append(')');
            return sql.ToString();
        }

    }
}
