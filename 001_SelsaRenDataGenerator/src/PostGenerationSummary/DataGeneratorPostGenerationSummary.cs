using System;
using System.Collections.Generic;

namespace SelsaRen.DataGenerator.PostGenerationSummary
{
    /// <summary>
    /// What one generation run did: the tables and scripts in the order they ran
    /// </summary>
    public class DataGeneratorPostGenerationSummary
    {
        public DataGeneratorPostGenerationSummary()
        {
            PreProcessingScripts = new List<ProcessingScript>();
            PostProcessingScripts = new List<ProcessingScript>();
            SummaryObjects = new List<object>();
        }

        public string Server { get; set; }

        public string Database { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int TotalRows { get; set; }

        public List<ProcessingScript> PreProcessingScripts { get; private set; }

        public List<ProcessingScript> PostProcessingScripts { get; private set; }

        /// <summary>
        /// TableLevel and ProcessingScript entries
        /// </summary>
        public List<object> SummaryObjects { get; private set; }
    }

    /// <summary>
    /// A pre- or post-processing script run
    /// </summary>
    public class ProcessingScript
    {
        public string FileName { get; set; }

        public ScriptType Type { get; set; }

        public ScriptHierarchy Hierarchy { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// What the script threw, null when it ran through
        /// </summary>
        public Exception ProcessingException { get; set; }
    }

    /// <summary>
    /// One table's generation
    /// </summary>
    public class TableLevel
    {
        public string Name { get; set; }

        public double TotalTime { get; set; }

        public int TotalRows { get; set; }

        public int ExpectedNumberOfRows { get; set; }

        public Exception Exception { get; set; }
    }
}
