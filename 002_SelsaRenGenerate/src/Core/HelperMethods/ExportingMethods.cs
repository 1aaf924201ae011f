/*
 * Shared export helpers: picking a target folder, checking it before writing, showing the results
 * dialog and reporting export failures.
 */
using SelsaRen.Common.UI.Forms;
using SelsaRen.Generate.UI.Forms;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SelsaRen.Generate.Core.HelperMethods
{
    public class ExportingMethods
	{
        #region Properties (1) 

		public StringCollection FilePaths { get; set; }

		#endregion Properties

        #region Methods (4) 

        // Public Methods (1) 

        public string GetDirectoryPath()
		{
            // The dialog starts at the application's folder. Cancelling returns an empty string,
            // which IsPathValid rejects.
            var folderDialog = new UI.Controls.Dialogs.axFolderBrowserDialog { SelectedPath = Application.StartupPath };
            if (folderDialog.ShowDialog(null) == DialogResult.OK)
                return folderDialog.SelectedPath;

            return string.Empty;
		}

        // Protected Methods (1) 

        protected bool IsPathValid(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            // Only files directly in the folder count, so a folder holding only subfolders is used
            // without asking. Any answer other than Yes makes the path invalid.
            if (Directory.EnumerateFiles(path).Any())
            {
                if (MetroMessage.Question(MainForm.Instance, "The selected folder is not empty.\r\nDo you want to use it for exporting?",
                           System.Windows.Forms.MessageBoxButtons.YesNo) !=
                       System.Windows.Forms.DialogResult.Yes)
                    return false;
            }
            return true;
        }

        public void OpenResultDialog(StringCollection paths, int totalRows, ExportType type)
        {
            // The dialog is shown modally over the main form and disposed once closed.
            using (var dialog = new UI.Forms.ResultsFormDx(paths, "Results", type, totalRows))
            {
                dialog.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
                dialog.ShowDialog(MainForm.Instance);
            }
        }
        public void ExportingException(IWin32Window win, Exception ex)
        {
            // The user sees only the message, while the full exception goes to the log.
            MetroMessage.Warning(win, ex.Message, MessageBoxButtons.OK);
            SelsaRen.Common.Logging.Logger.Exception(ex);
        }
        #endregion Methods 
    }
}
