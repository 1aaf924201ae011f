using System.Collections.Generic;

namespace SelsaRen.Common.UI
{
    /// <summary>
    /// The work a ProgressForm runs: its steps, the work itself (on a worker thread) and its cancelling
    /// </summary>
    public interface IProgressInfo
    {
        IProgressUpdate ProgressUpdate { get; set; }

        List<string> InitializeSteps();

        bool StartWork();

        void CancelWork();
    }

    /// <summary>
    /// How the work reports to its ProgressForm
    /// </summary>
    public interface IProgressUpdate
    {
        void StartStep(int maxSteps);

        void SetProgress(int value);

        void ReportError(string message);
    }
}
