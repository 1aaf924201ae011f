/*
 * Collects the figures of one run and sends them as a single telemetry feature event. SetData
 * counts the tables, Start restarts the stopwatch, and Finished stops it, stores the row total and
 * sends. The table count is kept from the last SetData call, so a sensor reused without calling it
 * again reports the earlier count.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using SelsaRen.Common.ReactiveTelemetry;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.Generate.Core.ApplicationTelemetry.Sensors
{
    /// <summary>
    /// Reports a generation or export run: how many tables, how many rows, how long
    /// </summary>
    public class DataGenerationFeatureSensor : ISensor
    {
        private readonly string m_category;
        private readonly string m_featureName;
        private readonly Stopwatch m_watch = new Stopwatch();
        private int m_tables;
        private int m_rows;

        public DataGenerationFeatureSensor(string category, string featureName)
        {
            m_category = category;
            m_featureName = featureName;
        }

        public void SetData(List<Table> tables)
        {
            // Only checked tables count, and a null list gives 0; for example, three tables with
            // two checked gives 2.
            m_tables = tables == null ? 0 : tables.Count(t => t.Checked);
        }

        public void Start()
        {
            // Restart sets elapsed time back to zero, so a reused sensor times only the latest
            // run.
            m_watch.Restart();
        }

        public void Finished(int totalRows)
        {
            m_watch.Stop();
            m_rows = totalRows;
            SendMetric();
        }

        public void SendMetric()
        {
            // Invariant culture keeps the numbers free of locale digit grouping, for example 12000
            // rather than "12,000".
            Telemetry.Instance.FeatureClick(m_category, m_featureName, new Dictionary<string, string>
            {
                { "Tables", m_tables.ToString(CultureInfo.InvariantCulture) },
                { "Rows", m_rows.ToString(CultureInfo.InvariantCulture) },
                { "Milliseconds", m_watch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) }
            });
        }
    }
}
