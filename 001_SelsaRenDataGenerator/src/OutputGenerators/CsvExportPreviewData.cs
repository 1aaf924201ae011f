/*
 * Produces a text preview for one table. Each GetData call builds a new DataGeneratorProject and
 * returns its generated output for the text output type.
 */
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.OutputGenerators
{
    public class CsvExportPreviewData : IPreviewTestData
    {
        private Table m_table;

        public CsvExportPreviewData(Table table)
        {
            m_table = table;
        }

        public string GetData()
        {
            return new DataGeneratorProject().GenerateOutput(m_table, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT);
        }
    }
}
