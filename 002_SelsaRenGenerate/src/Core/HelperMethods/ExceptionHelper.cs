/*
 * Turns exceptions raised while generating a column into user messages or placeholder data. Handle
 * picks a message from the name of the method that threw, the exception type and the column's
 * generator kind. Catch records a CSV column-number problem in IncorrectColumns and returns
 * placeholder rows so the column can still be shown. IncorrectColumns is the shared, lazily
 * created map of Table.Column keys to messages that the other part of this class reads and
 * updates.
 */
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.ViewModel.Common;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.Query;
using SelsaRen.Common.UI.Forms;

using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using SelsaRen.DataGenerator.Generators;
using SelsaRen.Generate.UI.Controls.Dialogs;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Controls;

namespace SelsaRen.Generate.Core.HelperMethods
{
    public static partial class ExceptionHelper
    {
        #region Fields (1) 

        /// <summary>
        /// Backing store for IncorrectColumns; it stays null until first read.
        /// </summary>
        private static Dictionary<string, string> s_incorrectColumns;

        #endregion Fields 

        #region Methods 

        public static void Handle(Exception ex, Column column)
        {
            // Branches are tried in order, and the first whose method name matches wins, together
            // with its exception or generator type where one is given. A matching name with the
            // wrong exception type, as in the first two branches, shows nothing and never reaches
            // the final catch-all.
            if (ex.TargetSite.Name == "GetCSVData")
            {
                // 1
                if (ex is IndexOutOfRangeException)
                {
                    MetroMessage.Warning(MainForm.Instance, "Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\nThe CSV column number is incorrect", MessageBoxButtons.OK);
                }
            }
            else if (ex.TargetSite.Name == "GetGeneratedDataWithoutNulls" && column.Generator is IQueryGenerator)
            {
                // 2
                if (ex is InvalidCastException)
                {
                    MetroMessage.Info(MainForm.Instance, string.Format(ResourceStrings.UnableToCastQuery, column.BaseColumn.Name));
                }
            }
            else
                if (column.Generator is IListGenerator && ex.TargetSite.Name == "RefreshGeneratedData")
                {
                    // 3
                    MetroMessage.Info(MainForm.Instance, "Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\nThe value list cannot be empty");
                }
                else
                    if (ex.TargetSite.Name == "PermissionDemand" && ex is System.InvalidOperationException)
                    {
                        //4
                        MetroMessage.Info(MainForm.Instance, string.Format("Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\nThe server for generator \"{0}\" is not correct", column.GeneratorStatement));
                    }
                    else
                        if (ex.TargetSite.Name == "ValidateCommand" && ex is System.InvalidOperationException)
                        {
                            // A ValidateCommand failure for a non-query generator shows no
                            // message.
                            if (column.Generator is IQueryGenerator)
                            {
                                // An empty query is reported as such; any other query points to a
                                // wrong database.
                                if (string.IsNullOrEmpty((column.Generator as IQueryGenerator).Query))
                                {
                                    //5
                                    MetroMessage.Info(MainForm.Instance, string.Format("Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\nThe query for generator \"{0}\" cannot be empty", column.GeneratorStatement));
                                }
                                else
                                {
                                    //6
                                    MetroMessage.Info(MainForm.Instance, string.Format("Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\nThe database for generator \"{0}\" is not correct", column.GeneratorStatement));
                                }
                            }
                        }
                        else
                            if (ex.TargetSite.Name == "OnError" && ex is System.Data.SqlClient.SqlException)
                            {
                                // SqlExceptions raised in OnError show the server's own text for
                                // query generators and a fixed database, table or column message
                                // otherwise.
                                if (column.Generator is IQueryGenerator)
                                {
                                    //7
                                    MetroMessage.Info(MainForm.Instance, "Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\n" + ex.Message);
                                }
                                else
                                {
                                    //8 samo za Table Generator
                                    MetroMessage.Info(MainForm.Instance, "Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\nThe database, table or column for \"Table\" generator are not correct");
                                }
                            }
                            else
                                if (ex.TargetSite.Name == ".ctor" && column.Generator is ICSVGenerator)
                                {
                                    //9
                                    MetroMessage.Info(MainForm.Instance, "Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\r\n\r\nFile path cannot be empty");
                                }
                                else
                                {
                                    //10
                                    MetroMessage.Info(MainForm.Instance, "Incorrect settings for the column \"" + column.BaseColumn.Name + "\"\n Line: " + ex.StackTrace + "\r\n\r\nThe column settings are incorrect");
                                }
        }

        public static void InvokeIfRequired(this Control c, Action<Control> action)
        {
            // Invoke runs the action on the control's owning thread and waits for it to finish. On
            // that thread InvokeRequired is false, so the action is called directly.
            if (c.InvokeRequired)
                c.Invoke(new Action(() => action(c)));
            else
                action(c);
        }

        public static List<IEnumerator> Catch(Exception ex, Table table, Column column)
        {
            // The key has the form Table.Column, the same text HasErrors lists to the user.
            string key = string.Format("{0}.{1}", table.BaseTable.Name, column.BaseColumn.Name);
            var result = new List<IEnumerator>();
            // Placeholder rows are capped at 100: 250 rows give 100, 40 give 40, and zero gives an
            // empty list.
            int rowCount = table.Generator.CountRows > 100 ? 100 : table.Generator.CountRows;

            // Only the CSV column-number error is recorded for HasErrors; other exceptions are
            // only logged.
            if (ex is IndexOutOfRangeException && ex.Message == GuiStrings.THE_COLUMN_NUMBER_IS_TO_HIGH)
                CheckAndAdd(false, key, GuiStrings.FROM_CSV_ERROR_COL_NUM);

            var emptyValues = new List<string>();
            for (int i = 0; i < rowCount; i++)
                emptyValues.Add(GuiStrings.EMPTY);

            // The result holds one enumerator over the placeholder strings, standing in for the
            // column's generated values.
            result.Add(emptyValues.GetEnumerator());
            SelsaRen.Common.Logging.Logger.Info(GuiStrings.REFRESHING_DATA_COLUMN_FAILED, column.BaseColumn.Name, ex.Message);
            return result;
        }

        // Properties (1) 

        public static Dictionary<string, string> IncorrectColumns
        {
            // Created on first access, so callers never see null, even after the setter assigned
            // null.
            get { return s_incorrectColumns ?? (s_incorrectColumns = new Dictionary<string, string>()); }
            set { s_incorrectColumns = value; }
        }
        #endregion Methods 
    }
}
