/*
 * Drives data generation straight into a live SQL Server database. Execute builds a connection
 * string from the project options, checks that the server answers, and optionally shows the action
 * plan and takes a backup. It then opens a modal progress form whose StartWorkInternal event runs
 * StartExecution, which calls GenerateOutput with that connection string. Execute, StartExecution
 * and UpdateProgress share instance state: realConStrings, LoadingProgress and the running
 * m_totalRows. They also share the GenerateCommon singleton, where the constructor places the pre-
 * and post-generation script lists that GetSteps and StartExecution later read.
 */
using SelsaRen.Common.Logging;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using static SelsaRen.DataGenerator.DataGeneratorProject;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators;
using SelsaRen.Generate.Core.ApplicationTelemetry.Sensors;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.UI;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using static SelsaRen.Common.UI.Forms.MetroMessage;
using GenerateCommon = SelsaRen.Generate.ViewModel.Common.GenerateCommon;
using StringResources = SelsaRen.Generate.Properties.GuiStrings;
using TelemetryStrings = SelsaRen.Generate.Properties.TelemetryStrings;

namespace SelsaRen.Generate.Core.Exporting
{
    public class ExecuteAgainstDatabase : IExecute
    {
        #region Public methods

        /// <summary>
        /// Field initializers run before this body, so m_clearingTables and m_totalRowsCount are
        /// computed from GenerateCommon first. The script lists are then fixed here, at
        /// construction, so script options changed after the instance exists are not seen by
        /// GetSteps or StartExecution.
        /// </summary>
        public ExecuteAgainstDatabase()
        {
            m_totalRows = 0;
            //Apply additional actions
            ApplyAdditionalScripts();
        }

        /// <summary>
        /// Get indicator if the application is currently generating data
        /// </summary>
        public static bool IsGeneratingData { get; set; }

        /// <summary>
        /// Start execution of the generation process
        /// </summary>        
        public void Execute()
        {
            // Kept in a field because StartExecution later hands the same string to
            // GenerateOutput. It is rebuilt on every call, including the retry that StartExecution
            // makes after a SqlException.
            realConStrings = GetConnectionString();

            SqlConnection sqlConnection = new SqlConnection(realConStrings);
            //if connection is avaliable
            var session = UI.Controls.AxConnectToDbGenerateDx.Instance.CheckSQLConnection(sqlConnection);
            if (!session.Item1)
            {
                // When the server can't be reached, the user gets a warning naming the database
                // and the data source, and no backup or generation is attempted.
                MetroMessage.Warning(MainForm.Instance,
                    string.Format(StringResources.CANNOT_ESTABLISH_CONNECTION_TO_DB_ON_SERVER,
                    sqlConnection.Database, sqlConnection.DataSource), MessageBoxButtons.OK);
            }
            else
            {
                //If action plan option is checked
                if (GlobalOptions.Instance.GeneralOptions.ShowActionPlan)
                {
                    //Show action plan form
                    ActionPlanFormDx actionPlan =
                    new ActionPlanFormDx(ViewModel.Common.GenerateCommon.Instance.Data.GetActionPlan(null));
                    //On OK
                    if (actionPlan.ShowDialog(MainForm.Instance) == DialogResult.OK)
                    {
                        // Both branches run the same sequence: backup, then generation. A No
                        // answer after a failed backup returns before the progress form is
                        // created.
                        if (!DoBackupWithQuestion(sqlConnection))
                        {
                            return;
                        }

                        DoGenerationInLoadingForm();
                    }
                    //On other result do nothing
                }
                else
                {
                    if (!DoBackupWithQuestion(sqlConnection))
                    {
                        return;
                    }

                    DoGenerationInLoadingForm();
                }
            }
        }

        /// <summary>
        /// On generation kill
        /// </summary>
        public void StopWork()
        {
            //Send a signal to cancel work
            LoadingProgress.CancelWork();
        }

        #endregion

        #region Private fields and properties

