/*
 * Connects the generator to a SQL Server database or to a SQL script source, loads the tables into
 * the shared GenerateCommon state, applies saved project settings and command-line switches to
 * them, and binds the result to the main grid. StartProgressForm opens a modal progress dialog
 * whose work event runs EstablishConnection. That method builds the connection, probes it with
 * ConnectToDb, calls LoadTables and then marshals BindCatalogToTreeview onto the UI thread.
 * LoadTables also has console branches, where the include, exclude and other switch values held by
 * GenerateProcessor decide which tables are checked and how they generate. State is shared through
 * singletons such as GenerateCommon, GlobalOptions, Core.Catalog and MainForm. The progress fields
 * cpi and m_generateProject must be set by StartProgressForm before EstablishConnection or
 * ConnectToDb report through them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Common.Cli;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Scripting;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.Other;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.ProjectManagement;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Enums;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.ManualForeignKey;
using SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.Query;
using SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.Table;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.Console;
using SelsaRen.Generate.Core.Objects;
using SelsaRen.Generate.ViewModel.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using MetroMessage = SelsaRen.Common.UI.Forms.MetroMessage;

namespace SelsaRen.Generate.ViewModel
{
    /// <summary>
    /// Singleton-style manager: each construction replaces the shared instance. Per-connection
    /// state (database name, progress objects, snapshot of old grid rows) lives in instance fields
    /// that persist across reconnects.
    /// </summary>
    public class ConnectionManager
    {
        /// <summary>
        /// Signature of BindCatalogToTreeview, so that method can be passed to Control.Invoke
        /// together with the catalog rows.
        /// </summary>
        public delegate void BindDelegate(List<CatalogObject> catalog);

        private GenerateProcessor lists = new GenerateProcessor();
        /// <summary>
        /// Progress information.
        /// </summary>
        private SelsaRen.Generate.UI.LoadingProgressInfo2 cpi;
        /// <summary>
        /// Connected database name, for the last connection.
        /// </summary>
        private string m_databaseName = string.Empty;

        /// <summary>
        /// Delegate that binds the loaded catalog to the grid on the main thread.
        /// </summary>
        private BindDelegate m_bindDelegat;
        /// <summary>
        /// Project used for progress reporting.
        /// </summary>
        private GenerateProject m_generateProject;
        /// <summary>
        /// Previously loaded grid rows, used to restore table selection when the connection is edited.
        /// </summary>
        private List<CatalogObject> m_oldTables = new List<CatalogObject>();
        /// <summary>
        /// Represents database options.
        /// </summary>
        private DatabaseOptions m_dbOptions = GlobalOptions.Instance.DatabaseOptions;
        /// <summary>
        /// Progress bar form instance.
        /// </summary>
        private ProgressForm m_progressBarFormForLoading;
        /// <summary>
        /// Instance of this class.
        /// </summary>
        private static ConnectionManager s_instance;

        /// <summary>
        /// Treeview wrapper control
        /// </summary>
        private TreeViewViewModel treeview;

        /// <summary>
        /// Creates ConnectionManager instance
        /// </summary>
        public ConnectionManager()
        {
            // Each new instance becomes the one returned by Instance, replacing any earlier one.
            s_instance = this;
            if (!GenerateProcessor.IsConsole)
            {
                // The tree view wrapper is built only for the GUI; in console mode the field stays
                // null.
                treeview = new TreeViewViewModel();
            }

        }

        /// <summary>
        /// Connection string.
        /// </summary>
        public string ConnectionString
        {
            // For a database source, EstablishConnection rewrites this with the rebuilt builder
            // string, including any project username and password. After a connect it therefore
            // holds the effective string.
            get;
            set;
        }

        /// <summary>
        /// Returns ConnectionManager singleton instance.
        /// </summary>
        public static ConnectionManager Instance
        {
            // When no instance exists yet, the constructor stores the new object in s_instance, so
            // later calls return that same object.
            get { return s_instance ?? (new ConnectionManager()); }
        }

        /// <summary>
        /// Returns TRUE if connection is established succesfully.
        /// </summary>
        public bool IsConnected
        {
            // Set false on each failing path after the activation check in EstablishConnection,
            // and true only after the catalog is bound. StartProgressForm reads it once the
            // progress dialog closes.
            get; set;
        }

        /// <summary>
        /// Returns TRUE if stop button pressed.
        /// </summary>
        public bool IsStopPressed
        {
            // Set true by StartProgressForm when loading did not connect, and false when it
            // returns success.
            private set; get;
        }


        #region Methods
        /// <summary>
        /// Establish connection.
        /// </summary>
        public void EstablishConnection(object sender, EventArgs e)
        {
            // Runs as the progress dialog's work handler. When the activation check refuses the
            // connection, only the edition notice in the else branch is shown.
            if (ActivationHelper.IsConnectionAllowed(AxConnectToDbGenerateDx.Instance.AxConnectToDb))
            {
                // cpi must already exist here; StartProgressForm creates it before showing the
                // dialog that invokes this method.
                cpi.StartStep(0);
                cpi.ProgressUpdate.SetProgress(0);
                // The local copy decides both where the database name comes from and which
                // connection type is built below.
                bool useScriptSource = m_dbOptions.UseScriptSource;
                if (!useScriptSource)
                {
                    // For a database source, the name comes from the connection control and is
                    // stored in both the field and GenerateCommon. For a script source, the
                    // current GenerateCommon name is used, and LoadTables later replaces it with
                    // the script's first database name.
                    m_databaseName = GenerateCommon.Instance.DatabaseName = AxConnectToDbGenerateDx.DbName;
                }
                else
                {
                    m_databaseName = GenerateCommon.Instance.DatabaseName;
                }

                string loadingDatabase = string.Format(GuiStrings.CONNECTING_TO_DATABASE, m_databaseName);
                /// Start connection
                m_generateProject.StageStart(ProgressStage.Connecting, loadingDatabase, -1);

                // Either a QueryConnection over the script's scripter or a SqlDbConnection over a
                // SqlConnection. LoadTables reads SqlConnectionObj or Scripter from it, depending
                // on the same option.
                IConnection connection;
                if (useScriptSource)
                {
                    // A missing script file stops the connect before anything is loaded. The error
                    // goes to the progress dialog, the connection is marked dirty so the next
                    // StartProgressForm call tries again, and progress is cancelled.
                    if (!File.Exists(GlobalOptions.Instance.DatabaseOptions.ScriptSourcePath))
                    {
                        cpi.ProgressUpdate.ReportError(GuiStrings.SQL_SCRIPT_INVALID_PATH);
                        ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionDirty = true;
                        GenerateCommon.Instance.Project.CancelProgress();
                        IsConnected = false;
                        return;
                    }

                    // The script path is turned into a scripter by
                    // DataGeneratorProject.GetScriptor, and the result is cast to IScripting.
                    connection = new QueryConnection((IScripting)DataGeneratorProject.GetScriptor(GlobalOptions.Instance.DatabaseOptions.ScriptSourcePath));
                }
                else
                {
                    // Non-empty project credentials replace the user ID and password in the
                    // builder; empty ones leave the original string's values. For example, a
                    // string with User ID=a and a project username b ends up with User ID=b.
                    var conStr = new SqlConnectionStringBuilder(ConnectionString);
                    if (!string.IsNullOrEmpty(ProjectOptions.Username))
                    {
                        conStr.UserID = ProjectOptions.Username;
                    }
                    if (!string.IsNullOrEmpty(ProjectOptions.Password))
                    {
                        conStr.Password = ProjectOptions.Password;
                    }

                    // The rebuilt string is stored back, so ConnectionString and the new
                    // SqlConnection carry the same credentials.
                    ConnectionString = conStr.ToString();
                    connection = new SqlDbConnection(new SqlConnection(ConnectionString));
                }

                // Only database sources are probed. On success, ConnectToDb has also set the
                // database and server names from its check and started the loading stage with the
                // table count.
                if (!useScriptSource && !ConnectToDb(connection.SqlConnectionObj))
                {
                    IsConnected = false;
                    return;
                }

                /// Load database
                LoadTables(connection);

                // If LoadTables leaves GenerateCommon.Instance.Tables empty, the connect ends with
                // an info message, a dirty connection and cancelled progress.
                if (GenerateCommon.Instance.Tables.Count.Equals(0))
                {
                    MetroMessage.Info(MainForm.Instance,
                        string.Format(GuiStrings.THE_DATABASE_IS_EMPTY, m_databaseName));
                    ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionDirty = true;
                    GenerateCommon.Instance.Project.CancelProgress();
                    IsConnected = false;
                    return;
                }

                m_bindDelegat = BindCatalogToTreeview;

                // Control.Invoke runs the binding on the main form's UI thread and waits for it.
                // The grid work is therefore finished before user-defined generators load and
                // IsConnected turns true.
                MainForm.Instance.Invoke(new BindDelegate(BindCatalogToTreeview), Core.Catalog.Instance.Objects);

                // User-defined generators are read from UserDefinedGenerators.xml under the
                // configured default folder each time a connection succeeds.
                UserDefinedHelper.DefaultPath = Path.Combine(GenerateCommon.Instance.UserDefinedDefaultPath, "UserDefinedGenerators.xml");
                UserDefinedHelper.Load();
                IsConnected = true;
            }
            else
            {
                // Connections refused by the activation check end here, with a notice dialog of
                // fixed width 470 instead of loading.
                var commEditionNotice = new CommunityEditionNoticeForm();
                commEditionNotice.NoticeContent(SelsaRen.Activation.ActivationVersion.Community.ToString(), GuiStrings.NoticeContentEditionConnect);
                commEditionNotice.Width = 470;
                commEditionNotice.ShowDialog();
            }
        }

        /// <summary>
        /// Loads tables from database or data source script.
        /// </summary>
        public Catalog LoadTables(IConnection connection)
        {
            // In edit mode the current grid rows are snapshotted first, skipping group rows.
            // BindCatalogToTreeview later uses this snapshot to restore each table's check state
            // by table name after the reload.
            if (GenerateCommon.Instance.ConnectionFormType == ConnectionFormType.Edit)
            {
                m_oldTables.Clear();
                for (int i = 0; i < MainForm.Instance.Grid.GridView.RowCount; i++)
                {
                    if (!MainForm.Instance.Grid.GridView.IsGroupRow(i))
                    {
                        var row = MainForm.Instance.Grid.GridView.GetRow(i) as CatalogObject;
                        m_oldTables.Add(row);
                    }
                }
            }
            bool useScriptSource = GlobalOptions.Instance.DatabaseOptions.UseScriptSource;
            GenerateCommon gc = GenerateCommon.Instance;
            // Previous table, data and incorrect-column state are cleared, so values from an
            // earlier connection are not mixed into the new load.
            gc.Table = null;
            gc.Data = null;
            Core.HelperMethods.ExceptionHelper.IncorrectColumns = null;
            // For a database source the scripter reads the live database. Console mode uses
            // GenerateProcessor.SetScripter, and the GUI uses this class's SetScripter, which also
            // feeds the progress dialog. For a script source the connection already carries its
            // scripter.
            IScripting scripter;
            if (!useScriptSource)
            {
                var sqlConnection = connection.SqlConnectionObj;
                scripter = GenerateProcessor.IsConsole ? GenerateProcessor.SetScripter(sqlConnection) : SetScripter(sqlConnection);
            }
            else
            {
                scripter = connection.Scripter;
            }
            // The cast requires the scripter to be a Scripting instance. Both scripter and
            // connection become global DataGeneratorProject state, which the import calls below
            // read.
            DataGeneratorProject.Scripter = (Scripting)scripter;
            DataGeneratorProject.Connection = connection;

            // Stays empty unless a project is loaded with neither include nor exclude applied. It
            // is the source of saved per-table settings for the project branch after the CLI
            // block.
            List<Table> tables = new List<Table>();

            if (GenerateCommon.Instance.IsProject)
            {
                if ((!GenerateProcessor.IncludeApplied) && (!GenerateProcessor.ExcludeApplied))
                { tables = GenerateProject.SerProject.Db.Tables; }
            }

            if (!useScriptSource)
            {
                // Data is imported through the scripter for a database source, or parsed straight
                // from the script file for a script source.
                gc.Data = DataGeneratorProject.ImportFromScripting(scripter, connection);
            }
            else
            {
                gc.Data = DataGeneratorProject.GetDataFromScript(GlobalOptions.Instance.DatabaseOptions.ScriptSourcePath);
            }
            // Order matters: edge tables are dropped and phone and surname generators are adjusted
            // before the table list is published to GenerateCommon and ForeignKeyHelper. Both
            // therefore see the same filtered, corrected tables.
            RemoveEdgeTables();
            CorrectColumnGens(gc.Data.Tables);
            gc.Tables = ForeignKeyHelper.Tables = gc.Data.Tables;
            // The first database reported by the scripter names the data set; for a script source
            // it also becomes the displayed database name.
            gc.Data.DatabaseName = DataGeneratorProject.Scripter.Databases[0].Name;
            if (useScriptSource)
            {
                m_databaseName = GenerateCommon.Instance.DatabaseName = DataGeneratorProject.Scripter.Databases[0].Name;
            }

            // In console mode the server name comes from the command-line options; in the GUI it
            // comes from the connection control.
            gc.Data.ServerName = GenerateProcessor.IsConsole ? ProjectOptions.ServerName : AxConnectToDbGenerateDx.Instance.ServerName;

            // The sorted list is built from the full table list. The fill-empty filter below
            // removes the same entries from both Data.Tables and Data.SortedTables, so the two
            // stay aligned.
            gc.Data.SortedTables = gc.Data.getSortedList();
            if (gc.Data.Tables.Count > 0)
            {
                // With the console fill-empty switch or the fill-empty-tables option, each table
                // the scripter reports with RowCount above zero is removed by qualified name. For
                // example, dbo.Orders with 15 rows is dropped, and dbo.Log with 0 rows stays.
                if (GenerateProcessor.FillEmptyTablesOnly || GlobalOptions.Instance.DatabaseOptions.FillEmptyTables)
                {
                    foreach (SqlTable sqlTable in scripter.Tables)
                    {
                        if (gc.Data.Tables.Any(t => t.BaseTable.QualifiedName == sqlTable.QualifiedName)
                            && sqlTable.RowCount > 0)
                        {
                            // Where builds a new list, so Data.Tables receives a new instance
                            // while gc.Tables still refers to the list assigned above.
                            gc.Data.Tables = gc.Data.Tables.Where(t => t.BaseTable.QualifiedName != sqlTable.QualifiedName).ToList();
                            gc.Data.SortedTables = gc.Data.SortedTables.Where(t => t.BaseTable.QualifiedName != sqlTable.QualifiedName).ToList();
                        }
                    }
                }
            }

            #region CLI block

            // The CLI block runs only in console mode without a project file, and within that only
            // when include was given. Its failures surface as CliException carrying an exit code.
            if (GenerateProcessor.IsConsole)
            {
                /* For the same project file included and excluded items should not be selected  */
                if (!GenerateCommon.Instance.IsProject)
                {
                    if (GenerateProcessor.IncludeApplied)
                    {
                        // incArray and excArray hold the names given to the include and exclude
                        // switches. They are compared with each table's ToString() below.
                        string[] incArray = GenerateProcessor.incArray;
                        string[] excArray = GenerateProcessor.excArray;
                        string[] resultArray = null;
                        int incCount = 0;

                        // /include only
                        if (GenerateProcessor.IncludeApplied && incArray.Length > 0)
                        {
                            // /include + /exclude
                            if (GenerateProcessor.ExcludeApplied)
                            {
                                if (excArray.Length > 0)
                                {
                                    // Except returns the included names that are not in the
                                    // exclude list, with duplicates removed. For include {A,B,C}
                                    // and exclude {B}, the result is {A,C}.
                                    resultArray = incArray.Except(excArray).ToArray();
                                }
                                else
                                {
                                    // An exclude switch that produced no names is rejected with
                                    // exit code 2.
                                    throw new CliException(2, "Wrong value or non-existing table under /exclude switch");
                                }
                            }
                            else
                            {
                                resultArray = incArray;
                            }
                        }
                        // /exclude without /include
                        else if (GenerateProcessor.ExcludeApplied == true)
                        {
                            throw new CliException(2, "/exclude switch cannot be used without proper /include switch");
                        }

                        // With the include-dependent switch, the resolved names are replaced by
                        // the list that DependencyChecker.CliDependencyHelper returns for them.
                        if (GenerateProcessor.IncludeDependentApplied)
                        {
                            resultArray = DependencyChecker.CliDependencyHelper(resultArray.ToList());
                        }

                        try
                        {
                            // Each table is unchecked first, then checked again if its ToString()
                            // equals one of the names exactly, with case mattering. A matched
                            // table takes the null, clear-data, row-count, unique and shuffle
                            // settings from the switches and options.
                            if (GenerateProcessor.IncludeApplied && resultArray.Length > 0)
                            {
                                foreach (Table table in gc.Tables)
                                {
                                    table.Checked = false;
                                    foreach (string str in resultArray)
                                    {
                                        if (table.ToString().Equals(str))
                                        {

                                            incCount++;
                                            table.Checked = true;
                                            table.AllowNull = GenerateProcessor.AllowNullApplied;
                                            if (GenerateProcessor.AllowNullApplied)
                                            {
                                                table.PercentageOfNull = GenerateProcessor.AllowNull;
                                            }
                                           
                                            table.ClearData = GenerateProcessor.ClearData;
                                            table.CountRows = GenerateProcessor.TotalRows;
                                            table.Unique = GlobalOptions.Instance.DatabaseOptions.Unique;
                                            table.Shuffle = GlobalOptions.Instance.DatabaseOptions.Shuffle;

                                            // Column generators are refreshed from the table's new
                                            // settings. Nullability is the base column's, except
                                            // for types whose statement contains both xml and
                                            // content, which are passed as not nullable.
                                            // Uniqueness is passed for unique or primary-key
                                            // columns.
                                            foreach (Column column in table.Generator.Columns)
                                            {
                                                bool isXmlNullable = column.BaseColumn.TypeStatement.ToLower().Contains("xml") && column.BaseColumn.TypeStatement.ToLower().Contains("content"); // Text types should not be checked for is nullable. It's always false.
                                                column.Generator.SetValuesFromParent(column.Generator, table, column.BaseColumn.IsNullable && !isXmlNullable, column.IsUnique || column.BaseColumn.InPrimaryKey);
                                            }
                                        }
                                    }
                                }
                                // No name matched any table, so the run stops with exit code 100.
                                if (incCount == 0)
                                {
                                    throw new CliException(100, "Wrong value or non-existing table under /include switch");
                                }
                            }
                            else
                            {
                                // Reached when include is set but resolved to no names. An empty
                                // include list gives code 100, and an exclude that removed every
                                // name gives code 2. The last branch checks every table with the
                                // switch settings instead.
                                if (GenerateProcessor.IncludeApplied && incArray.Length == 0)
                                {
                                    throw new CliException(100, "Wrong value or non-existing table under /include switch");
                                }
                                else if (GenerateProcessor.ExcludeApplied && resultArray.Length == 0)
                                {
                                    throw new CliException(2, "All included tables has been excluded");
                                }
                                else if (GenerateProcessor.ExcludeApplied)
                                {
                                    throw new CliException(2, "/exclude switch cannot be used without proper /include switch");
                                }
                                else if (GenerateCommon.Instance.IsProject == false)
                                {
                                    // Every table is checked and given the switch settings, and
                                    // its column generators are refreshed the same way as for
                                    // matched tables.
                                    foreach (var table in gc.Tables)
                                    {
                                        table.Checked = true;
                                        table.AllowNull = GenerateProcessor.AllowNullApplied;
                                        if (GenerateProcessor.AllowNullApplied)
                                        {
                                            table.PercentageOfNull = GenerateProcessor.AllowNull;
                                        }
                                        table.PercentageOfNull = GenerateProcessor.AllowNull;
                                        table.ClearData = GenerateProcessor.ClearData;
                                        table.CountRows = GenerateProcessor.TotalRows;
                                        table.Unique = GlobalOptions.Instance.DatabaseOptions.Unique;
                                        table.Shuffle = GlobalOptions.Instance.DatabaseOptions.Shuffle;

                                        foreach (Column column in table.Generator.Columns)
                                        {
                                            bool isXmlNullable = column.BaseColumn.TypeStatement.ToLower().Contains("xml") && column.BaseColumn.TypeStatement.ToLower().Contains("content"); // Text types should not be checked for is nullable. It's always false.
                                            column.Generator.SetValuesFromParent(column.Generator, table, column.BaseColumn.IsNullable && !isXmlNullable, column.IsUnique || column.BaseColumn.InPrimaryKey);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exc) when (!(exc is CliException))
                        {
                            // CliExceptions pass through unchanged because of the filter. Any
                            // other exception from the try is rethrown as a CliException with code
                            // 1 and the original message.
                            throw new CliException(1, exc.Message);
                        }
                    }
                }
            }

            #endregion
            if (gc.Tables.Count > 0)
            {
                // cli logic for project
                if ((GenerateCommon.Instance.IsProject) && (GenerateProcessor.IncludeApplied == false) && (GenerateProcessor.ExcludeApplied == false))
                {
                    // Each loaded table is matched to a saved project table by base name. Tables
                    // not found in the project keep the settings they were loaded with.
                    for (int index = 0; index < gc.Tables.Count;)
                    {
                        Table table = null;
                        try
                        {
                            // First throws when nothing matches; the empty catch turns that into
                            // table staying null.
                            table = tables.First(tbl => tbl.Generator.TableName == gc.Tables[index].BaseTable.Name);
                        }
                        catch
                        {
                            // table is not part of the project
                        }
                        if (table != null)
                        {
                            // A table is checked if either ignore-selection setting is on, or if
                            // it was checked in the saved project.
                            gc.Tables[index].Checked = GenerateProcessor.IgnoreProjectObjectSelection || GlobalOptions.Instance.DatabaseOptions.IgnoreProjectObjectSelection || table.Checked;
                            gc.Tables[index].Generator.GenerationCountType = table.Generator.GenerationCountType;
                            // The saved generation time is a string parsed by TimeSpan.Parse; for
                            // example, 00:01:30 becomes 90 seconds.
                            gc.Tables[index].Generator.CountTime = TimeSpan.Parse(table.Generator.GenerationTime);
                            gc.Tables[index].InvalidData = table.InvalidData;
                            gc.Tables[index].Loop = table.Loop;
                            gc.Tables[index].Seed = table.Seed;
                            // A switch overrides the project value only when it was applied. With
                            // allow-null, AllowNull becomes true and the percentage comes from the
                            // switch; otherwise both come from the project. Row count uses
                            // TotalRows when applied. Clear-data, shuffle and unique take true
                            // from their switch and otherwise fall back to the project value.
                            gc.Tables[index].AllowNull = GenerateProcessor.AllowNullApplied ? GenerateProcessor.AllowNullApplied : table.AllowNull;
                            gc.Tables[index].PercentageOfNull = GenerateProcessor.AllowNullApplied ? GenerateProcessor.AllowNull : table.PercentageOfNull;
                            gc.Tables[index].ClearData = GenerateProcessor.ClearData ? GenerateProcessor.ClearData : table.ClearData;
                            gc.Tables[index].CountRows = GenerateProcessor.RowCountApplied ? GenerateProcessor.TotalRows : table.CountRows;
                            gc.Tables[index].Shuffle = GenerateProcessor.ShuffleApplied ? GenerateProcessor.ShuffleApplied : table.Shuffle;
                            gc.Tables[index].Unique = GenerateProcessor.UniqueApplied ? GenerateProcessor.UniqueApplied : table.Unique;
                            // Columns are paired with the project's columns by position, not by
                            // name. An index the project does not have throws
                            // ArgumentOutOfRangeException. That only logs a warning with the
                            // column name, so the loaded defaults stay for that column.
                            for (int i = 0; i < gc.Tables[index].Generator.Columns.Count; i++)
                            {
                                // Placeholder name for the warning, used when even the loaded
                                // table's column cannot be read at this index.
                                string cgCol = "<Column>";
                                try
                                {
                                    cgCol = gc.Tables[index].BaseTable.Columns[i].Name;
                                    // A manual foreign key generator from the project replaces the
                                    // loaded generator and its type, and is then prepared by
                                    // AdditionalChecks.
                                    if (table.Generator.Columns[i].BaseGenerator is ManualForeignKeyGenerator)
                                    {
                                        gc.Tables[index].Generator.Columns[i].BaseGenerator = table.Generator.Columns[i].BaseGenerator;
                                        gc.Tables[index].Generator.Columns[i].GeneratorType = table.Generator.Columns[i].GeneratorType;
                                        AdditionalChecks(gc.Tables[index].Generator.Columns[i], table.Generator.Columns[i]);
                                    }
                                    else if (!(gc.Tables[index].Generator.Columns[i].BaseGenerator is ForeignKeyGenerator))
                                    {
                                        // The loaded column has no automatic foreign key generator
                                        // here. The project's generator is taken over unless it is
                                        // a foreign key generator with a null FK. In either case
                                        // AdditionalChecks prepares the current generator.
                                        if (!(table.Generator.Columns[i].BaseGenerator is ForeignKeyGenerator)
                                            || ((table.Generator.Columns[i].BaseGenerator as ForeignKeyGenerator).FK != null))
                                        {
                                            gc.Tables[index].Generator.Columns[i].BaseGenerator = table.Generator.Columns[i].BaseGenerator;
                                            gc.Tables[index].Generator.Columns[i].GeneratorType = table.Generator.Columns[i].GeneratorType;
                                        }
                                        AdditionalChecks(gc.Tables[index].Generator.Columns[i], table.Generator.Columns[i]);
                                    }
                                    else
                                    {
                                        // The loaded column keeps its automatic foreign key
                                        // generator. Seed, loop and shuffle come from the project;
                                        // the null settings come from the switch when applied, and
                                        // otherwise from the project.
                                        ForeignKeyGenerator fkGen = table.Generator.Columns[i].BaseGenerator as ForeignKeyGenerator;
                                        (gc.Tables[index].Generator.Columns[i].BaseGenerator as ForeignKeyGenerator).Seed = fkGen.Seed;
                                        (gc.Tables[index].Generator.Columns[i].BaseGenerator as ForeignKeyGenerator).Loop = fkGen.Loop;
                                        (gc.Tables[index].Generator.Columns[i].BaseGenerator as ForeignKeyGenerator).Shuffle = fkGen.Shuffle;
                                        (gc.Tables[index].Generator.Columns[i].BaseGenerator as ForeignKeyGenerator).NullsEnabled =
                                            GenerateProcessor.AllowNullApplied ? GenerateProcessor.AllowNullApplied : fkGen.NullsEnabled;
                                        (gc.Tables[index].Generator.Columns[i].BaseGenerator as ForeignKeyGenerator).Nulls = GenerateProcessor.AllowNullApplied ?
                                                    GenerateProcessor.AllowNull : fkGen.Nulls;
                                    }
                                }
                                catch (ArgumentOutOfRangeException)
                                {
                                    Logger.Warning("Column: {0} not found, default settings will be applied.", cgCol);
                                }
                                catch (Exception exc)
                                {
                                    // Any other failure for a column is logged, and the loop moves
                                    // on to the next column.
                                    Logger.Exception(exc);
                                }
                            }
                        }
                        // The index advances at the end of the body, including for tables not
                        // found in the project.
                        index++;
                    }

                }

                // cli logic for project file + /exclude
                if ((GenerateCommon.Instance.IsProject) && (GenerateProcessor.IncludeApplied == false) && (GenerateProcessor.ExcludeApplied == true))
                {
                    // Project file plus exclude: tables named in the exclude switch are unchecked.
                    // The others take the project's check state and settings, with switches
                    // overriding as in the project branch above.
                    string[] exArray = GenerateProcessor.excArray;

                    if (exArray.Length > 0)
                    {
                        for (int i = 0; i < gc.Tables.Count; i++)
                        {
                            // Looked up by base name; null when the table is not in the saved
                            // project.
                            Table projTable = GenerateProject.SerProject.Db.Tables.FirstOrDefault(tbl => tbl.Generator.TableName == gc.Tables[i].BaseTable.Name);
                            // The inner loop runs once per exclude name. A non-matching name
                            // reapplies the project settings, and a matching name unchecks the
                            // table and breaks. For exclude {dbo.A, dbo.B} and table dbo.B, the
                            // first pass applies settings and the second unchecks it.
                            foreach (string str in exArray)
                            {
                                if (!gc.Tables[i].ToString().Equals(str))
                                {
                                    if (projTable == null)
                                    {
                                        // A table missing from the project is skipped for this
                                        // name and keeps its loaded settings.
                                        continue;
                                    }
                                    gc.Tables[i].Checked = projTable.Checked;
                                }
                                else
                                {
                                    gc.Tables[i].Checked = false;
                                    break;
                                }
                                gc.Tables[i].Generator.GenerationCountType = projTable.Generator.GenerationCountType;
                                gc.Tables[i].Generator.CountTime = TimeSpan.Parse(projTable.Generator.GenerationTime);
                                gc.Tables[i].InvalidData = projTable.InvalidData;
                                gc.Tables[i].Loop = projTable.Loop;
                                gc.Tables[i].Seed = projTable.Seed;
                                gc.Tables[i].AllowNull = GenerateProcessor.AllowNullApplied ? GenerateProcessor.AllowNullApplied : projTable.AllowNull;
                                gc.Tables[i].PercentageOfNull = GenerateProcessor.AllowNullApplied ? GenerateProcessor.AllowNull : projTable.PercentageOfNull;
                                foreach (Column column in gc.Tables[i].Generator.Columns)
                                {
                                    bool isXmlNullable = column.BaseColumn.TypeStatement.ToLower().Contains("xml") && column.BaseColumn.TypeStatement.ToLower().Contains("content"); // Text types should not be checked for is nullable. It's always false.
                                    column.Generator.SetValuesFromParent(column.Generator, gc.Tables[i], column.BaseColumn.IsNullable && !isXmlNullable, column.IsUnique || column.BaseColumn.InPrimaryKey);
                                }
                                gc.Tables[i].ClearData = GenerateProcessor.ClearData ? GenerateProcessor.ClearData : projTable.ClearData;
                                gc.Tables[i].CountRows = GenerateProcessor.RowCountApplied ? GenerateProcessor.TotalRows : projTable.CountRows;
                                gc.Tables[i].Shuffle = GenerateProcessor.ShuffleApplied ? GenerateProcessor.ShuffleApplied : projTable.Shuffle;
                                gc.Tables[i].Unique = GenerateProcessor.UniqueApplied ? GenerateProcessor.UniqueApplied : projTable.Unique;
                            }
                        }
                    }
                    else
                    {
                        // A project combined with an empty exclude list is rejected with exit code
                        // 2.
                        throw new CliException(2, "Wrong value or non-existing table under /exclude switch");
                    }

                }

                // cli logic for incompatible switches (--include+--projectfile)
                if (GenerateCommon.Instance.IsProject == true && GenerateProcessor.IncludeApplied == true)
                {
                    // A project file cannot be combined with include. This check sits inside the
                    // table-count check, after the project branches above.
                    throw new CliException(2, "Cannot use project file and include switch");
                }

                // cli logic for --exclude
                if (!GenerateCommon.Instance.IsProject && !GenerateProcessor.IncludeApplied && GenerateProcessor.ExcludeApplied == true)
                {
                    // Exclude without project or include: listed tables are unchecked and break
                    // out before any settings are applied. Every other table is checked and given
                    // the error-handling, count or time, null and clear-data switches.
                    string[] exArray = GenerateProcessor.excArray;

                    if (exArray.Length > 0)
                    {
                        for (int i = 0; i < gc.Tables.Count; i++)
                        {
                            foreach (string str in exArray)
                            {
                                if (!gc.Tables[i].ToString().Equals(str))
                                {
                                    gc.Tables[i].Checked = true;
                                }
                                else
                                {
                                    gc.Tables[i].Checked = false;
                                    break;
                                }

                                if (GenerateProcessor.ErrorHandlingApplied == true)
                                {
                                    // The error-handling value is compared case-insensitively.
                                    // Skip and stop map to the two InvalidData texts, and any
                                    // other value leaves InvalidData unchanged.
                                    if (GenerateProcessor.ErrorHandling.Equals("skip", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        gc.Tables[i].InvalidData = "Skip row";
                                    }
                                    if (GenerateProcessor.ErrorHandling.Equals("stop", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        gc.Tables[i].InvalidData = "Stop generating";
                                    }
                                }
                                // With a row-count switch, generation is by count using TotalRows.
                                // Otherwise it is by time, with ExecutionTime read as seconds; for
                                // example, 120 gives two minutes.
                                if (GenerateProcessor.RowCountApplied == true)
                                {
                                    gc.Tables[i].Generator.GenerationCountType = DataGenerator.Generators.DbTableGenerator.TableGenerationCountType.GENERATE_BY_COUNT;
                                    gc.Tables[i].CountRows = GenerateProcessor.TotalRows;
                                }
                                else
                                {
                                    TimeSpan ts = TimeSpan.FromSeconds(GenerateProcessor.ExecutionTime);
                                    gc.Tables[i].Generator.GenerationCountType = DataGenerator.Generators.DbTableGenerator.TableGenerationCountType.GENERATE_BY_TIME;
                                    gc.Tables[i].Generator.CountTime = ts;
                                }
                                if (GenerateProcessor.AllowNullApplied == true)
                                {
                                    gc.Tables[i].AllowNull = GenerateProcessor.AllowNullApplied;
                                    gc.Tables[i].PercentageOfNull = GenerateProcessor.AllowNull;
                                    foreach (Column column in gc.Tables[i].Generator.Columns)
                                    {
                                        bool isXmlNullable = column.BaseColumn.TypeStatement.ToLower().Contains("xml") && column.BaseColumn.TypeStatement.ToLower().Contains("content"); // Text types should not be checked for is nullable. It's always false.
                                        column.Generator.SetValuesFromParent(column.Generator, gc.Tables[i], column.BaseColumn.IsNullable && !isXmlNullable, column.IsUnique || column.BaseColumn.InPrimaryKey);
                                    }
                                }
                                else if (!GenerateCommon.Instance.IsProject)
                                {
                                    // Without the allow-null switch, tables outside a project have
                                    // nulls turned off.
                                    gc.Tables[i].AllowNull = false;
                                }
                                gc.Tables[i].ClearData = GenerateProcessor.ClearData;
                            }
                        }
                    }
                    else
                    {
                        throw new CliException(2, "Wrong value or non-existing table under /exclude switch");
                    }
                }
                // cli logic for shared parameters for all tables when switches don't have values
                if ((GenerateProcessor.IsConsole) && (GenerateCommon.Instance.IsProject == false) && (GenerateProcessor.IncludeApplied == false))
                {
                    // Console runs without a project or include apply these shared settings to
                    // every table. This includes tables the exclude branch just unchecked, since
                    // Checked is not consulted here.
                    for (int i = 0; i < gc.Tables.Count; i++)
                    {
                        if (GenerateProcessor.ErrorHandlingApplied == true)
                        {
                            if (GenerateProcessor.ErrorHandling.Equals("skip", StringComparison.InvariantCultureIgnoreCase))
                            {
                                gc.Tables[i].InvalidData = "Skip row";
                            }
                            if (GenerateProcessor.ErrorHandling.Equals("stop", StringComparison.InvariantCultureIgnoreCase))
                            {
                                gc.Tables[i].InvalidData = "Stop generating";
                            }
                        }


                        if (GenerateProcessor.RowCountApplied == true)
                        {
                            gc.Tables[i].Generator.GenerationCountType = DataGenerator.Generators.DbTableGenerator.TableGenerationCountType.GENERATE_BY_COUNT;
                            gc.Tables[i].CountRows = GenerateProcessor.TotalRows;
                        }
                        else
                        {
                            TimeSpan ts = TimeSpan.FromSeconds(GenerateProcessor.ExecutionTime);
                            gc.Tables[i].Generator.GenerationCountType = DataGenerator.Generators.DbTableGenerator.TableGenerationCountType.GENERATE_BY_TIME;
                            gc.Tables[i].Generator.CountTime = ts;
                        }
                        // Unique is set from the switch for every table. Either the null switch or
                        // the unique switch triggers a refresh of every column generator.
                        gc.Tables[i].Unique = GenerateProcessor.UniqueApplied;
                        if (GenerateProcessor.AllowNullApplied == true || GenerateProcessor.UniqueApplied)
                        {
                            gc.Tables[i].AllowNull = GenerateProcessor.AllowNullApplied;
                            gc.Tables[i].PercentageOfNull = GenerateProcessor.AllowNull;
                            foreach (Column column in gc.Tables[i].Generator.Columns)
                            {
                                bool isXmlNullable = column.BaseColumn.TypeStatement.ToLower().Contains("xml") && column.BaseColumn.TypeStatement.ToLower().Contains("content"); // Text types should not be checked for is nullable. It's always false.
                                column.Generator.SetValuesFromParent(column.Generator, gc.Tables[i], column.BaseColumn.IsNullable && !isXmlNullable, column.IsUnique || column.BaseColumn.InPrimaryKey);
                            }
                        }
                        else if (!GenerateCommon.Instance.IsProject)
                        {
                            gc.Tables[i].AllowNull = false;
                        }
                        gc.Tables[i].ClearData = GenerateProcessor.ClearData;
                    }
                }
                // The first column of the first table becomes the selected column; the enclosing
                // count check guarantees a first table exists.
                gc.SelectedColumn = gc.Tables[0].Generator.Columns[0];
                // Catalog rows, warnings and the empty-table list are rebuilt from scratch for the
                // new tables.
                Core.Catalog.Instance.Objects.Clear();
                WarningsManager.Instance.WarningsCollection.Clear();
                GenerateCommon.Instance.EmptyTables.Clear();
                foreach (var table in gc.Tables)
                {
                    // Tables whose base table reports zero rows are collected for the fill-empty
                    // view that BindCatalogToTreeview uses.
                    if (table.BaseTable.RowCount == 0)
                    {
                        GenerateCommon.Instance.EmptyTables.Add(table);
                    }
                    // A column without a BaseColumn takes the one from the column at a running
                    // index. That index advances only when such a column is met.
                    int currentIndex = 0;
                    foreach (var column in table.Generator.Columns)
                    {
                        if (column.BaseColumn == null)
                        {
                            column.BaseColumn = table.Generator.Columns[currentIndex++].BaseColumn;
                        }
                        // Catalog rows (one per column, carrying the table, keys, generator and
                        // constraint details shown in the grid) and progress updates are produced
                        // only in the GUI.
                        if (!GenerateProcessor.IsConsole)
                        {
                            m_generateProject.UpdateProgress(String.Format(GuiStrings.READING_TABLES_FROM_DATABASE, m_databaseName));

                            Core.Catalog.Instance.Objects.Add(new CatalogObject
                            {
                                Table = table,
                                Column = column,
                                ColumnName = column.BaseColumn.Name,
                                TableName = table.ToString(),
                                DatabaseName = m_databaseName,
                                DataType = FormatMainForm.GetDataType(column),
                                Keys = FormatMainForm.GetKeys(table, column),
                                Generator = FormatMainForm.GetGeneratorName(column),
                                Identity = column.BaseColumn.IsIdentity,
                                Unique = column.IsUnique,
                                AllowNull = column.BaseColumn.IsNullable,
                                CheckConstraints = FormatMainForm.ColumnHasChecks(table, column),
                                InsertTriggers = FormatMainForm.ColumnHasTriggers(table),
                                Defaults = FormatMainForm.ColumnHasDefaults(table)
                            });
                        }

                        // Column validation runs in both GUI and console mode and fills the
                        // warnings collection cleared above.
                        WarningsManager.Instance.Violation.ValidateColumns(table, column);
                    }
                }
                // The shared catalog instance is returned, with its objects just rebuilt.
                return Core.Catalog.Instance;

            }
            else
            {
                // With no tables, a fresh empty Catalog is returned, and the shared catalog,
                // warnings and selected column are left as they were.
                return new Catalog();
            }
        }

        /// <summary>
        /// Use database scripter instead of database connection.
        /// </summary>
        public Scripting SetScripter(SqlConnection connection)
        {
            // The progress handler is attached only for Init and Reload and removed before
            // returning. Later reloads of this scripter therefore do not report into this
            // manager's progress.
            var scripter = new Scripting();
            scripter.OnIncrementProgress += ScripterOnIncrementProgress;
            scripter.Init((SqlConnection)connection);
            // Load options are cleared first. Then only the tables, default, based, edge and node
            // object classes are enabled, before Reload reads the database with them.
            scripter.FormatProvider.Options.Load.UncheckAll();
            scripter.FormatProvider.Options.Load[SqlObjClass.Tables] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Default] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Based] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Edge] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Node] = true;
            scripter.Reload();
            scripter.OnIncrementProgress -= ScripterOnIncrementProgress;
            return scripter;
        }

        /// <summary>
        /// Start show progress form and load database.
        /// </summary>
        public bool StartProgressForm(bool isProject = false)
        {
            // Work happens only when the connection is dirty; otherwise the method returns true
            // straight away and clears IsStopPressed.
            if (ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionDirty)
            {
                // The assignment copies the global script-source option into m_dbOptions and tests
                // it. Only database sources disable preview and validate the connection fields;
                // invalid fields return false without opening the dialog.
                if (!(m_dbOptions.UseScriptSource = GlobalOptions.Instance.DatabaseOptions.UseScriptSource))
                {
                    MainForm.Instance.DisablePreview(true);
                    if (!ConnectionFormDx.Instance.ConnectToDbGenerate.CheckCorrectness())
                    {
                        return false;
                    }
                }

                ConnectionFormDx.Instance.IsProjectPassNotSaved = false;
                // The project and a new progress info object are set before the dialog opens,
                // because EstablishConnection and ConnectToDb report through both.
                m_generateProject = ConnectionFormDx.Instance.ConnectToDbGenerate.Project;
                /// Progress bar 
                cpi = new SelsaRen.Generate.UI.LoadingProgressInfo2();
                // A project named lastproject, with showing the last opened project enabled, gets
                // a fixed step label instead of the formatted one.
                bool isLastProject = GlobalOptions.Instance.GeneralOptions.ShowLastOpenedProject
                    && GenerateProject.ProjectName != null
                    && GenerateProject.ProjectName.Equals("lastproject");
                string loadingProject = string.Format(GuiStrings.LOADING_PROJECT, GenerateProject.ProjectName);
                if (isLastProject)
                {
                    loadingProject = "Loading last saved project";
                }
                // The dialog shows a single step: the project label when loading a project,
                // otherwise the script or database name.
                if (isProject)
                {
                    cpi.Steps = new System.Collections.Generic.List<string> { loadingProject };
                }
                else
                {
                    string name;
                    string method;
                    if (GlobalOptions.Instance.DatabaseOptions.UseScriptSource)
                    {
                        // The script name is the file name with every occurrence of .sql removed;
                        // for example, orders.sql gives orders.
                        name = System.IO.Path.GetFileName(GlobalOptions.Instance.DatabaseOptions.ScriptSourcePath).Replace(".sql", "");
                        method = string.Format(GuiStrings.LOADING_SCRIPT, name);
                    }
                    else
                    {
                        name = AxConnectToDbGenerateDx.DbName;
                        method = string.Format(GuiStrings.LOADING_DATABASE,
                            name);
                    }
                    cpi.Steps = new System.Collections.Generic.List<string> { method };
                }
                // EstablishConnection runs as the dialog's work, and ShowDialog blocks until that
                // work ends.
                cpi.StartWorkInternal += EstablishConnection;
                m_progressBarFormForLoading = new ProgressForm(cpi, true);
                m_progressBarFormForLoading.ShowDialog(null);
                // A failed load drops the dialog reference, flags the stop and returns false.
                if (!IsConnected)
                {
                    m_progressBarFormForLoading = null;
                    IsStopPressed = true;
                    return false;
                }
                // After success the grid columns are best-fitted, and the warnings panel is
                // cleared when no catalog column carries a warning. The top group level is then
                // expanded.
                MainForm.Instance.Grid.GridView.OptionsView.ColumnAutoWidth = false;
                MainForm.Instance.Grid.GridView.BestFitColumns(true);
                if (!Core.Catalog.Instance.Objects.Any(x => x.Column.Warning != null))
                {
                    WarningsManager.Instance.Clear();
                }
                MainForm.Instance.Grid.GridView.ExpandGroupLevel(0);
            }
            IsStopPressed = false;
            return true;
        }

        /// <summary>
        /// Clears the grid selection when a project is loaded from SSMS.
        /// </summary>
        internal void LoadProjectFromSSMS(string table)
        {
            // The name from SSMS is stripped of [ and ] and compared case-insensitively with each
            // table's ToString(). Matching tables are checked, all others unchecked, and the
            // grid's ticks are synced from the data. For example, [dbo].[Orders] matches a table
            // shown as dbo.orders.
            MainForm.Instance.Grid.GridView.ClearSelection();
            GenerateCommon.Instance.Tables.ForEach(t => t.Checked = string.Equals(t.ToString(), table.Replace("[", "").Replace("]", ""), StringComparison.OrdinalIgnoreCase));
            MainForm.Instance.Grid.SyncCheckStateFromDataSource();
        }

        #endregion
       


        /// <summary>
        /// Check if column have generator assigned already, if yes then ignore that column.
        /// </summary>
        private bool CheckColumnForChange(Column col)
        {
            // A column keeps its generator when it has a foreign key generator, has no base
            // column, has native type exactly bit, or has a server-assigned value. The null check
            // must come before the type is read.
            const string BIT_STATEMENT = "bit";
            if (col.Generator is ForeignKeyGenerator) return false;
            if (col.BaseColumn == null) return false;
            if (col.BaseColumn.NativeTypeName.Equals(BIT_STATEMENT)) return false;
            if (FormatMainForm.IsServerAssigned(col)) return false;

            return true;
        }

        /// <summary>
        /// Selects the child rows of a group row if its table is checked.
        /// </summary>
        private void CheckChlidRows(int index)
        {
            // index is used both as the top-level group position in the grid and as the position
            // in GenerateCommon.Tables, so both must list tables in the same order. Each child row
            // of a checked table's group is selected.
            int groupRowHandle = MainForm.Instance.Grid.GridView.GetChildRowHandle(-1, index);
            if (GenerateCommon.Instance.Tables[index].Checked)
            {
                for (int i = 0; i < MainForm.Instance.Grid.GridView.GetChildRowCount(groupRowHandle); i++)
                {
                    int childRowHandle = MainForm.Instance.Grid.GridView.GetChildRowHandle(groupRowHandle, i);
                    MainForm.Instance.Grid.GridView.SelectRow(childRowHandle);
                }
            }
        }

        /// <summary>
        /// Connects to database to check how many tables database contains.
        /// </summary>
        private bool ConnectToDb(SqlConnection connection)
        {
            // The check returns a tuple of success flag, server name and database name. On success
            // the names overwrite the control, field and GenerateCommon values.
            var params2Check = ConnectionFormDx.Instance.ConnectToDbGenerate.CheckSQLConnection(connection);
            if (!params2Check.Item1)
            {
                cpi.ProgressUpdate.ReportError(GuiStrings.CONNECTION_ERROR);
                ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionDirty = true;
                return false;
            }
            AxConnectToDbGenerateDx.DbName = m_databaseName = GenerateCommon.Instance.DatabaseName = params2Check.Item3;
            AxConnectToDbGenerateDx.Instance.ServerName = params2Check.Item2;

            try
            {
                // The sys.tables count becomes the total for the loading progress stage.
                SqlCommand cmd = new SqlCommand("SELECT COUNT(*) from sys.tables", connection);
                cmd.CommandType = System.Data.CommandType.Text;
                connection.Open();
                // If Open returns without an open state, a warning naming the server is shown and
                // false is returned; the finally block still runs.
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    MetroMessage.Warning(ConnectionFormDx.Instance
                        , string.Format(string.Format(ResourceStrings.ConnectionFailedMsg),
                            ConnectionFormDx.Instance.ConnectToDbGenerate.ServerName), MessageBoxButtons.OK);
                    return false;
                }
                // COUNT(*) yields an int, so the direct cast matches the scalar's type.
                int result = (int)cmd.ExecuteScalar();
                string loadingDatabase = string.Format(GuiStrings.LOADING_DATABASE,
                    AxConnectToDbGenerateDx.Instance.AxConnectToDb.DatabaseName);
                m_generateProject.StageStart(ProgressStage.Loading, loadingDatabase, result);
            }
            catch (ThreadAbortException)
            {
                // An aborted worker thread cancels quietly, without an error message in the
                // dialog.
                ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionDirty = true;
                GenerateCommon.Instance.Project.CancelProgress();
                return false;
            }
            catch (Exception ex)
            {
                // Other errors are shown in the progress dialog only when it exists. The
                // connection is marked dirty so the next attempt reconnects.
                if (m_progressBarFormForLoading != null)
                {
                    cpi.ProgressUpdate.ReportError(ex.Message);
                }
                ConnectionFormDx.Instance.ConnectToDbGenerate.ConnectionDirty = true;
                GenerateCommon.Instance.Project.CancelProgress();
                return false;
            }
            finally
            {
                // The connection is closed on every path, including the early returns inside the
                // try.
                if (connection.State != System.Data.ConnectionState.Closed)
                    connection.Close();
            }
            return true;
        }

        /// <summary>
        /// Bind database catalog to treeview.
        /// </summary>
        private void BindCatalogToTreeview(List<CatalogObject> catalog)
        {
            // IsLoaded is false while the grid is rebuilt, and set true once selections are
            // restored.
            GenerateCommon gc = GenerateCommon.Instance;
            gc.IsLoaded = false;
            MainForm.Instance.Grid.RefreshDataSource();
            gc.IsFromSearch = false;
            // Count of top-level group rows, one per table, as CheckChlidRows expects.
            int count = MainForm.Instance.Grid.GridView.GetChildRowCount(-1);

            if (count > 0)
            {
                // For a project, all groups are expanded so SelectAll reaches every child row,
                // then collapsed back to the first level.
                if (GenerateCommon.Instance.IsProject)
                {
                    MainForm.Instance.Grid.GridView.ExpandAllGroups();
                    MainForm.Instance.Grid.GridView.SelectAll();
                    MainForm.Instance.Grid.GridView.CollapseGroupLevel(1);
                }
                else
                {
                    MainForm.Instance.Grid.GridView.CollapseGroupLevel(0);
                    for (int i = 0; i < count; i++)
                    {
                        // With fill-empty-tables on, tables without rows have their rows selected,
                        // and the main grid is switched to the empty-table list.
                        if (GlobalOptions.Instance.DatabaseOptions.FillEmptyTables)
                        {
                            if (GenerateCommon.Instance.Tables[i].BaseTable.RowCount == 0)
                            {
                                CheckChlidRows(i);
                                MainGrid.Instance.UpdateMainGridDataSource(GenerateCommon.Instance.EmptyTables);
                            }
                        }
                        else if (GenerateCommon.Instance.ConnectionFormType == ConnectionFormType.Edit)
                        {
                            // In edit mode, the check state saved in m_oldTables is restored by
                            // table name, and the grid row is selected or unselected to match. The
                            // ignore-selection option then selects every row instead.
                            var row = MainForm.Instance.Grid.GridView.GetRow(i) as CatalogObject;
                            if ((!MainForm.Instance.Grid.GridView.IsGroupRow(i)) && (row != null))
                            {
                                CatalogObject oldOb = m_oldTables.Find(c => c.TableName == row.TableName);
                                if (oldOb != null)
                                {
                                    Core.Catalog.Instance.Objects[i].Table.Checked = oldOb.Table.Checked;
                                    if (oldOb.Table.Checked)
                                    {
                                        MainForm.Instance.Grid.GridView.SelectRow(i);
                                    }
                                    else
                                    {
                                        MainForm.Instance.Grid.GridView.UnselectRow(i);
                                    }
                                }
                            }
                            if (GlobalOptions.Instance.DatabaseOptions.IgnoreProjectObjectSelection)
                            {
                                MainForm.Instance.Grid.GridView.ExpandAllGroups();
                                MainForm.Instance.Grid.GridView.SelectAll();
                                MainForm.Instance.Grid.GridView.CollapseGroupLevel(1);
                            }
                        }
                        else
                        {
                            // Otherwise the rows of every checked table are selected.
                            CheckChlidRows(i);
                        }
                    }
                }

            }
            gc.IsLoaded = true;
            // Any inherited database settings are cleared once binding is done.
            if (Core.Objects.Database.Instance.Inherit != null)
            {
                Core.Objects.Database.Instance.Inherit = null;
            }

            // Without a project, every table takes the database-level row count, null, clear-data,
            // invalid-data, loop, shuffle and unique settings, replacing per-table values set
            // during loading. With a project, those database settings are loaded from the
            // serialized project instead.
            if (!gc.IsProject)
            {
                foreach (Table table in gc.Tables)
                {
                    table.CountRows = Core.Objects.Database.Instance.RowCount;
                    table.AllowNull = Core.Objects.Database.Instance.AllowNull;
                    table.ClearData = Core.Objects.Database.Instance.ClearData;
                    table.InvalidData = Core.Objects.Database.Instance.InvalidData;
                    table.Loop = Core.Objects.Database.Instance.Loop;
                    table.PercentageOfNull = Core.Objects.Database.Instance.PercentageOfNull;
                    table.Shuffle = Core.Objects.Database.Instance.Shuffle;
                    table.Unique = Core.Objects.Database.Instance.Unique;
                }
            }
            else
            {
                Core.Objects.Database.Instance.SetValuesFromProject(GenerateProject.SerProject.Db);
            }

            // the ticks show the loaded tables' check state, not the rows of the database shown before
            MainForm.Instance.Grid.SyncCheckStateFromDataSource();
            MainForm.Instance.Grid.GridView.ExpandGroupLevel(0);
        }

        /// <summary>
        /// Correct Phone and Surname column generators.
        /// </summary>
        private void CorrectColumnGens(List<Table> tables)
        {
            // Phone columns are corrected first, then Surname columns. Each pass touches only
            // columns that CheckColumnForChange allows.
            CorrectPhoneColumnsGens(tables);
            CorrectSurnameColumnGens(tables);
        }

        /// <summary>
        /// Correct phone column generators. Phone number columns get the US phone number predefined generator.
        /// </summary>
        private void CorrectPhoneColumnsGens(List<Table> tables)
        {
            // Predefined generator type assigned to columns whose name looks like a phone number.
            const string PHONE_TYPE = "Phone number (US)";

            foreach (Table table in tables)
            {
                foreach (Column column in table.Generator.Columns)
                {
                    if (CheckColumnForChange(column))
                    {
                        string baseColumnName = column.BaseColumn.Name;
                        // Columns whose names contain a phone word and the word number get the
                        // predefined phone generator.
                        if (IsPhone(baseColumnName))
                        {
                            UpdateColumnGenerator(column, baseColumnName, PHONE_TYPE);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Correct surname column generators. Columns named Surname get the last name predefined generator.
        /// </summary>
        private void CorrectSurnameColumnGens(List<Table> tables)
        {
            const string SURNAME_COLUMN = "Surname";
            const string LAST_NAME_TYPE = "Last name";

            foreach (Table table in tables)
            {
                foreach (Column column in table.Generator.Columns)
                {
                    if (CheckColumnForChange(column))
                    {
                        string baseColumnName = column.BaseColumn.Name;
                        // Only the exact, case-sensitive name Surname qualifies; surname or
                        // LastSurname do not.
                        if (baseColumnName == SURNAME_COLUMN)
                        {
                            UpdateColumnGenerator(column, baseColumnName, LAST_NAME_TYPE);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find the progress panel control.
        /// </summary>
        private Control GetControl(Control.ControlCollection controls)
        {
            // Depth-first search that returns the first ProgressPanel found, either directly in
            // the collection or in a nested child, and null when none exists.
            foreach (Control control in controls)
            {
                if (control is DevExpress.XtraWaitForm.ProgressPanel)
                {
                    return control;
                }
                else if (control.Controls.Count > 0)
                {
                    var result = GetControl(control.Controls);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Check if string contains in certan column name.
        /// </summary>
        private bool InStrSafe(string exp, string match)
        {
            // A null or empty fragment never matches. Otherwise the test is a case-insensitive
            // substring check, and exp must not be null.
            if (string.IsNullOrEmpty(match))
            {
                return false;
            }

            return exp.ToLowerInvariant().Contains(match.ToLowerInvariant());
        }

        /// <summary>
        /// Return true if table is edge relation table, else return false.
        /// </summary>
        private bool IsEdgeTable(Table table)
        {
            // Only SQL Server 2017 tables carry the edge flag; any other table kind counts as not
            // an edge table.
            if (table.BaseTable is Sql2017Table sql2017Table)
            {
                return sql2017Table.IsEdge;
            }

            return false;
        }

        /// <summary>
        /// Check if column is phone column or not.
        /// </summary>
        private bool IsPhone(string colName)
        {
            // A name is a phone column when it contains any of the phone words and also number,
            // ignoring case. HomeNumber and CellPhoneNumber qualify; PhoneNo and Number alone do
            // not.
            var phoneTypes = new[] { "phone", "home", "cell", "car", "mobile" };
            var numberTypes = new[] { "number" };
            foreach (var pType in phoneTypes)
            {
                if (InStrSafe(colName, pType))
                {
                    if (numberTypes.Any(e => InStrSafe(colName, e)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Remove all edge tables from database generator.
        /// Edge tables are unsupported.
        /// </summary>
        private void RemoveEdgeTables()
        {
            DataGeneratorProject data = GenerateCommon.Instance.Data;

            // Edge tables are filtered out of GenerateCommon's data; the list is replaced rather
            // than edited in place.
            IEnumerable<Table> edgeTables =
                data.Tables.Where(table => IsEdgeTable(table));

            data.Tables = data.Tables.Except(edgeTables).ToList();
        }

        /// <summary>
        /// Update column generator if certan column have phone or surname type.
        /// </summary>
        private void UpdateColumnGenerator(Column col, string baseColumnName, string type)
        {
            var column = col;
            // The base column name is set to the given name while the factory builds the
            // generator, and restored afterwards. Both callers pass the column's own name.
            string oldColumnName = column.BaseColumn.Name;
            column.BaseColumn.Name = baseColumnName;
            var generatorType = DataGeneratorProject.GeneratorType.GT_PREDEFINED;
            column.GeneratorType = generatorType;

            try
            {
                // If the factory throws, the error is ignored and the assignment does not happen.
                // The cast below requires whatever generator the column then holds to implement
                // IPredefinedGenerator.
                column.Generator = GeneratorFactory.Instance.GetGenerator(column, generatorType);
            }
            catch
            {

            }
            IPredefinedGenerator gen = (IPredefinedGenerator)column.Generator;
            gen.Type = type;
            column.BaseColumn.Name = oldColumnName;
        }

        /// <summary>
        /// Report scripter progress.
        /// </summary>
        private void ScripterOnIncrementProgress(string text)
        {
            // The scripter's text is not used; each increment reports the same reading-tables
            // message with the database name.
            m_generateProject.UpdateProgress(String.Format(GuiStrings.READING_TABLES_FROM_DATABASE, m_databaseName));
        }

        /// <summary>
        /// Event handler for tree database change.
        /// </summary>
        private void TreeViewControl_RecordAdded(object sender, EventArgs e)
        {
            // Each call reports the fixed loading-tables message through the project's progress.
            m_generateProject.UpdateProgress(GuiStrings.LOADING_TABLES);
        }
        /// <summary>
        /// Prepares generators taken over from the project for generation.
        /// </summary>
        private void AdditionalChecks(Column column, Column sourceColumn)
        {

            // The generator is dispatched by the first interface it implements, in the order
            // below, so only one preparation runs.
            IGenerator gen = column.Generator;

            if (gen is ICSVGenerator)
            {
                CsvHelper.ReadyForGenerate(column, gen as ICSVGenerator);
            }
            else if (gen is IDirectoryGenerator)
            {
                DirectoryHelper.ReadyForGenerate(column, gen as BaseDirectoryGenerator);
            }
            else if (gen is IRegExpGenerator)
            {
                (column.BaseGenerator as IRegExpGenerator).RegexText =
                    (sourceColumn.BaseGenerator as IRegExpGenerator).RegExp;
                // The regular expression is copied from the project column's RegExp into the
                // loaded column's RegexText. The helper that prepares it runs only in the GUI.
                if (!GenerateProcessor.IsConsole)
                {
                    RegularExpressionHelper.ReadyForGenerate(column, column.Generator);
                }
            }
            else if (gen is IListGenerator)
            {
                ListHelper<object>.ReadyForGenerate(column, column.Generator as IListGenerator);
            }
            else if (gen is ITableGenerator)
            {
                // Table, query and manual foreign key generators are prepared by constructing
                // their editor control for the column; the instance is not kept.
                new AxFromTableDx(column);
            }
            else if (gen is IQueryGenerator)
            {
                new AxFromQueryDx(column);
            }
            else if (gen is ManualForeignKeyGenerator)
            {
                new AxManualForeignKeyGeneratorDx(column);
            }
        }
    }
}
