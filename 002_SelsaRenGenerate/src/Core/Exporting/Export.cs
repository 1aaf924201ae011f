/*
 * Front end for the file exports. Each public entry point creates one exporter and passes it to
 * Do. Do checks that objects are selected, that the table settings are correct and that no errors
 * or warnings are pending. Only then does it ask for a target folder and hand it to the exporter.
 */
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.UI;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Controls.Dialogs;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using System.ComponentModel;
using System.Windows.Forms;
using GenerateCommon = SelsaRen.Generate.ViewModel.Common.GenerateCommon;
using StringResources = SelsaRen.Generate.Properties.GuiStrings;

namespace SelsaRen.Generate.Core.Exporting
{
    public class Export
    {
        #region Public methods

        /// <summary>
        /// Export to csv
        /// </summary>
        public static void ToCSV()
        {
            Do(new ExportToCsv());
        }

        /// <summary>
        /// Export to XML
        /// </summary>
        internal static void ToXML()
        {
            Do(new ExportToXml());
        }

        /// <summary>
        /// Export to SQL
        /// </summary>
        internal static void ToSQL()
        {
            Do(new ExportToSql());
        }

        /// <summary>
        /// Export to JSON
        /// </summary>
        internal static void ToJSON()
        {
            Do(new ExportToJson());
        }

        /// <summary>
        /// Export to Excel
        /// </summary>
        internal static void ToExcel()
        {
            Do(new ExportToExcel());
        }

        #endregion

        #region Private methods
        /// <summary>
        /// The folder dialog opens at the last used path, or at the product folder in My Documents
        /// when there is none. A confirmed choice is saved back as the last used path. A cancelled
        /// dialog returns an empty string, which is still passed on to the exporter.
        /// </summary>
        private static string GetDirectoryPath()
        {
            axFolderBrowserDialog folderBrowserDialog = new axFolderBrowserDialog();
            folderBrowserDialog.SelectedPath = AxScriptOptionsDx.Instance.LastUsedPath != null ? AxScriptOptionsDx.Instance.LastUsedPath : ViewModel.Common.GenerateCommon.Instance.ProductFolderInMyDocuments;
            folderBrowserDialog.Description = "Select the folder to export";
            if (DialogResult.OK == folderBrowserDialog.ShowDialog(null))
            {
                AxScriptOptionsDx.Instance.LastUsedPath = folderBrowserDialog.SelectedPath;
                return folderBrowserDialog.SelectedPath;
            }
            else
            {
                return string.Empty;
            }
        }

        private static void Do(IExport export)
        {
            string error = string.Empty;

            // The && chain stops at the first failing check, so error holds only that check's
            // message. When the checks pass but errors or warnings are pending, error is empty and
            // nothing is shown.
            if (ControlValidation.IsAnyObjectSelected(out error) &&
                ControlValidation.TablesHaveCorrectSettings(out error) &&
                !ExceptionHelper.HasErrors() && !ExceptionHelper.HasWarnings())
            {
                export.Export(GetDirectoryPath());
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                {
                    SelsaRen.Common.UI.Forms.MetroMessage.Info(MainForm.Instance, error);
                }
            }
        }
        #endregion
    }
}