        /// <summary>
        /// Copies the script types and file names from AdditionalScriptService into the shared Data
        /// object, then builds each script list with at most one entry. A configured file script
        /// wins over the embedded one. For example, if the pre-generation file is set and not
        /// disabled, and the type is also Internal with embedded text, only the file name is added.
        /// The embedded text is used only when the file path is skipped and the type is Internal.
        /// </summary>
        private void ApplyAdditionalScripts()
        {
            //Get options from configuration
            GenerateCommon.Instance.Data.AdditionalPreScriptType = AdditionalScriptService.Instance.PreProcessingScriptType;
            GenerateCommon.Instance.Data.AdditionalPostScriptType = AdditionalScriptService.Instance.PostProcessingScriptType;
            GenerateCommon.Instance.Data.PreProcessingScriptFileName = AdditionalScriptService.Instance.PreGenerationScript;
            GenerateCommon.Instance.Data.PostProcessingScriptFileName = AdditionalScriptService.Instance.PostGenerationScript;

            // A new list replaces any earlier one, so scripts from a previous instance never pile
            // up.
            GenerateCommon.Instance.Data.BeforeScripts = new List<string>();
            //Add pre generation scripts
            if (!AdditionalScriptService.Instance.IsNotExecutingPreGenerationScript && !string.IsNullOrEmpty(AdditionalScriptService.Instance.PreGenerationScript))
            {
                GenerateCommon.Instance.Data.BeforeScripts.Add(AdditionalScriptService.Instance.PreGenerationScript);
            }
            //If Custom option is applied
            else if (GenerateCommon.Instance.Data.AdditionalPreScriptType == ScriptType.Internal && !string.IsNullOrEmpty(AdditionalScriptService.Instance.PreProcessingEmbeddedScript))
            {
                GenerateCommon.Instance.Data.BeforeScripts.Add(AdditionalScriptService.Instance.PreProcessingEmbeddedScript);
            }

            GenerateCommon.Instance.Data.AfterScripts = new List<string>();
            //Add post generation scripts
            if (!AdditionalScriptService.Instance.IsNotExecutingPostGenerationScript && !string.IsNullOrEmpty(AdditionalScriptService.Instance.PostGenerationScript))
            {
                GenerateCommon.Instance.Data.AfterScripts.Add(AdditionalScriptService.Instance.PostGenerationScript);
            }
            //If Custom option is applied
            else if (GenerateCommon.Instance.Data.AdditionalPostScriptType == ScriptType.Internal && !string.IsNullOrEmpty(AdditionalScriptService.Instance.PostProcessingEmbeddedScript))
            {
                GenerateCommon.Instance.Data.AfterScripts.Add(AdditionalScriptService.Instance.PostProcessingEmbeddedScript);
            }
        }
                
        /// <summary>
        /// Get clearing tables
        /// </summary>
        /// <returns>Count of tables that will last</returns>
        private static int ClearingTables()
        {
            return GenerateCommon.Instance.Tables.Select(t => t.ClearData).Count();
        }

        /// <summary>
        /// Returns true when backups are switched off or the backup succeeds. If the backup throws,
        /// the user is asked whether to go on anyway, and the method returns true only for Yes.
        /// </summary>
        private bool DoBackupWithQuestion(SqlConnection sqlConnection)
        {
            try
            {
                if (!GlobalOptions.Instance.DatabaseOptions.DoBackup)
                {
                    return true;
                }

                new ExecuteQuery().ExecuteBackup(sqlConnection);

            }
            catch (Exception e)
            {
                string message = string.Format(StringResources.BACKUP_FAILED, e.Message);

                return MetroMessage.Question(null, message, MessageBoxButtons.YesNo) == DialogResult.Yes;
            }

            return true;
        }
        private void DoGenerationInLoadingForm()
        {
            //Create loading form
            LoadingProgress = new LoadingProgressInfo2();
            LoadingProgress.Steps = GetSteps();
            // The progress form drives the work: once shown, it raises StartWorkInternal, which
            // reaches StartExecution through the subscription on the next line.
            ProgressBarFormForLoading = new ProgressForm(LoadingProgress, false);
            LoadingProgress.StartWorkInternal += StartExecution;

            // The static flag stays true only while the modal progress dialog is open, and it is
            // reset whatever the dialog returns.
            IsGeneratingData = true;

            //Activates advanced generation
            if (DialogResult.OK != ProgressBarFormForLoading.ShowDialog(MainForm.Instance))
            {
                ProgressBarFormForLoading = null;
            }

            IsGeneratingData = false;

            // The post-generation summary is shown only while m_hasCycles is false, and it reads
            // its data from GenerateCommon.Instance.Data.PostSummary.
            if (!m_hasCycles)
            {
                PostGenerationSummaryFormDx postSummaryForm = new PostGenerationSummaryFormDx();
                postSummaryForm.ShowDialog(GenerateCommon.Instance.Data.PostSummary);
            }
        }

