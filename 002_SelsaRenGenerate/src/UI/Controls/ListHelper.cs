using System.IO;
using System.Linq;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Controls
{
    internal static class ListHelper<T>
    {
        /// <summary>
        /// Checks that a list generator has values: its own, or those of an existing file
        /// </summary>
        public static bool ReadyForGenerate(Column column, IListGenerator generator)
        {
            bool fromFile = !string.IsNullOrEmpty(generator.FilePath);
            bool ready = fromFile ? File.Exists(generator.FilePath)
                                  : generator.SerializableValues != null && generator.SerializableValues.Any(values => values.Count > 0);
            string message = fromFile ? GuiStrings.FILE_NOT_EXIST : GuiStrings.FROM_LIST_EMPTY;
            column.Warning = ready ? null : new LogEventArgs($"{column}: {message}", LogLevel.Error, null, GenerateCommon.Instance.Table, column);
            // a list with values is held to the rules again (too few values for unique rows)
            Table table = GenerateCommon.Instance.Tables?.FirstOrDefault(t => t.Generator.Columns.Contains(column));
            if (ready && table != null)
                WarningsManager.Instance.Violation.ValidateColumns(table, column);
            ExceptionHelper.CheckAndAdd(ready, $"{column.BaseColumn.ParentName}.{column.BaseColumn.Name}", message);
            return ready;
        }
    }
}
