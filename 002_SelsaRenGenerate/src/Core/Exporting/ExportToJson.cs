/*
 * Exports the generated data as JSON files into a user-chosen folder. Export validates the folder
 * and opens a modal progress form whose StartWorkInternal event runs AdvancedGeneration, which
 * calls GenerateOutput with the JSON output type. When the form closes, StartProgresForm shows the
 * produced files and offers to open the folder, but only if a row count came back. Errors raised
 * off the UI thread are posted to the form's owner.
 */
using SelsaRen.Common.Logging;
using SelsaRen.Common.UI.Forms;
using static SelsaRen.DataGenerator.DataGeneratorProject;
using SelsaRen.DataGenerator.OutputGenerators;
using SelsaRen.Generate.Core.ApplicationTelemetry.Sensors;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.UI;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GenerateCommon = SelsaRen.Generate.ViewModel.Common.GenerateCommon;
using StringResources = SelsaRen.Generate.Properties.GuiStrings;
using TelemetryStrings = SelsaRen.Generate.Properties.TelemetryStrings;

namespace SelsaRen.Generate.Core.Exporting
{
    public class ExportToJson : ExportingMethods, IExport
    {
        #region Private fields and properties
        private LoadingProgressInfo2 cpi;

        private string m_path;

        /// <summary>
        /// Counts progress events for the bar. It starts at zero and is never reset within an
        /// instance.
        /// </summary>
        private int m_progress;

        /// <summary>
        /// Stays at -1 unless GenerateOutput returns, and the result dialog depends on that.
        /// </summary>
        private int m_totalRows = -1;
        #endregion

        #region Public methods
        public ExportToJson()
        {
            FilePaths = new System.Collections.Specialized.StringCollection();
        }

        /// <summary>
        /// Start exporting
        /// </summary>
        /// <param name="directoryPath">The path of selected folder</param>
        public void Export(string directoryPath)
        {
            FilePaths.Clear();
            try
            {
                if (IsPathValid(directoryPath))
                {
                    // The path is stored only after IsPathValid accepts it, so on rejection m_path
                    // keeps its earlier value.
                    m_path = directoryPath;
                    //Uses MetroForm loading for exporting process
                    StartProgresForm();
                }
            }
            catch (Exception ex)
            {
                MetroMessage.Warning(MainForm.Instance, ex.Message, MessageBoxButtons.OK);
            }
        }
        #endregion

        #region Private methods
        private ProgressForm ProgressBarFormForLoading { get; set; }

        private ProjectsManagement.GenerateProject m_generateProject = new ProjectsManagement.GenerateProject();
        /// <summary>
        /// Method for exporting with loading form
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event Arguments</param>
        private void AdvancedGeneration(object sender, System.EventArgs e)
        {
            Logger.Info(StringResources.EXPORTING_TO_JSON_STARTED);

            // The shared list is cleared so that the result dialog lists only the files written by
            // this run.
            GenerateCommon.Instance.Data.FilePaths.Clear();
            m_generateProject.StageStart(Enums.ProgressStage.Exporting,
                string.Format(StringResources.EXPORTING_TO, Path.GetDirectoryName(m_path)),
                GenerateCommon.Instance.Data.Tables.Count);

            // The step is sized by the table count, and each progress event then moves the bar one
            // unit through UpdateProgress.
            cpi.StartStep(GenerateCommon.Instance.Data.Tables.Count);
            GenerateCommon.Instance.Data.progresssListener = new EventHandler<OutputProgressEventArgs>(UpdateProgress);

            try
            {
                var dataSensor = new ApplicationTelemetry.Sensors.DataGenerationFeatureSensor(
                    TelemetryStrings.FeatureCategoryExport, TelemetryStrings.FeatureNameExportToJson);
                dataSensor.SetData(GenerateCommon.Instance.Data.Tables);
                dataSensor.Start();
                // m_totalRows is assigned only when GenerateOutput returns, so any exception
                // leaves the -1 in place.
                m_totalRows = GenerateCommon.Instance.Data.GenerateOutput(m_path,
                    BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON, null);
                dataSensor.Finished(m_totalRows);
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                //Do nothing
            }
            catch (Exception ex)
            {
                //If form handle created and is invoke required call exception from main form
                if (ProgressBarFormForLoading.InvokeRequired)
                {
                    // Off the UI thread, the error display is posted with BeginInvoke to the
                    // progress form's owner.
                    ProgressBarFormForLoading.Owner.BeginInvoke((System.Action)(() =>
                    {
                        ExportingException(ProgressBarFormForLoading.Owner, ex);
                    }));
                }
                //If form handle not created or invoke is not needed
                else
                {
                    // On the UI thread the exception is shown at once, then logged.
                    MetroMessage.Exception(MainForm.Instance, ex);
                    Logger.Error(StringResources.EXPORTING_TO_JSON_FAILED);
                    Logger.Exception(ex);
                }
            }
            // Logged whether or not the export succeeded.
            Logger.Info(StringResources.EXPORTING_TO_JSON_FINISHED);
        }

        /// <summary>
        /// Create loading form
        /// </summary>
        private void StartProgresForm()
        {
            // A single Exporting step is shown, and AdvancedGeneration runs once the modal form
            // raises StartWorkInternal.
            cpi = new LoadingProgressInfo2();
            cpi.Steps = new List<string>() { StringResources.EXPORTING };
            ProgressBarFormForLoading = new ProgressForm(cpi, true);
            cpi.StartWorkInternal += AdvancedGeneration;
            ProgressBarFormForLoading.ShowDialog(MainForm.Instance);
            // The result dialog and the open-folder question appear only after a run that returned
            // a row count.
            if (m_totalRows >= 0)
            {
                OpenResultDialog(GenerateCommon.Instance.Data.FilePaths, m_totalRows, ExportType.JSON);

                if (MetroMessage.Question(MainForm.Instance, "Export finished successfully\r\nDo you want to open folder?",
                    MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start(m_path);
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
            // Each event adds one to the counter. For example, five events set the bar to 5.
            m_progress++;
            cpi.ProgressUpdate.SetProgress(m_progress);
        }
        #endregion
    }
}
