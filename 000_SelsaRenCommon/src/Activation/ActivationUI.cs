/*
 * Shows the trial notice at start-up and lets the user enter an activation key. The dialog reads
 * everything from the ActivationManager it is given: its text comes from the manager's State and
 * TrialDaysLeft, and OnActivate hands the trimmed key to the manager. ShowTrialNotice checks State
 * once before showing the form and once more after it closes, so a key accepted inside the dialog
 * changes the answer the caller gets.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI.Forms;

namespace SelsaRen.Activation
{
    /// <summary>
    /// The licence screens: the trial notice at the start, with activation by key
    /// </summary>
    public static class ActivationUI
    {
        /// <summary>
        /// Shows the days left of the trial (or that it is over) and offers activation.
        /// Returns false when the product may not run.
        /// </summary>
        public static bool ShowTrialNotice(IWin32Window owner, ActivationManager manager)
        {
            // An activated product gets no dialog at all.
            if (manager.State == ActivationState.Activated)
                return true;
            using (var form = new TrialNoticeForm(manager))
            {
                form.ShowDialog(owner);
            }
            // State is read again after the dialog closes, so a successful activation in it lets
            // an expired trial run. Closing an expired trial with Close or Escape returns false.
            return manager.State != ActivationState.TrialExpired;
        }

        private class TrialNoticeForm : XtraForm
        {
            private readonly ActivationManager m_manager;
            private readonly Label m_text = new Label { Dock = DockStyle.Top, Height = 60, Padding = new Padding(12), TextAlign = ContentAlignment.MiddleLeft };
            private readonly TextBox m_key = new TextBox { Left = 12, Top = 70, Width = 300 };
            private readonly Button m_activate = new Button { Text = "Activate", Left = 320, Top = 68, Width = 90 };
            private readonly Button m_continue = new Button { Left = 320, Top = 110, Width = 90, DialogResult = DialogResult.OK };

            public TrialNoticeForm(ActivationManager manager)
            {
                m_manager = manager;
                Text = ProductInfo.Instance.ProductName;
                ClientSize = new Size(424, 146);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                MaximizeBox = MinimizeBox = false;
                m_activate.Click += OnActivate;
                Controls.AddRange(new Control[] { m_text, m_key, m_activate, m_continue });
                // Enter and Escape both press m_continue, which closes with OK. Pressing Enter in
                // the key box therefore closes the dialog and does not activate.
                AcceptButton = CancelButton = m_continue;
                // ShowState runs only here, once, so the text is not refreshed after a failed
                // activation.
                ShowState();
            }

            private void ShowState()
            {
                // In the Trial state the text shows TrialDaysLeft, which is always at least 1
                // there, because a value of 0 makes the state TrialExpired.
                bool expired = m_manager.State == ActivationState.TrialExpired;
                m_text.Text = expired
                    ? "Your trial has expired. Enter an activation key to go on using the product."
                    : string.Format(CultureInfo.CurrentCulture, "You are using a trial version. {0} days of your trial are left.", m_manager.TrialDaysLeft);
                m_continue.Text = expired ? "Close" : "Continue";
            }

            private void OnActivate(object sender, EventArgs e)
            {
                string message;
                // The key is trimmed before it is sent. On failure the manager's message is shown,
                // and the dialog stays open for another try.
                if (m_manager.Activate(m_key.Text.Trim(), out message))
                {
                    // Setting DialogResult closes the modal dialog. ShowTrialNotice then sees the
                    // Activated state and returns true.
                    DialogResult = DialogResult.OK;
                    return;
                }
                MetroMessage.Warning(this, message);
            }
        }
    }
}
