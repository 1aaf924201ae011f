/*
 * Wraps the Windows Forms folder, open-file and save-file dialogs as settings objects. The caller
 * sets properties, calls ShowDialog, then reads SelectedPath or FileName back; both change only
 * when the user confirms with OK. Each call creates a new dialog and disposes it before returning.
 */
using System.Windows.Forms;

namespace SelsaRen.Generate.UI.Controls.Dialogs
{
    /// <summary>
    /// The folder dialog of the program
    /// </summary>
    public class axFolderBrowserDialog
    {
        public string Description { get; set; }

        public string SelectedPath { get; set; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            // A null SelectedPath is passed on as an empty string.
            using (var dialog = new FolderBrowserDialog { Description = Description, SelectedPath = SelectedPath ?? string.Empty, ShowNewFolderButton = true })
            {
                // Without an owner the parameterless ShowDialog is used; with one, the dialog is
                // modal to that window.
                DialogResult result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
                if (result == DialogResult.OK)
                    SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }

    /// <summary>
    /// The open-file dialog of the program
    /// </summary>
    public class axOpenFileDialog : FileDialogSettings
    {
        public DialogResult ShowDialog()
        {
            return Show(new OpenFileDialog());
        }
    }

    /// <summary>
    /// The save-file dialog of the program
    /// </summary>
    public class axSaveFileDialog : FileDialogSettings
    {
        public DialogResult ShowDialog()
        {
            return Show(new SaveFileDialog());
        }
    }

    public abstract class FileDialogSettings
    {
        public string Filter { get; set; }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }

        public bool RestoreDirectory { get; set; }

        /// <summary>
        /// Disposes the dialog the subclass creates and copies every setting into it. Only an OK
        /// copies the chosen FileName back, so after Cancel FileName still holds what the caller
        /// set.
        /// </summary>
        protected DialogResult Show(FileDialog dialog)
        {
            using (dialog)
            {
                dialog.Filter = Filter;
                dialog.Title = Title;
                dialog.InitialDirectory = InitialDirectory;
                dialog.FileName = FileName;
                dialog.RestoreDirectory = RestoreDirectory;
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    FileName = dialog.FileName;
                return result;
            }
        }
    }
}
