/*
 * Produces a JSON preview for one table. Each GetData call builds a new DataGeneratorProject and
 * returns its generated output for the JSON output type.
 */
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.OutputGenerators
{
    public class JsonExportPreviewData : IPreviewTestData
    {
        private Table m_table;

        public JsonExportPreviewData(Table table)
        {
            m_table = table;
        }

        public string GetData()
        {
            return new DataGeneratorProject().GenerateOutput(m_table, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON);
        }
    }
}
