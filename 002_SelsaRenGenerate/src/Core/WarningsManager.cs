using System.Collections.Generic;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.Generate.UI.Forms;

namespace SelsaRen.Generate.Core
{
    /// <summary>
    /// The warnings of the loaded tables and columns, and the rules that find them
    /// </summary>
    public class WarningsManager
    {
        private static readonly WarningsManager s_instance = new WarningsManager();

        public static WarningsManager Instance
        {
            get { return s_instance; }
        }

        public List<LogEventArgs> WarningsCollection { get; } = new List<LogEventArgs>();

        public Violations Violation { get; } = new Violations();

        public void Add(LogEventArgs warning)
        {
            if (!WarningsCollection.Contains(warning))
                WarningsCollection.Add(warning);
        }

        public void Remove(LogEventArgs warning)
        {
            WarningsCollection.Remove(warning);
        }

        public void Clear()
        {
            WarningsCollection.Clear();
        }

        /// <summary>
        /// Shows the current warnings in the main window
        /// </summary>
        public void Manage()
        {
            if (MainForm.Instance != null)
                MainForm.Instance.ShowWarnings(WarningsCollection);
        }
    }
}
