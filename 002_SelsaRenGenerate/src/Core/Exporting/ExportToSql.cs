/*
 * Exports the current project's generated data as SQL scripts into a chosen folder while a modal
 * progress form is shown. The constructor sets the static single-file script name on
 * SqlFileOutputGenerator from the project's SQL script template. DoGenerationInLoadingForm reads
 * that name back when listing results. Export validates the path and opens the progress form,
 * whose StartWorkInternal event runs AdvancedGeneration. That method drives the SQL output
 * generator and stores the row count. When the form closes, the result dialog lists either the
 * single combined script or every file the generator recorded, depending on the global
 * ExportToOneFile option.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Common.Logging;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.OutputGenerators;
using SelsaRen.DataGenerator.OutputGenerators.Sql;
using SelsaRen.Generate.Core.ApplicationTelemetry.Sensors;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Core.ProjectManagement;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Enums;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using DevExpress.XtraEditors;

namespace SelsaRen.Generate.Core.Exporting
{
    /// <summary>
    /// Class that handle exporting of generated data to SQL format
    /// </summary>
    public class ExportToSql : ExportingMethods, IExport
    {
        /// <summary>
        /// Recreated for each run; AdvancedGeneration and UpdateProgress both use it and must not
        /// run before it is set.
        /// </summary>
        private LoadingProgressInfo2 cpi;
        private string m_path;
        private GenerateProject m_generateProject = new GenerateProject();
        /// <summary>
        /// Running count of output progress events, passed to the bar as its absolute position.
        /// </summary>
        private int m_progress;
        /// <summary>
        /// -1 until GenerateOutput returns a count. DoGenerationInLoadingForm shows results only
        /// for 0 or more.
        /// </summary>
        private int m_totalRows = -1;

        /// <summary>
        /// Constructor of ExportToSql class
        /// </summary>
        public ExportToSql()
        {
            // This instance's file list; Export empties it on every call.
            FilePaths = new StringCollection();

            // Using the actual template view for one file sql export
            SqlFileOutputGenerator.ExportToOneFileName =
                AxOutputOptionsDx.Instance.SetupTemplateString(ProjectOptions.Instance.SqlScriptOutputTemplate);
        }

        /// <summary>
        /// Progress bar form displayed during the data export
        /// </summary>
        private ProgressForm ProgressBarFormForLoading { get; set; }

        /// <summary>
        /// Does the export
        /// </summary>
        /// <param name="path">Path where to export</param>
        public void Export(string path)
        {
            // Emptied even when the path is later rejected.
            FilePaths.Clear();

            try
            {
                // A rejected path leaves m_path unchanged and starts no export.
                if (IsPathValid(path))
                {
                    m_path = path;
                    DoGenerationInLoadingForm();
                }
            }
            catch (Exception ex)
            {
                // Errors reaching here are shown as a warning owned by the main form. They are not
                // logged.
                MetroMessage.Warning(MainForm.Instance, ex.Message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Does the advanced generation
        /// </summary>
        private void AdvancedGeneration(object sender, EventArgs e)
        {
            Logger.Info(GuiStrings.EXPORTING_TO_SQL_STARTED);
            GenerateCommon.Instance.Data.FilePaths.Clear();
            // The stage total and the progress step both use the table count of the shared data.
            m_generateProject.StageStart(ProgressStage.Exporting,
                                         string.Format(GuiStrings.EXPORTING_TO, System.IO.Path.GetDirectoryName(m_path)),
                                         GenerateCommon.Instance.Data.Tables.Count);
            cpi.StartStep(GenerateCommon.Instance.Data.Tables.Count);
            // Replaces any listener already set on the shared data, so only this exporter's bar
            // advances.
            GenerateCommon.Instance.Data.progresssListener = UpdateProgress;


            try
            {
                // The telemetry sensor gets the tables before Start. Finished is called with the
                // row count only when GenerateOutput returns normally.
                DataGenerationFeatureSensor sensor =
                    new DataGenerationFeatureSensor(TelemetryStrings.FeatureCategoryExport,
                                                    TelemetryStrings.FeatureNameExportToSql);
                sensor.SetData(GenerateCommon.Instance.Data.Tables);
                sensor.Start();
                // Writes the SQL output into m_path and returns the rows written; this value is
                // what later enables the result dialog.
                m_totalRows = GenerateCommon.Instance.Data.GenerateOutput(m_path, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL);
                sensor.Finished(m_totalRows);
            }
            catch (ThreadAbortException)
            {
                // An aborted run returns without logging.
                return;
            }
            catch (Exception ex)
            {
                // When called off the UI thread, the error is posted to the owner's thread with
                // BeginInvoke and the method returns early. Otherwise it is shown, then logged,
                // and the finished line is still written.
                if (ProgressBarFormForLoading.InvokeRequired)
                {
                    ProgressBarFormForLoading.Owner.BeginInvoke(new Action(() => { ExportingException(ProgressBarFormForLoading.Owner, ex); }));
                    return;
                }
                else
                {
                    MetroMessage.Exception(MainForm.Instance, ex);
                    Logger.Error(GuiStrings.EXPORTING_TO_SQL_FAILED);
                    Logger.Exception(ex);
                }
            }
            Logger.Info(GuiStrings.EXPORTING_TO_SQL_FINISHED);
        }

        /// <summary>
        /// Does the loading progress work, starts the generate work
        /// </summary>
        private void DoGenerationInLoadingForm()
        {
            cpi = new LoadingProgressInfo2();
            cpi.Steps = new List<string>() { GuiStrings.EXPORTING };
            ProgressBarFormForLoading = new ProgressForm(cpi, true);
            cpi.StartWorkInternal += AdvancedGeneration;
            // Blocks until the progress form closes; the checks below use the count stored during
            // the run.
            ProgressBarFormForLoading.ShowDialog(MainForm.Instance);
            if (m_totalRows >= 0)
            {
                // In one-file mode the dialog gets a single path joined from the folder, the
                // static name set in the constructor and ".sql". For example, folder C:\Out and
                // name Data give C:\Out\Data.sql.
                if (GlobalOptions.Instance.ScriptOptions.ExportToOneFile)
                {
                    var files = new StringCollection();
                    var path = $@"{m_path}\{SqlFileOutputGenerator.ExportToOneFileName}.sql";
                    files.Add(path);
                    OpenResultDialog(files, m_totalRows,  ExportType.SQL);
                }
                else
                {
                    // In per-file mode the dialog lists the files recorded in the shared data
                    // during this run.
                    OpenResultDialog(GenerateCommon.Instance.Data.FilePaths, m_totalRows,  ExportType.SQL);
                }

                if (MetroMessage.Question(MainForm.Instance, "Export finished successfully\r\nDo you want to open folder?",
                                          MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                {
                    Process.Start(m_path);
                }
            }
        }

        /// <summary>
        /// One step per output progress event; the counter's new value is the bar's position.
        /// </summary>
        private void UpdateProgress(object sender, DataGeneratorProject.OutputProgressEventArgs e)
        {
            this.m_progress++;
            cpi.ProgressUpdate.SetProgress(m_progress);
        }
    }
}
