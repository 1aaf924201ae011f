using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;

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
        /// Every current warning: those of the rules, of the tables and of the columns
        /// </summary>
        public List<LogEventArgs> AllWarnings()
        {
            var tables = GenerateCommon.Instance.Tables ?? new List<Table>();
            return WarningsCollection.Concat(tables.SelectMany(t => t.Warnings))
                .Concat(tables.SelectMany(t => t.Generator.Columns).Select(c => c.Warning).Where(w => w != null))
                .Distinct().ToList();
        }

        /// <summary>
        /// Shows the current warnings in the main window
        /// </summary>
        public void Manage()
        {
            if (MainForm.Instance == null)
                return;
            MainForm.Instance.ShowWarnings(AllWarnings());
            MainForm.Instance.Grid.GridView.LayoutChanged();
        }
    }
}
