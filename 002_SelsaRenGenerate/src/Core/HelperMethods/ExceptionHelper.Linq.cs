/*
 * Decides whether generation may start. AdditionalChecksIfFileGeneratorsAreOK asks a per-generator
 * helper about every column. HasErrors combines that result with the messages collected in
 * IncorrectColumns and shows them. HasWarnings blocks on error-level warnings. CheckAndAdd keeps
 * IncorrectColumns in step with each validation result.
 */
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.ViewModel.Common;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.Query;
using SelsaRen.Common.UI.Forms;

using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using SelsaRen.DataGenerator.Generators;
using SelsaRen.Generate.UI.Controls.Dialogs;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Controls;

namespace SelsaRen.Generate.Core.HelperMethods
{
    public static partial class ExceptionHelper
    {
        #region Methods 

        public static bool AdditionalChecksIfFileGeneratorsAreOK()
        {
            GenerateCommon dataManager = GenerateCommon.Instance;
            // Despite its name, this flag turns true as soon as any helper reports a column not
            // ready, and the method returns its negation. Because || short-circuits, no helper is
            // called after the first failure.
            bool ready = false;
            // Every table and column is visited, checked or not. A generator matching several
            // interfaces is tested only by the first matching branch: CSV, then directory, query,
            // regular expression and list.
            foreach (var table in dataManager.Tables)
            {
                foreach (var column in table.Generator.Columns)
                {
                    if (column.Generator is ICSVGenerator)
                    {
                        var csvGenerator = column.Generator as ICSVGenerator;
                        ready = ready || !(CsvHelper.ReadyForGenerate(column, csvGenerator));
                    }
                    else if (column.Generator is IDirectoryGenerator)
                    {
                        var directoryGenerator = column.Generator as BaseDirectoryGenerator;
                        ready = ready || !(DirectoryHelper.ReadyForGenerate(column, directoryGenerator));
                    }
                    else if (column.Generator is IQueryGenerator)
                    {
                        var queryGenerator = column.Generator as IQueryGenerator;
                        ready = ready || !(AxFromQueryDx.Instance.ReadyForGenerate(column, queryGenerator));
                    }
                    else if (column.Generator is IRegExpGenerator)
                    {
                        ready = ready || !(RegularExpressionHelper.ReadyForGenerate(column, column.Generator));
                    }
                    else if (column.Generator is IListGenerator)
                    {
                        ready = ready || !(ListHelper<object>.ReadyForGenerate(column, (IListGenerator)column.Generator));
                    }
                }
            }
            return !ready;
        }


        public static bool HasErrors()
        {
            // The generator checks run before IncorrectColumns is read, so they run even when
            // collected messages decide the result.
            bool fileGeneratorsAreOK = AdditionalChecksIfFileGeneratorsAreOK();

            if (IncorrectColumns.Count > 0)
            {
                var incorrectColumns = IncorrectColumns.ToArray();
                // Each entry becomes one line "key: value".
                MetroMessage.Warning(MainForm.Instance, string.Join(Environment.NewLine, incorrectColumns.Select(c => c.Key + ": " + c.Value)), MessageBoxButtons.OK);
                return true;
            }

            return !fileGeneratorsAreOK;
        }

        public static void CheckAndAdd(bool returnValue, string key, string value, Column c = null)
        {
            // A failed check stores or overwrites the message under its key. A passed check
            // removes the key and clears the column's warning, so HasErrors no longer reports it.
            if (!returnValue)
            {
                if (!IncorrectColumns.ContainsKey(key))
                    IncorrectColumns.Add(key, value);
                else IncorrectColumns[key] = value;
            }
            else
            {
                if (IncorrectColumns.ContainsKey(key))
                    IncorrectColumns.Remove(key);

                if (c != null)
                    c.Warning = null;
            }
        }

        internal static bool HasWarnings()
        {
            // Only error-level warnings block. Warning and info levels, and anything on unchecked
            // tables or columns, let generation proceed.
            if (GenerateCommon.Instance.Tables.Any(t => t.Checked && (t.Warnings.Any(w => w.Level == LogLevel.Error)
                || t.Generator.Columns.Any(c => c.Checked && c.Warning != null && c.Warning.Level == LogLevel.Error))))
            {
                MetroMessage.Warning(MainForm.Instance, GuiStrings.IN_ORDER_TO_PROCEED_RESOLVE_ALL_WARNINGS, MessageBoxButtons.OK);
                return true;
            }
            return false;
        }

        #endregion Methods 
    }
}
