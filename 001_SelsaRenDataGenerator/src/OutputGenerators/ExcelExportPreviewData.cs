/*
 * Produces an Excel-type preview for one table. Each GetData call builds a new
 * DataGeneratorProject and returns its generated output for the Excel output type as a string.
 */
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.OutputGenerators
{
    public class ExcelExportPreviewData : IPreviewTestData
    {
        private Table m_table;

        public ExcelExportPreviewData(Table table)
        {
            m_table = table;
        }

        public string GetData()
        {
            return new DataGeneratorProject().GenerateOutput(m_table, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_EXCEL);
        }
    }
}
