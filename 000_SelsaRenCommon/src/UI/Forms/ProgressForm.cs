/*
 * Two dialogs that show the progress of some work, each captioned with the product name.
 * ProgressForm registers itself as the work's IProgressUpdate, lists the steps from
 * InitializeSteps and runs StartWork on a background thread. The thread starts when the form is
 * shown or when Start is clicked. Updates from the work are posted to the UI thread, and the
 * dialog result records how the work ended. ProgressBarForm instead runs an IProgressInfo2's
 * StartWork on the UI thread from its Shown event, and the work calls the form's step methods
 * directly.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.Common.Misc;

namespace SelsaRen.Common.UI.Forms
{
    /// <summary>
    /// A modal dialog that runs an IProgressInfo's work on a worker thread and shows its steps and progress.
    /// It closes with OK when the work ends, Abort after an error and Cancel when the user stops it.
    /// </summary>
    public class ProgressForm : XtraForm, IProgressUpdate
    {
        private readonly IProgressInfo m_info;
        private readonly bool m_autoStart;
        private readonly Label m_step = new Label { Left = 12, Top = 12, Width = 396, Height = 36 };
        private readonly ProgressBar m_bar = new ProgressBar { Left = 12, Top = 52, Width = 396, Height = 20, Style = ProgressBarStyle.Marquee };
        private readonly Button m_start = new Button { Text = "Start", Left = 238, Top = 84, Width = 80 };
        private readonly Button m_cancel = new Button { Text = "Cancel", Left = 328, Top = 84, Width = 80 };
        /// <summary>
        /// Written on the worker thread by a thrown exception or by ReportError, and read by Finish
        /// on the UI thread; any non-null value turns the result into Abort.
        /// </summary>
        private string m_error;

        public ProgressForm(IProgressInfo info, bool autoStart)
        {
            m_info = info;
            m_autoStart = autoStart;
            // The form is registered before InitializeSteps, so the work can report to it from the
            // start; the steps go one per line, and a null or empty list leaves the label blank.
            info.ProgressUpdate = this;
            var steps = info.InitializeSteps();
            m_step.Text = steps != null && steps.Count > 0 ? string.Join(Environment.NewLine, steps) : string.Empty;
            Text = ProductInfo.Instance.ProductName;
            ClientSize = new Size(420, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            // With autoStart, the Start button is hidden and OnShown starts the work; otherwise
            // the user's click starts it.
            m_start.Visible = !autoStart;
            m_start.Click += (sender, e) => StartWorker();
            m_cancel.Click += OnCancel;
            Controls.AddRange(new Control[] { m_step, m_bar, m_start, m_cancel });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_autoStart)
                StartWorker();
        }

        private void StartWorker()
        {
            // Disabled at once so that a second click cannot start a second worker thread.
            m_start.Enabled = false;
            // A background thread, so an unfinished worker does not keep the process alive after
            // the UI has gone.
            var worker = new Thread(() =>
            {
                try
                {
                    m_info.StartWork();
                }
                catch (Exception ex)
                {
                    m_error = ex.Message;
                }
                finally
                {
                    // Finish runs whatever the outcome, and it is posted to the UI thread because
                    // DialogResult must be set there.
                    OnUiThread(Finish);
                }
            }) { IsBackground = true, Name = "ProgressWorker" };
            worker.Start();
        }

        private void Finish()
        {
            // After Cancel the result is already Cancel, so a worker that ends later does not
            // replace it; otherwise the result is OK, or Abort if m_error was set.
            if (DialogResult == DialogResult.None)
                DialogResult = m_error == null ? DialogResult.OK : DialogResult.Abort;
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // CancelWork only asks the work to stop; the dialog closes at once without waiting for
            // the worker thread.
            m_info.CancelWork();
            DialogResult = DialogResult.Cancel;
        }

        private void OnUiThread(Action action)
        {
            // Calls that arrive after disposal or before the handle exists are dropped, because
            // BeginInvoke needs a live handle.
            if (IsDisposed || !IsHandleCreated)
                return;
            // From the worker, the action is queued with BeginInvoke, so the worker does not wait
            // for the UI.
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }

        public void StartStep(int maxSteps)
        {
            OnUiThread(() =>
            {
                // A positive maxSteps gives a bar from 0 to maxSteps; zero or less gives a
                // marquee, and Maximum is kept at 1 so that it stays valid.
                m_bar.Style = maxSteps > 0 ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
                m_bar.Maximum = Math.Max(maxSteps, 1);
                m_bar.Value = 0;
            });
        }

        public void SetProgress(int value)
        {
            // The value is clamped into the bar's range because an out-of-range Value throws: with
            // Maximum 100, 150 shows 100 and -5 shows 0.
            OnUiThread(() => m_bar.Value = Math.Max(m_bar.Minimum, Math.Min(m_bar.Maximum, value)));
        }

        public void ReportError(string message)
        {
            // Recorded at once, so the dialog ends with Abort even if the work then returns
            // normally; the warning itself is posted to the UI thread.
            m_error = message;
            OnUiThread(() => MetroMessage.Warning(this, message));
        }
    }

    /// <summary>
    /// The work a ProgressBarForm shows: its named steps, started and cancelled by the form
    /// </summary>
    public interface IProgressInfo2
    {
        /// <summary>
        /// Set by the ProgressBarForm constructor so that the work can call back into the form.
        /// </summary>
        ProgressBarForm ProgressForm { set; }

        string[] InitializeSteps();

        void StartWork();

        void CancelWork();
    }

    /// <summary>
    /// A dialog that lists the steps of an IProgressInfo2 and the progress of the current one
    /// </summary>
    public class ProgressBarForm : XtraForm
    {
        private readonly Label m_message = new Label { Left = 12, Top = 8, Width = 396, Height = 20 };
        private readonly Label m_step = new Label { Left = 12, Top = 32, Width = 396, Height = 36 };
        private readonly ProgressBar m_bar = new ProgressBar { Left = 12, Top = 72, Width = 396, Height = 20 };

        public ProgressBarForm(IProgressInfo2 info)
        {
            info.ProgressForm = this;
            Text = ProductInfo.Instance.ProductName;
            ClientSize = new Size(420, 104);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { m_message, m_step, m_bar });
            // StartWork runs on the UI thread inside Shown, so the UI thread is busy until it
            // returns; OK is set afterwards unless the work has already chosen a result.
            Shown += (sender, e) =>
            {
                info.StartWork();
                if (DialogResult == DialogResult.None)
                    DialogResult = DialogResult.OK;
            };
        }

        public string WorkingMessage
        {
            set { m_message.Text = value; }
        }

        public void StartStep(string text)
        {
            StartStep(text, 0, true);
        }

        public void StartStep(string text, int max, bool marquee)
        {
            m_step.Text = text;
            m_bar.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            // Maximum is fixed at 100 here, so the values given to SetStepProgress are
            // percentages.
            m_bar.Maximum = 100;
            m_bar.Value = 0;
        }

        public void SetStepProgress(string text)
        {
            m_step.Text = text;
        }

        public void SetStepProgress(string text, int percent)
        {
            m_step.Text = text;
            // Clamped to 0..100, so 120 shows a full bar.
            m_bar.Value = Math.Max(0, Math.Min(100, percent));
        }

        public void FinishStep()
        {
            m_bar.Value = m_bar.Maximum;
        }

        public void ReportError(string title, string text)
        {
            MetroMessage.Warning(this, title + ": " + text);
        }
    }
}
