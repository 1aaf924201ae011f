using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Controls;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SelsaRen.Generate.UI
{
    /// <summary>
    /// Loading screen for SelsaRen Generate
    /// </summary>
    internal class LoadingProgressInfo2 : IProgressInfo
    {
        private System.Threading.Thread m_worker;
        /// <summary>
        /// CancelWork sets this on one thread and StartWork reads it after the worker ends on
        /// another, so it is volatile.
        /// </summary>
        private volatile bool m_aborted;

        /// <summary>
        /// Occurs when [start work internal].
        /// </summary>
        public event EventHandler StartWorkInternal;

        /// <summary>
        /// Gets or sets the steps.
        /// </summary>
        /// <value>
        /// The steps.
        /// </value>
        public List<string> Steps { get; set; }

        /// <summary>
        /// Gets or sets the progress update.
        /// </summary>
        /// <value>
        /// The progress update.
        /// </value>
        public IProgressUpdate ProgressUpdate { get; set; }

        /// <summary>
        /// Cancels the work.
        /// </summary>
        public void CancelWork()
        {
            if (m_worker != null)
            {
                m_aborted = true;
                m_worker.Abort();
                // Join throws on a thread that was never started, so the 150 ms wait is only made
                // once the thread has been started.
                if (m_worker.ThreadState != ThreadState.Unstarted)
                    m_worker.Join(150);
            }
        }

        /// <summary>
        /// Initializes the steps.
        /// </summary>
        /// <returns></returns>
        public List<string> InitializeSteps()
        {
            return Steps;
        }

        /// <summary>
        /// Starts the work.
        /// </summary>
        /// <returns>
        /// True if process work is aborted
        /// </returns>
        public bool StartWork()
        {
            // The flag is reset on every run, so the return value reflects only a cancel made
            // during this call.
            m_aborted = false;
            m_worker = new System.Threading.Thread(OnStartWorkInternal) { Name = "LoadingThread" };
            m_worker.Start();
            // Blocks the caller and polls every 500 ms. The return can therefore lag the worker's
            // end by up to half a second.
            while (m_worker.IsAlive)
            {
                System.Threading.Thread.Sleep(500);
            }

            return m_aborted;
        }

        /// <summary>
        /// Raises the start work event.
        /// </summary>
        public virtual void OnStartWorkInternal()
        {
            if (StartWorkInternal != null)
            {
                StartWorkInternal(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the step.
        /// </summary>
        /// <param name="maxSteps">The max steps.</param>
        public void StartStep(int maxSteps = 0)
        {
            if (ProgressUpdate != null)
            {
                ProgressUpdate.StartStep(maxSteps);
            }
        }
    }
}
