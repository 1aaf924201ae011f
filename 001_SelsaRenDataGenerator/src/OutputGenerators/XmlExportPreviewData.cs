/*
 * Holds two preview sources, one for SQL and one for XML. Each keeps a table and, on every GetData
 * call, asks a new DataGeneratorProject for the output string of its type.
 */
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.OutputGenerators
{
    public class SqlExportPreviewData : IPreviewTestData
    {
        private Table m_table;

        public SqlExportPreviewData(Table table)
        {
            m_table = table;
        }

        public string GetData()
        {
            return new DataGeneratorProject().GenerateOutput(m_table, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL);
        }
    }

    /// <summary>
    /// Follows the same pattern as the SQL preview, differing only in the XML output type.
    /// </summary>
    public class XmlExportPreviewData : IPreviewTestData
    {
        private Table m_table;

        public XmlExportPreviewData(Table table)
        {
            m_table = table;
        }

        public string GetData()
        {
            return new DataGeneratorProject().GenerateOutput(m_table, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML);
        }
    }
}