        /// <summary>
        /// Get connection string with injected parameters
        /// </summary>
        /// <returns>
        /// ConnectionString connection string
        /// </returns>
        private string GetConnectionString()
        {
            // Starts from the connection string of the connect control and overrides only the
            // parts that depend on the sign-in method.
            SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(AxConnectToDbGenerateDx.Instance.ConnectionString);
            SqlAuthenticationMethod authentication = SqlAuthenticationMethod.NotSpecified;
            try { authentication = sqlConnectionStringBuilder.Authentication; }
            catch (NotImplementedException) { } // Mono's SqlClient has no Active Directory sign-in

            if (authentication == SqlAuthenticationMethod.ActiveDirectoryInteractive)
            {
                // For interactive directory sign-in, the server, database, login and timeout come
                // from the live session rather than the project options. Convert.ToInt32 throws if
                // the session timeout can't be converted.
                var session = AxConnectToDbGenerateDx.Instance.Session;

                sqlConnectionStringBuilder.DataSource = session.ServerName;
                sqlConnectionStringBuilder.InitialCatalog = session.DatabaseName;
                sqlConnectionStringBuilder.UserID = session.Login;
                sqlConnectionStringBuilder.ConnectTimeout = Convert.ToInt32(session.Timeout);
                sqlConnectionStringBuilder.Pooling = false;
                sqlConnectionStringBuilder.Authentication = SqlAuthenticationMethod.ActiveDirectoryInteractive;
            }
            else if (authentication == SqlAuthenticationMethod.ActiveDirectoryIntegrated)
            {
                sqlConnectionStringBuilder.DataSource = ProjectManagement.ProjectOptions.ServerName;
                sqlConnectionStringBuilder.InitialCatalog = ProjectManagement.ProjectOptions.Database;
            }
            else
            {
                // For every other method, the server, database, user name and password all come
                // from the project options.
                sqlConnectionStringBuilder.DataSource = ProjectManagement.ProjectOptions.ServerName;
                sqlConnectionStringBuilder.InitialCatalog = ProjectManagement.ProjectOptions.Database;
                sqlConnectionStringBuilder.Password = ProjectManagement.ProjectOptions.Password;
                sqlConnectionStringBuilder.UserID = ProjectManagement.ProjectOptions.Username;
            }

            return sqlConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Method for getting steps
        /// </summary>
        /// <returns>
        /// Steps for display on progress form
        /// </returns>
        private List<string> GetSteps()
        {
            //Get all steps from generator
            var steps = new List<string>();

            // The step labels follow the order of the work: pre-script, deleting, inserting,
            // post-script. Only inserting is always present. For example, with a pre-script, no
            // cleared tables and no post-script, the list is [pre-script, inserting].
            if (GenerateCommon.Instance.Data.BeforeScripts != null && GenerateCommon.Instance.Data.BeforeScripts.Count > 0)
            {
                steps.Add(StringResources.EXECUTING_PRE_PROCESSING_SCRIPT);
            }

            if (GenerateCommon.Instance.Tables.Any(t => t.ClearData))
            {
                steps.Add(StringResources.DELETING_DATA);
            }

            steps.Add(StringResources.INSERTING_DATA);

            if (GenerateCommon.Instance.Data.AfterScripts != null && GenerateCommon.Instance.Data.AfterScripts.Count > 0)
            {
                steps.Add(StringResources.EXECUTING_POST_PROCESSING_SCRIPT);
            }

            return steps;
        }

        /// <summary>
        /// Method for generation
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event Arguments</param>
        private void StartExecution(object sender, EventArgs e)
        {
            try
            {
                // Registers the exporting stage, sized by the number of tables in GenerateCommon.
                m_generateProject.StageStart(Enums.ProgressStage.Exporting, string.Format(StringResources.EXECUTING_THREE_DOTS) ,
                    GenerateCommon.Instance.Tables.Count);

                start = DateTime.Now;

                //Analyze steps
                if (GenerateCommon.Instance.Data.BeforeScripts != null && GenerateCommon.Instance.Data.BeforeScripts.Count > 0)
                {
                    LoadingProgress.StartStep(0);
                }
                else if (GenerateCommon.Instance.Tables.Any(t => t.ClearData))
                {
                    LoadingProgress.StartStep(GenerateCommon.Instance.Tables.Count);
                }

                LoadingProgress.StartStep(GenerateCommon.Instance.Tables.Count);

                // The listener is attached before GenerateOutput runs, so progress events from the
                // generator reach UpdateProgress.
                GenerateCommon.Instance.Data.progresssListener = new EventHandler<OutputProgressEventArgs>(UpdateProgress);

                // Must run before GenerateOutput so that generated-always columns are already
                // flagged as computed when rows are produced.
                ExcludeGenerateAlwaysColumns(GenerateCommon.Instance.Data.Tables);

                // The telemetry sensor is started before generation and finished with the row
                // total after it. On any exception it is never finished.
                var dataSensor = new DataGenerationFeatureSensor(TelemetryStrings.FeatureCategoryDataGeneration, TelemetryStrings.FeatureNameGenerators);
                dataSensor.SetData(GenerateCommon.Instance.Data.Tables);
                dataSensor.Start();
                //Generate to database
                m_totalRows += GenerateCommon.Instance.Data.GenerateOutput(realConStrings,
                    BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE);

                end = DateTime.Now;
                // m_totalRows uses +=, so on the same instance it sums the rows from every
                // successful run, including a run that follows a retry.
                dataSensor.Finished(m_totalRows);
            }
            catch (SqlException ex)
            {
                // A SqlException during generation lets the user retry. Yes calls Execute again
                // from inside this handler, which rebuilds the connection string, checks the
                // connection again and opens a new progress form.
                DialogResult result = Warning(MainForm.Instance, string.Format
                    (StringResources.CONNECTION_ERROR_TERMINATED_RETRY,
                    GenerateCommon.Instance.DatabaseName), MessageBoxButtons.YesNo);
                Logger.Info(ex.Message);
                if (result == DialogResult.Yes)
                {
                    Execute();
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // the user cancelled
                return;
            }
            catch (Exception ex)
            {
                // Any other failure is logged at info level and shown as a warning. Nothing is
                // retried.
                Logger.Info(ex.Message);
                Warning(MainForm.Instance, ex.Message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Method for getting total rows
        /// </summary>
        private static int TotalRows()
        {
            // Counts the checked tables in Data.Tables, one per table, whatever their row
            // settings. For example, four tables with three checked gives 3.
            int totalRows = 0;

            foreach (var item in GenerateCommon.Instance.Data.Tables)
            {
                if (item.Checked)
                {
                    totalRows++;
                }
            }
            return totalRows;
        }

        #endregion

        #region Loading and progress variables

        /// <summary>
        /// Created by DoGenerationInLoadingForm and used afterwards by StartExecution,
        /// UpdateProgress and StopWork. It stays null until a generation has started.
        /// </summary>
        private LoadingProgressInfo2 LoadingProgress { get; set; }

        private ProgressForm ProgressBarFormForLoading { get; set; }

        /// <summary>
        /// Each instance holds its own project object, used only to report the exporting stage.
        /// </summary>
        private ProjectsManagement.GenerateProject m_generateProject = new ProjectsManagement.GenerateProject();

        private int m_clearingTables = ClearingTables();
        private int m_totalRowsCount = TotalRows();
        private int m_totalRows;

        /// <summary>
        /// For expected dependency cycle check
        /// </summary>
        private bool m_hasCycles;

        #endregion

        #region Time variables
        /// <summary>
        /// Start time
        /// </summary>
        private DateTime start;

        /// <summary>
        /// End time
        /// </summary>
        private DateTime end;
        /// <summary>
        /// Set by Execute and read by StartExecution. Execute must therefore run before the
        /// progress form raises its work event.
        /// </summary>
        private string realConStrings;

        /// <summary>
        /// Marks generated always columns of checked system-versioned tables as computed
        /// </summary>
        /// <param name="tables">Tables to check</param>
        private void ExcludeGenerateAlwaysColumns(List<Table> tables)
        {
            // Only checked tables whose base table is an Sql2016Table with system versioning
            // turned on are visited.
            foreach (var table in tables.Where(t => t.Checked
                                                    && t.BaseTable is SelsaRen.Common.Scripting.Sql2016Table &&
                                                    (t.BaseTable as SelsaRen.Common.Scripting.Sql2016Table).IsSystemVersioned))
            {
                foreach (SelsaRen.Common.Scripting.SqlColumn columns in table.BaseTable.Columns)
                {
                    // Any column with a GeneratedAlwaysType above zero is marked computed. The
                    // flag is changed on the shared table objects, so it stays after this run.
                    if ((columns as SelsaRen.Common.Scripting.Sql2016Column).GeneratedAlwaysType > 0)
                    {
                        columns.IsComputed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Call for updating a progress bar
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">Event arguments</param>
        private void UpdateProgress(object sender, OutputProgressEventArgs e)
        {
            // The bar is set from the generator's own Data.Progress value rather than from a local
            // counter, so the sender and the event arguments are ignored.
            LoadingProgress.ProgressUpdate.SetProgress(GenerateCommon.Instance.Data.Progress);
        }

        #endregion
    }
}
