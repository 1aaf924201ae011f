using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using System.Windows.Forms;

namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// Common class that handle change property of generate data for tables and columns
    /// </summary>
    public class RegularExpressionHelper
    {
        /// <summary>
        /// Generates test data for selected column
        /// </summary>
        /// <param name="generator">Generator for current column</param>
        /// <param name="propertyName">Name of changed property</param>
        internal static void OnPropertyChanged(IGenerator generator, string propertyName)
        {
            var viewModel = GenerateCommon.Instance;

            // Shows only when user changes unique option not when programatically changes that option
            if (propertyName == "Unique" || propertyName == "NullsEnabled")
            {
                // The generator must implement IRegExpGenerator; otherwise the cast yields null
                // and the property reads below throw.
                var m_regexpGenerator = generator as IRegExpGenerator;
                // The notice appears only while both Unique and nulls are switched on, so turning
                // either one off never shows it.
                if (m_regexpGenerator.Unique && generator.NullsEnabled)
                    MetroMessage.Info(MainForm.Instance, GuiStrings.UNIQUE_NULL_INFORMATION);
            }

            // Test data is regenerated only when a column is selected.
            if (viewModel.SelectedColumn != null)
            {
                // an expression that is not ready keeps its warning
                if (ReadyForGenerate(viewModel.SelectedColumn, generator))
                    TestData.Instance.Generate(viewModel.SelectedColumn, -2);
            }
        }

        /// <summary>
        /// Sets values from parent table if column is using default settings (e.g. starts with "(Default)")
        /// </summary>
        /// <param name="table">Parent table object</param>
        /// <param name="m_generator">Generator that is active</param>
        internal void SetValuesFromParent(Table table, BaseGenerator m_generator)
        {
            (m_generator).GetType().GetProperty("Unique").SetValue(m_generator, table.Unique);
            (m_generator).GetType().GetProperty("Seed").SetValue(m_generator, table.Seed);
            (m_generator).GetType().GetProperty("NullsEnabled").SetValue(m_generator, table.AllowNull);
            (m_generator).GetType().GetProperty("Nulls").SetValue(m_generator, table.PercentageOfNull);
        }

        /// <summary>
        /// Determines whether this instance if generator is ready.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="generator">Column generator</param>
        /// <returns>
        /// true - if everything is ok
        /// false - if validation returns a warning
        /// </returns>
        public static bool ReadyForGenerate(Column column, IGenerator generator)
        {
            LogLevel logLevel = LogLevel.Info;
            // The project's current table is reset on every call, whether or not validation
            // passes.
            SelsaRen.DataGenerator.DataGeneratorProject.CurrentTable = GenerateCommon.Instance.Table;
            bool validateGenerator = true;

            // This is the identifier passed to CheckAndAdd, e.g. parent "Orders" and column "Id"
            // give "Orders.Id".
            string exceptionMessageItem = string.Format("{0}.{1}",
                column.BaseColumn.ParentName,
                column.BaseColumn.Name);

            string exceptionMessage = GuiStrings.FROM_REG_EXP_ERROR;

            var m_generator = generator as IRegExpGenerator;

            // An empty expression is accepted when a suffix counter is set. Only an empty
            // expression with no counter fails.
            if (string.IsNullOrEmpty(m_generator.RegexText) && m_generator.CounterType == SuffixCounter.None)
            {
                logLevel = LogLevel.Warning;
                exceptionMessage = GuiStrings.FROM_REG_EXP_EMPTY_EXPRESSION;
                validateGenerator = false;
            }

            if (!validateGenerator)
            {
                column.Warning = new LogEventArgs(string.Format("{0}: {1}", column, exceptionMessage), logLevel, null, GenerateCommon.Instance.Table, column);
                // Only the empty-expression check clears the flag, and it always sets Warning, so
                // the result stays false.
                validateGenerator = logLevel != LogLevel.Warning;
            }

            // This call runs for both outcomes. When ready, the message passed is still
            // FROM_REG_EXP_ERROR.
            ExceptionHelper.CheckAndAdd(validateGenerator, exceptionMessageItem, exceptionMessage, column);

            return validateGenerator;
        }
    }
}
