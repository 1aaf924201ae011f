/*
 * Connects a project's progress events to a progress bar form and runs the loading work on a
 * background thread. StartWork creates a project if none is set and subscribes to its stage,
 * progress and cancel events. It then runs the OnStartWork handlers on a thread named
 * "LoadingThread" and waits for that thread to end. Afterwards it finishes the current form step
 * and unsubscribes. StageStart opens form steps, UpdateProgress turns item counts into a
 * percentage, and CancelProgress marks the form as cancelled and aborts the worker.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Enums;
using SelsaRen.Generate.Properties;

namespace SelsaRen.Generate.UI
{
    internal class LoadingProgressInfo : IProgressInfo2
    {
        internal delegate void DelegateOnStartWork();

        /// <summary>
        /// Default step names returned by InitializeSteps until SetSteps replaces the array.
        /// </summary>
        private string[] m_nameOfSteps = {
                                                    GuiStrings.CONNECTING,
                                                    GuiStrings.LOADING_METADATA
                                                };

        internal LoadingProgressInfo()
        {
            Stage = ProgressStage.Undefined;
        }

        private ProgressBarForm m_pbf;
        private DateTime m_prevUpdateProgress = DateTime.Now;
        internal event DelegateOnStartWork OnStartWork;
        private long m_currentProgress;
        private long m_progresCount;
        private Thread m_worker;

        public string[] InitializeSteps()
        {
            return m_nameOfSteps;
        }

        public ProgressBarForm ProgressForm
        {
            set { m_pbf = value; }
        }

        internal GenerateProject Project { get; set; }

        public ProgressStage Stage;

        internal bool Refresh { get; set; }
        public void SetSteps(string[] steps)
        {
            m_nameOfSteps = steps;
        }

        /// <summary>
        /// Aborts the worker, then waits up to 150 ms for it to end; Join throws on a thread that
        /// was never started, hence the state check.
        /// </summary>
        public void CancelWork()
        {
            if (m_worker != null)
            {
                m_worker.Abort();
                if (m_worker.ThreadState!= ThreadState.Unstarted)
                {
                    m_worker.Join(150);
                }
            }
        }
       
        /// <summary>
        /// The counters are reset on every call, even when the stage has not changed, so a repeated
        /// stage restarts the count without opening a new form step.
        /// </summary>
        private void StageStart(ProgressStage stage, string text, long countItems)
        {
            m_currentProgress = 0;
            m_progresCount = countItems;

            if (stage == Stage)
            {
                return;
            }

            switch (stage)
            {
                case ProgressStage.Connecting:
                    m_pbf.WorkingMessage = GuiStrings.CONNECTING_PLEASE_WAIT;
                    m_pbf.StartStep(text);
                    Stage = ProgressStage.Connecting;
                    Application.DoEvents();
                    break;
                case ProgressStage.Loading:
                    // Only the Loading stage closes the previous step before starting its own.
                    m_pbf.FinishStep();
                    m_pbf.WorkingMessage = GuiStrings.LOADING_PLEASE_WAIT;
                    m_pbf.StartStep(text, (int)countItems, false);
                    Stage = ProgressStage.Loading;
                    Application.DoEvents();
                    break;
                case ProgressStage.Exporting:
                    m_pbf.WorkingMessage = GuiStrings.EXPORTING_PLEASE_WAIT;
                    m_pbf.StartStep(text, (int)countItems, false);
                    Stage = ProgressStage.Exporting;
                    Application.DoEvents();
                    break;

            }
        }

        private void UpdateProgress(string text)
        {
            if (Stage == ProgressStage.Connecting || Stage == ProgressStage.Undefined)
            {
                m_pbf.SetStepProgress(text);
            }
            else
            {
                // Percentage of items done minus one, e.g. 50 of 200 items gives (50 / 200) * 100
                // - 1 = 24.
                m_pbf.SetStepProgress(text, (int)(((double)m_currentProgress / m_progresCount) * 100) - 1);
            }
            m_prevUpdateProgress = DateTime.Now;
            // The counter rises after the update, so each call shows the count of items done
            // before it.
            m_currentProgress ++;
        }

        public void StartWork()
        {
            if (Project == null)
            {
                Project = new GenerateProject();
            }
            
            Project.OnStageStart += StageStart;
            Project.OnUpdateProgress += UpdateProgress;
            Project.OnCancelProgress += CancelProgress;
            m_worker = new Thread(StartWorkInternal) { Name = "LoadingThread" };
            m_worker.Start();

            // Polls every 500 ms, so StartWork returns only after the worker thread has ended.
            while (m_worker.IsAlive)
            {
                Thread.Sleep(500);
            }
            try
            {
                //Close progress bar
                if (!m_pbf.IsDisposed)
                {
                    m_pbf.FinishStep();
                }
                
                // Unsubscribing keeps a Project reused by a later StartWork call from calling this
                // instance's handlers twice.
                Project.OnCancelProgress -= CancelProgress;
                Project.OnStageStart -= StageStart;
                Project.OnUpdateProgress -= UpdateProgress;
            }
            catch (Exception ex)
            {
                if(m_pbf != null)
                {
                    m_pbf.ReportError("Error", ex.Message);
                }
            }   
        }

        private void StartWorkInternal()
        {
            if (OnStartWork != null)
            {
                OnStartWork();
            }
        }

        private void CancelProgress()
       {
           // The form is marked as cancelled before the worker is aborted.
           m_pbf.DialogResult = DialogResult.Cancel;
           CancelWork();
       }
    }
}
