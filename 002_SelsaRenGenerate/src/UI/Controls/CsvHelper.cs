/*
 * Supports data generators that read from a CSV file: choosing the file, checking the chosen path
 * before generation, and rerunning a test generation when a CSV input changes. LoadFile writes the
 * generator's FileName, and ReadyForGenerate checks that same value and records the result as the
 * column's warning. ActionOnPropertyChanged works on the column currently selected in the shared
 * GenerateCommon instance.
 */
using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Controls;
using System;
using System.Windows.Forms;

namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// Class used for CSV form creation
    /// </summary>
    public class CsvHelper: AxUserControl
    {
        /// <summary>
        /// Dialog for opening CSV file
        /// </summary>
        /// <param name="generator"></param>
        internal static void LoadFile(DataGenerator.Generators.ICSVGenerator generator)
        {
            OpenFileDialog dlgOpen = new OpenFileDialog();
            dlgOpen.Filter = Properties.ResourceStrings.CsvFileTypeFilter;

            // If the dialog is cancelled, the generator's FileName stays as it was.
            if (dlgOpen.ShowDialog() == DialogResult.OK)
            {
                // The extension is checked again here because the filter alone does not stop
                // another extension being typed in.
                if (!dlgOpen.FileName.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
                {
                    // When a non-CSV file is chosen, the warning is shown and the previous
                    // FileName is kept.
                    MetroMessageEx.Warning(Properties.GuiStrings.PLEASE_SELECT_CSV_FILE, MessageBoxButtons.OK);
                    return;
                }

                generator.FileName = dlgOpen.FileName;
            }
        }

        /// <summary>
        /// Check if is safe to start generate data from CSV file. Also, performs pre-generation processing if allowed 
        /// </summary>
        /// <param name="column">Current column</param>
        /// <param name="generator">Current generator</param>
        /// <returns>True if generator is ready to start generate, otherwise false</returns>
        public static bool ReadyForGenerate(DataGenerator.Objects.Column column, DataGenerator.Generators.ICSVGenerator generator)
        {
            bool result = true;
            // Gives "Parent.Name" for the column, for example "Orders.Total".
            string columnInfo = string.Format("{0}.{1}", column.BaseColumn.ParentName, column.BaseColumn.Name);
            string message = Properties.GuiStrings.FROM_CSV_ERROR;

            // The checks run in order (empty, missing, wrong extension), and only the first
            // failure adds its text. For example, a missing "data.txt" reports only
            // FILE_NOT_EXIST.
            if (string.IsNullOrEmpty(generator.FileName))
            {
                message += Environment.NewLine + Properties.GuiStrings.PLEASE_SELECT_CSV_FILE;
                result = false;
            }
            else if (!System.IO.File.Exists(generator.FileName))
            {
                message += Environment.NewLine + Properties.GuiStrings.FILE_NOT_EXIST;
                result = false;
            }
            else if (!generator.FileName.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
            {
                message += Environment.NewLine + Properties.GuiStrings.PLEASE_SELECT_CSV_FILE;
                result = false;
            }
            // A pass clears any earlier warning. A failure replaces it with an error-level event
            // tied to the current table and this column.
            if (result)
            {
                column.Warning = null;
            }
            else
            {
                string messageSample = $"{column.ToString()}: {message}";
                column.Warning = new DataGenerator.Logging.LogEventArgs(messageSample, DataGenerator.Logging.LogLevel.Error, null,
                    ViewModel.Common.GenerateCommon.Instance.Table, column);
            }

            // This call is made for both passing and failing checks.
            Core.HelperMethods.ExceptionHelper.CheckAndAdd(result, columnInfo, message);
            return result;
        }

        /// <summary>
        /// Call auto-generate when changing value in CSV forms input field
        /// </summary>
        /// <param name="generator"></param>
        public static void ActionOnPropertyChanged(DataGenerator.Generators.ICSVGenerator generator)
        {
            DataGenerator.Objects.Column column = ViewModel.Common.GenerateCommon.Instance.SelectedColumn;
            // Nothing happens when no column is selected.
            if (column != null)
            {
                try
                {
                    // The result is ignored: the check only refreshes the column's warning, and
                    // generation is attempted anyway. Any exception from either call is swallowed
                    // by the empty catch.
                    ReadyForGenerate(column, generator);
                    Core.GeneratingData.TestData.Instance.Generate(column, -2);
                }
                catch { }
            }
        }
    }
}
