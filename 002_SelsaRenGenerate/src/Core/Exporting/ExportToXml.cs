/*
 * Exports the current project's generated data as XML into a chosen folder while a modal progress
 * form is shown. It follows the same chain as the other exporters: Export, then
 * DoGenerationInLoadingForm, which shows the form, whose StartWorkInternal event runs
 * AdvancedGeneration. It adds a static Instance that is created on demand.
 * DoGenerationInLoadingForm resets the row count before each run, so only the current run decides
 * whether the result dialog and the open-folder question appear.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Common.Logging;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.OutputGenerators;
using SelsaRen.Generate.Core.ApplicationTelemetry.Sensors;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Enums;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using DevExpress.XtraEditors;

namespace SelsaRen.Generate.Core.Exporting
{
    /// <summary>
    /// Class that handle exporting of generated data to XML format
    /// </summary>
    public class ExportToXml : ExportingMethods, IExport
    {
        /// <summary>
        /// Set by every constructor, so Instance returns the most recently constructed exporter. It
        /// creates a new exporter only when none exists yet.
        /// </summary>
        private static ExportToXml s_instance = null;

        private string m_path;
        private GenerateProject m_generateProject = new GenerateProject();

        /// <summary>
        /// -1 marks a run with no row count; it is reset at the start of every
        /// DoGenerationInLoadingForm.
        /// </summary>
        private int m_totalRows = -1;
        /// <summary>
        /// Counts output progress events and is the bar's absolute position.
        /// </summary>
        private int progress = 0;
        private LoadingProgressInfo2 cpi;

        /// <summary>
        /// A constructor that creates a new instance of ExportToXml object
        /// </summary>
        public ExportToXml()
        {
            s_instance = this;
            FilePaths = new StringCollection();
        }

        /// <summary>
        /// Returns the instance of the ExportToXml class
        /// </summary>
        public static ExportToXml Instance
        {
            // On first access, the constructor stores the new exporter in s_instance, and the
            // assignment here stores it again.
            get { return s_instance ?? (s_instance = new ExportToXml()); }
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
            // Emptied before validation, so a rejected path leaves no stale list.
            FilePaths.Clear();

            try
            {
                // Stored before validation, so m_path holds the path even when validation fails
                // and nothing is exported.
                m_path = path;
                if (IsPathValid(path))
                {
                    DoGenerationInLoadingForm();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown as a warning owned by the main form and are not logged here.
                MetroMessage.Warning(MainForm.Instance, ex.Message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Does the advanced generation
        /// </summary>
        private void AdvancedGeneration(object sender, EventArgs e)
        {
            Logger.Info(GuiStrings.EXPORTING_TO_XML_STARTED);
            GenerateCommon.Instance.Data.FilePaths.Clear();
            m_generateProject.StageStart(ProgressStage.Exporting,
                                         string.Format(GuiStrings.EXPORTING_TO, System.IO.Path.GetDirectoryName(m_path)),
                                         GenerateCommon.Instance.Data.Tables.Count);

            // Starts the single progress step with the table count of the shared data.
            cpi.StartStep(GenerateCommon.Instance.Data.Tables.Count);

            // Replaces any earlier listener on the shared data with this exporter's
            // UpdateProgress.
            GenerateCommon.Instance.Data.progresssListener = UpdateProgress;

            try
            {
                DataGenerationFeatureSensor sensor =
                    new DataGenerationFeatureSensor(TelemetryStrings.FeatureCategoryExport,
                                                    TelemetryStrings.FeatureNameExportToXml);
                sensor.SetData(GenerateCommon.Instance.Data.Tables);
                sensor.Start();
                // Returns the rows written as XML; a normal return is the only way m_totalRows
                // becomes 0 or more.
                m_totalRows = GenerateCommon.Instance.Data.GenerateOutput(m_path, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML);
                sensor.Finished(m_totalRows);
            }
            catch (ThreadAbortException)
            {
                // An aborted run exits silently and m_totalRows stays -1, so no result dialog
                // follows.
                return;
            }
            catch (Exception ex)
            {
                // Off the UI thread the error is posted to the owner's thread and the finished log
                // line is skipped. On the UI thread it is shown and logged, and the finished line
                // is written.
                if (ProgressBarFormForLoading.InvokeRequired)
                {
                    ProgressBarFormForLoading.Owner.BeginInvoke(new Action(() => { ExportingException(ProgressBarFormForLoading.Owner, ex); }));
                    return;
                }
                else
                {
                    MetroMessage.Exception(MainForm.Instance, ex);
                    Logger.Error(GuiStrings.EXPORTING_TO_XML_FAILED);
                    Logger.Exception(ex);
                }
            }
            Logger.Info(GuiStrings.EXPORTING_TO_XML_FINISHED);
        }



        /// <summary>
        /// Does the loading progress work, starts the generate work
        /// </summary>
        private void DoGenerationInLoadingForm()
        {
            // Reset here so a run that throws or is aborted cannot reuse the count of an earlier
            // successful run.
            m_totalRows = -1;
            cpi = new LoadingProgressInfo2();
            cpi.Steps = new List<string>() { GuiStrings.EXPORTING };
            ProgressBarFormForLoading = new ProgressForm(cpi, true);
            cpi.StartWorkInternal += AdvancedGeneration;
            ProgressBarFormForLoading.ShowDialog(MainForm.Instance);
            if (m_totalRows >= 0)
                OpenResultDialog(GenerateCommon.Instance.Data.FilePaths, m_totalRows, ExportType.XML);

            // Uses the same check as the result dialog, so the open-folder question appears only
            // after a run that returned a row count.
            if (m_totalRows >= 0)
                if (MetroMessage.Question(MainForm.Instance,"Export finished successfully\r\nDo you want to open folder?", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                {
                    Process.Start(m_path);
                }
        }

        /// <summary>
        /// Each progress event moves the bar one step, using the instance counter as its absolute
        /// position.
        /// </summary>
        private void UpdateProgress(object sender, DataGeneratorProject.OutputProgressEventArgs e)
        {
            progress++;
            cpi.ProgressUpdate.SetProgress(progress);
        }


    }
}
