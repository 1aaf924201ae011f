using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Controls
{
    internal class DirectoryHelper {
        /// <summary>
        /// Keys are the localized names shown in the combo box. Two equal names would make Add
        /// throw when the type initializes.
        /// </summary>
        private static readonly Dictionary<string, Encoding> m_encodings = new Dictionary<string, Encoding> {
            { Properties.GuiStrings.ASCII, Encoding.ASCII },
            { Properties.GuiStrings.UNICODE, Encoding.Unicode },
            { Properties.GuiStrings.UTF7, Encoding.UTF7 },
            { Properties.GuiStrings.UTF8, Encoding.UTF8},
            { Properties.GuiStrings.UTF32, Encoding.UTF32},
        };

        /// <summary>
        /// Action for loading the values from specific directory.
        /// </summary>
        /// <param name="generator">Object of the IDirectoryGenerator type</param>
        internal static void LoadDirectory(IDirectoryGenerator generator)
        {
            Dialogs.axFolderBrowserDialog afbd = new Dialogs.axFolderBrowserDialog();
            // A path is preselected only if it still exists; otherwise the dialog opens at its own
            // default.
            if (Directory.Exists(generator.DirectoryPath))
            {
                afbd.SelectedPath = generator.DirectoryPath;
            }
            // Cancelling leaves the stored path unchanged.
            if (afbd.ShowDialog(null) == DialogResult.OK)
                generator.DirectoryPath = afbd.SelectedPath;
        }

        /// <summary>
        /// Action which occurs when property which directory generator depends on is changing.
        /// </summary>
        /// <param name="generator">Object of the IDirectoryGenerator type</param>
        internal static void ActionOnPropertyChanged(IDirectoryGenerator generator)
        {
            GenerateCommon common = GenerateCommon.Instance;
            // Without a selected column, nothing is validated or regenerated.
            if (common.SelectedColumn != null)
                try {
                    // Validation runs before the preview, so the column's warning reflects the
                    // current path.
                    ReadyForGenerate(common.SelectedColumn, generator);
                    TestData.Instance.Generate(common.SelectedColumn, -2);
                } catch (DivideByZeroException) {
                    // If the preview throws DivideByZeroException, the pattern resets to *.*,
                    // which matches every file name.
                    generator.FilePattern = "*.*";
                }
        }
        
        /// <summary>
        /// Method for setting all possible values for coding property combobox.
        /// </summary>
        /// <param name="cmb">Possible values for coding of the file.</param>
        internal static void PopulateComboBoxEditWithValues(ComboBoxEdit cmb) 
        {
            if (m_encodings == null)
                return;
            // Clearing first stops repeated calls from duplicating entries.
            cmb.Properties.Items.Clear();
            ComboBoxItemCollection items = cmb.Properties.Items;
            // Updates are batched; finally guarantees EndUpdate runs even if Add throws.
            items.BeginUpdate();
            try {
                foreach (string type in m_encodings.Keys)
                    items.Add(type.ToString());
            } finally {
                items.EndUpdate();
            }
        }
        /// <summary>
        /// Method for check if the directory which is specified is adaptable for loading the values of the directory generator.
        /// </summary>
        /// <param name="column">Parameter of the Column type.</param>
        /// <param name="generator">Object of the IDirectoryGenerator type.</param>
        /// <returns>True if the directory is set and exists.</returns>
        public static bool ReadyForGenerate(SelsaRen.DataGenerator.Objects.Column column, IDirectoryGenerator generator) {
            bool bRet = true;

            // For example, ParentName "Orders" and Name "Date" give "Orders.Date".
            string sTablName = String.Format("{0}.{1}", column.BaseColumn.ParentName, column.BaseColumn.Name);

            // Starts from the general error header; each failed check appends its own line.
            string sErrors = SelsaRen.Generate.Properties.GuiStrings.FROM_DIRECTORY_ERROR;

            if (string.IsNullOrEmpty(generator.DirectoryPath)) {
                sErrors += Environment.NewLine + SelsaRen.Generate.Properties.GuiStrings.FROM_DIRECTORY_INCORRECT_PATH;
                bRet = false;
            } else {
                // Reached only for a non-empty path, so at most one path message is added.
                if (!Directory.Exists(generator.DirectoryPath)) {
                    sErrors += Environment.NewLine + SelsaRen.Generate.Properties.GuiStrings.FROM_DIRECTORY_DOESNT_EXIST;
                    bRet = false;
                }
            }

            if (!bRet) {
                column.Warning = new SelsaRen.DataGenerator.Logging.LogEventArgs(string.Format("{0}: {1}", column.ToString(), sErrors), SelsaRen.DataGenerator.Logging.LogLevel.Warning, null, GenerateCommon.Instance.Table, column);
            }

            // Called for both outcomes, with bRet telling whether the check passed.
            Core.HelperMethods.ExceptionHelper.CheckAndAdd(bRet, sTablName, sErrors, null);

            return bRet;
        }
    }
}
