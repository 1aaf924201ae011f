/*
 * Base for output writers that pull rows either from a list of column generators or from an open
 * data reader and hand each row to the IDataWriter a subclass assigns. The constructor chosen
 * fixes the mode. The generator constructor leaves the reader null; the reader constructor leaves
 * the generator list null and records the reader's column names. GenerateOutput drives the row
 * loop and flushes the writer at the end, so DataWriter must be set before it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;

namespace SelsaRen.DataGenerator.OutputGenerators
{
    /// <summary>
    /// Writes rows, taken from column generators (one value each a row) or from a data reader, through a data writer
    /// </summary>
    public abstract class BaseOutputGenerator : IOutputGenerator
    {
        public enum OutputGeneratorType
        {
            GT_OUTPUT_SQL,
            GT_OUTPUT_XML,
            GT_OUTPUT_TEXT,
            GT_OUTPUT_JSON,
            GT_OUTPUT_EXCEL,
            GT_OUTPUT_LIVE
        }

        protected List<IGenerator> m_generators;
        protected IDataReader m_reader;
        protected IDataWriter m_dataWriter;
        /// <summary>
        /// Filled only by the reader constructor, with the reader's column names in field order.
        /// </summary>
        protected List<string> m_columns = new List<string>();

        protected BaseOutputGenerator(IEnumerable<IGenerator> generators)
        {
            m_generators = generators.ToList();
        }

        protected BaseOutputGenerator(IDataReader reader)
        {
            m_reader = reader;
            for (int i = 0; i < reader.FieldCount; i++)
                m_columns.Add(reader.GetName(i));
        }

        public EventHandler<DataGeneratorProject.OutputProgressEventArgs> ProgresssListener { get; set; }

        protected IDataWriter DataWriter
        {
            get { return m_dataWriter; }
            set { m_dataWriter = value; }
        }

        public IGenerator GetGenerator(int i)
        {
            return m_generators[i];
        }

        public IDataWriter GetDataWriter()
        {
            return m_dataWriter;
        }

        /// <summary>
        /// Writes a row a time until one of the generators (or the reader) has no more values
        /// </summary>
        public virtual void GenerateOutput(DataGeneratorProjectSettings projectSettings)
        {
            // In generator mode each generator gives an enumerator, requested with -1. All stops
            // at the first MoveNext that fails. With three generators where the second has 2
            // values and the others 5, two rows are written, and the third generator isn't
            // advanced on the final check. With no generators nothing is written.
            List<IEnumerator> enumerators = m_reader == null ? m_generators.Select(g => g.GetGeneratedData(-1)).ToList() : null;
            object[] values = m_reader == null ? null : new object[m_reader.FieldCount];
            while (m_reader != null ? m_reader.Read() : enumerators.Count > 0 && enumerators.All(e => e.MoveNext()))
            {
                if (m_reader != null)
                    m_reader.GetValues(values);
                // The reader mode reuses one array for every row, so each row is handed over as a
                // clone; the writer can hold rows until FlushBuffer.
                m_dataWriter.WriteNextRow(m_reader != null ? (object[])values.Clone() : enumerators.Select(e => e.Current).ToArray());
            }
            m_dataWriter.FlushBuffer();
        }

        public void GenerateOutput()
        {
            GenerateOutput(DataGeneratorProjectSettings.DEFAULT);
        }
    }
}
