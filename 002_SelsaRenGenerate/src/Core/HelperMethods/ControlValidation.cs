/*
 * Validates user input for data generation and shows failures as warning dialogs owned by the
 * connection form's owner window. CheckNumeric compares two editor values and shows its own
 * warning. IsAnyObjectSelected and TablesHaveCorrectSettings check the shared GenerateCommon table
 * list and hand their message back through an out parameter instead of showing it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.Generate.ViewModel.Common;
using DevExpress.XtraEditors;
using SelsaRen.Common.UI;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core.ProjectManagement;
using SelsaRen.Generate.Properties;

namespace SelsaRen.Generate.Core.HelperMethods
{
    public static class ControlValidation
    {
        /// <summary>
        /// If the connection form needs invoking from the calling thread, the warning is queued on
        /// the owner window with BeginInvoke and the method returns without waiting. Otherwise the
        /// warning is shown at once.
        /// </summary>
        private static void ErrorMessage(string msg)
        {
                if (ConnectionFormDx.Instance.InvokeRequired)
                {
                    ConnectionFormDx.Instance.Owner.BeginInvoke(new Action(() =>
                    {
                        MetroMessage.Warning(ConnectionFormDx.Instance.Owner,msg, MessageBoxButtons.OK);
                    }));
                }
                else
                {
                    MetroMessage.Warning(ConnectionFormDx.Instance.Owner,msg, MessageBoxButtons.OK);
                }
        }
        /// <summary>
        /// Passes only when the first value is at least the second: 5 and 10 give a warning and
        /// false, while 10 and 10 pass. If either value fails to parse as a double, both are tried
        /// as decimals, and a value that still fails gives the warning and false.
        /// </summary>
        public static bool CheckNumeric(TextEdit con1, TextEdit con2)
        {
            double d;
            double d2;
            if (double.TryParse(con1.EditValue.ToString(), out d) && double.TryParse(con2.EditValue.ToString(), out d2))
            {
                if (d < d2)
                {
                    ErrorMessage(Tooltips.CheckMinMaxValue);
                    return false;
                }
            }
            else
            {
                decimal m1, m2;
                if (!decimal.TryParse(Convert.ToString(con1.EditValue), out m1) || !decimal.TryParse(Convert.ToString(con2.EditValue), out m2) || m1 < m2)
                {
                    ErrorMessage(Tooltips.CheckMinMaxValue);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A null Tables list means no project is open. Otherwise the method returns true as soon
        /// as one table is checked, with an empty message. The message is assigned on every path.
        /// </summary>
        public static bool IsAnyObjectSelected(out string message)
        {
            if (GenerateCommon.Instance.Tables == null)
            {
                message = GuiStrings.NO_OPENED_PROJECTS;
                return false;
            }

            if (GenerateCommon.Instance.Tables.Any(t => t.Checked))
            {
                message = "";
                return true;
            }

            message = GuiStrings.SELECT_AT_LEAST_ONE_SQL_OBJECT;
            return false;
        }

        /// <summary>
        /// Walks the tables in order and stops at the first percent-based table that has no
        /// reference table, returning that table's message. Count- and time-based tables need
        /// nothing more. An unrecognised count type returns true at once and leaves later tables
        /// unchecked. An empty list returns true.
        /// </summary>
        internal static bool TablesHaveCorrectSettings(out string message)
        {
            foreach (var table in GenerateCommon.Instance.Tables)
            {
                switch(table.Generator.GenerationCountType)
                {
                    case DbTableGenerator.TableGenerationCountType.GENERATE_BY_COUNT:
                        message = "";
                        break;
                    case DbTableGenerator.TableGenerationCountType.GENERATE_BY_PERCENT:
                        bool isTableOk = TableProportionIsValid(table, out message);
                        if (!isTableOk) return isTableOk;
                        break;
                    case DbTableGenerator.TableGenerationCountType.GENERATE_BY_TIME:
                        message = "";
                        break;
                    default:
                        message = "";
                        return true;
                }
            }

            message = "";
            return true;
        }

        /// <summary>
        /// A percent-based count needs CountRefTable set. The message inserts the table's string
        /// form.
        /// </summary>
        private static bool TableProportionIsValid(Table table, out string message)
        {
            if (table.Generator.CountRefTable != null) 
            {
                message = "";
                return true;
            }
            message = string.Format(GuiStrings.REF_TABLE_ISNT_SELECTED_FOR_TABLE, table);
            return false;
        }
    }
}
