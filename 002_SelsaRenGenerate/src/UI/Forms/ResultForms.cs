/*
 * Shows results in modal list dialogs. A base form lays out a label, a details list and a row of
 * result buttons, and its subclasses only name the columns and add rows. One subclass turns each
 * operation of a generation plan into an action, object and description row, sorted by action
 * name. Another fills its label and rows from a generation summary just before it shows itself
 * over the main form, and a third lists the files of an export. A separate notice form shows one
 * text with an OK button, and NoticeContent must be called before it is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.Common.Misc;
using SelsaRen.DataGenerator.ActionPlan;
using SelsaRen.DataGenerator.PostGenerationSummary;
using SelsaRen.Generate.Core;

namespace SelsaRen.Generate.UI.Forms
{
    /// <summary>
    /// A dialog with a list and the buttons below it
    /// </summary>
    public class ListFormDx : XtraForm
    {
        /// <summary>
        /// Buttons appear left to right in the order passed: the panel flows right to left, so they
        /// are added reversed, and for (OK, Cancel) Cancel is added first and sits at the right. OK
        /// becomes the Enter button and Cancel the Esc button, and each button's text is its
        /// DialogResult name.
        /// </summary>
        protected ListFormDx(string title, string text, params DialogResult[] buttons)
        {
            Text = title;
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterParent;
            var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            foreach (DialogResult result in buttons.AsEnumerable().Reverse())
            {
                var button = new Button { Text = result.ToString(), DialogResult = result, Width = 90 };
                buttonPanel.Controls.Add(button);
                if (result == DialogResult.OK)
                    AcceptButton = button;
                if (result == DialogResult.Cancel)
                    CancelButton = button;
            }
            // The list is added before the label and the panel because WinForms docks controls in
            // reverse order of their index: the panel takes the bottom, the label the top, and the
            // list fills what is left.
            List = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            Controls.Add(List);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 40, Text = text, Padding = new Padding(6), TextAlign = ContentAlignment.MiddleLeft });
            Controls.Add(buttonPanel);
        }

        protected ListView List { get; private set; }

        /// <summary>
        /// A width of -2 sizes each column to its header text; the widths are set again once the
        /// form is shown.
        /// </summary>
        protected void SetColumns(params string[] headers)
        {
            foreach (string header in headers)
                List.Columns.Add(header, -2);
        }

        /// <summary>
        /// The first value becomes the item text and the rest become its subitems, in column order;
        /// each value is turned into text with the current culture, so a null shows as an empty
        /// cell.
        /// </summary>
        protected void AddRow(params object[] values)
        {
            List.Items.Add(new ListViewItem(values.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)).ToArray()));
        }

        /// <summary>
        /// This runs after the constructors and ShowDialog(summary) have added the rows, so the
        /// widths are set once the list is complete.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            List.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }
    }

    /// <summary>
    /// What a generation into the database will do, step by step; OK goes on
    /// </summary>
    public class ActionPlanFormDx : ListFormDx
    {
        public ActionPlanFormDx(DataGeneratorActionPlan plan)
            : base(ProductInfo.Instance.ProductName + " - Action plan", "These actions will be run against the database:", DialogResult.OK, DialogResult.Cancel)
        {
            SetColumns("Action", "Object", "Description");
            // List.Sort is not stable, so operations with the same action name may not keep their
            // plan order; the comparer is the non-generic IComparer and gets the names as objects.
            var actions = plan.ActionPlan.Select(ToCatalog).ToList();
            IComparer comparer = new ActionNameComparer();
            actions.Sort((x, y) => comparer.Compare(x.ActionName, y.ActionName));
            foreach (ActionPlanCatalog action in actions)
                AddRow(action.ActionName, action.Object, action.Description);
        }

        /// <summary>
        /// Object starts as the operation's object in text form, and script operations replace it
        /// with the script file. Row counts use the n0 format, so 12345 becomes "12,345 rows" under
        /// an English culture. Each constraint or trigger type takes its verb from IsDisabling, so
        /// the same type can show as either disabling or enabling; any type not listed gets the
        /// backing-up label.
        /// </summary>
        private static ActionPlanCatalog ToCatalog(OperationBase operation)
        {
            var catalog = new ActionPlanCatalog { ActionType = operation.Type, Object = Convert.ToString(operation.Object, CultureInfo.CurrentCulture), Enable = true };
            switch (operation.Type)
            {
                case OperationType.PRE_EXECUTION_SCRIPT:
                    catalog.ActionName = "Pre execution script";
                    catalog.Object = ((AdditionalScriptOperation)operation).ScriptFile;
                    break;
                case OperationType.POST_EXECUTION_SCRIPT:
                    catalog.ActionName = "Post execution script";
                    catalog.Object = ((AdditionalScriptOperation)operation).ScriptFile;
                    break;
                case OperationType.INSERTING_ROWS:
                    catalog.ActionName = "Inserting rows";
                    catalog.Description = string.Format(CultureInfo.CurrentCulture, "{0:n0} rows", ((OperationInserting)operation).CountRows);
                    break;
                case OperationType.CLEARING_DATA:
                    catalog.ActionName = "Clearing data";
                    catalog.Description = string.Format(CultureInfo.CurrentCulture, "{0:n0} rows", ((OperationClearingData)operation).RowCount);
                    break;
                case OperationType.DISABLING_CHECK_CONSTRAINT:
                    var check = (OperationDisablingCheckConstraint)operation;
                    catalog.ActionName = check.IsDisabling ? "Disabling check constraints" : "Enabling check constraints";
                    catalog.Description = check.ConstraintName;
                    break;
                case OperationType.DISABLING_INSERT_TRIGGERS:
                    var insert = (OperationDisablingInsertTriggers)operation;
                    catalog.ActionName = insert.IsDisabling ? "Disabling insert triggers" : "Enabling insert triggers";
                    catalog.Description = insert.ConstraintName;
                    break;
                case OperationType.DISABLING_DELETE_TRIGGERS:
                    var delete = (OperationDisablingDeleteTriggers)operation;
                    catalog.ActionName = delete.IsDisabling ? "Disabling delete triggers" : "Enabling delete triggers";
                    catalog.Description = delete.ConstraintName;
                    break;
                default:
                    catalog.ActionName = "Backing up database";
                    break;
            }
            return catalog;
        }
    }

    /// <summary>
    /// What a generation into the database did: the scripts and, per table, the rows inserted and any error
    /// </summary>
    public class PostGenerationSummaryFormDx : ListFormDx
    {
        public PostGenerationSummaryFormDx()
            : base(ProductInfo.Instance.ProductName + " - Summary", string.Empty, DialogResult.OK)
        {
            SetColumns("Object", "Expected rows", "Inserted rows", "Result");
        }

        /// <summary>
        /// The base constructor adds the only Label, so First() finds it, and its text reads like
        /// "srv.db: 1,234 rows in " followed by the elapsed time. Pre-processing scripts come
        /// first, then post-processing scripts, then only the summary objects that are TableLevel.
        /// Each row shows the exception message or Succeeded.
        /// </summary>
        public DialogResult ShowDialog(DataGeneratorPostGenerationSummary summary)
        {
            Controls.OfType<Label>().First().Text = string.Format(CultureInfo.CurrentCulture, "{0}.{1}: {2:n0} rows in {3}",
                summary.Server, summary.Database, summary.TotalRows, summary.EndTime - summary.StartTime);
            foreach (ProcessingScript script in summary.PreProcessingScripts.Concat(summary.PostProcessingScripts))
                AddRow(script.FileName, string.Empty, string.Empty, script.ProcessingException == null ? "Succeeded" : script.ProcessingException.Message);
            foreach (TableLevel table in summary.SummaryObjects.OfType<TableLevel>())
                AddRow(table.Name, table.ExpectedNumberOfRows, table.TotalRows, table.Exception == null ? "Succeeded" : table.Exception.Message);
            return ShowDialog(MainForm.Instance);
        }
    }

    /// <summary>
    /// The files an export wrote
    /// </summary>
    public class ResultsFormDx : ListFormDx
    {
        /// <summary>
        /// The label gives the count with n0 grouping and the export type's name, such as "1,000
        /// rows exported to" followed by the type; each path becomes one row.
        /// </summary>
        public ResultsFormDx(StringCollection paths, string title, ExportType type, int totalRows)
            : base(title, string.Format(CultureInfo.CurrentCulture, "{0:n0} rows exported to {1}:", totalRows, type), DialogResult.OK)
        {
            SetColumns("File");
            foreach (string path in paths)
                AddRow(path);
        }
    }

    /// <summary>
    /// Tells that the edition does not allow what was asked
    /// </summary>
    public class CommunityEditionNoticeForm : XtraForm
    {
        private readonly Label m_text = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };

        /// <summary>
        /// The text label is added first, so the OK button is docked first and takes the bottom
        /// while the label fills the rest; Enter presses OK.
        /// </summary>
        public CommunityEditionNoticeForm()
        {
            ClientSize = new Size(470, 140);
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(m_text);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        /// <summary>
        /// Call this before showing the form; the title becomes the product name followed by the
        /// edition.
        /// </summary>
        public void NoticeContent(string edition, string text)
        {
            Text = ProductInfo.Instance.ProductName + " " + edition;
            m_text.Text = text;
        }
    }
}
