/*
 * Static helpers that turn a table plus its value generators into one export string per format.
 * Each method derives column names from table.Generator.Columns and passes them, with the
 * generators, to the matching output generator. It then returns that generator's GetData result,
 * and no file is written. Only the XML path filters columns and carries CLR types, since its
 * header records a type for each field.
 */
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators.Excel;
using SelsaRen.DataGenerator.OutputGenerators.Json;
using SelsaRen.DataGenerator.OutputGenerators.Sql;
using SelsaRen.DataGenerator.OutputGenerators.Text;
using SelsaRen.DataGenerator.OutputGenerators.Xml;
using System.Linq;

namespace SelsaRen.DataGenerator.OutputGenerators
{
    public class Outputs
    {

        /// <summary>
        /// Returns the raw csv data for a table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="generators"></param>
        /// <returns></returns>
        internal static string GetCsvData(Table table, System.Collections.Generic.IEnumerable<SelsaRen.DataGenerator.Generators.IGenerator> generators)
        {
            // Every column is included whether checked or not. Each is named by its ToString text,
            // in the order of table.Generator.Columns.
            var selectedColumns = from c in table.Generator.Columns select c.ToString();
            System.Collections.Generic.List<string> columns = selectedColumns.ToList();
            // The table's ToString text is passed as the table name, alongside the column list.
            TextOutputGenerator generator = new TextOutputGenerator(generators, table.ToString(), columns);
            return generator.GetData();
        }

        /// <summary>
        /// Returns the raw Sql data for a table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="generators"></param>
        /// <returns></returns>
        internal static string GetSqlData(Table table, System.Collections.Generic.IEnumerable<SelsaRen.DataGenerator.Generators.IGenerator> generators)
        {
            var a = from c in table.Generator.Columns select c.ToString();
            var outputColumns = a.ToArray();

            // The SQL generator receives the Table object itself, not just its name, together with
            // the column array.
            var sqlOutput = new SqlFileOutputGenerator(generators,
                                                             table,
                                                             outputColumns);

            return sqlOutput.GetData();

        }
        /// <summary>
        /// Returns the raw xml data for a table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="generators"></param>
        /// <returns></returns>
        internal static string GetXmlData(Table table, System.Collections.Generic.IEnumerable<SelsaRen.DataGenerator.Generators.IGenerator> generators)
        {
            //sets up column info with correct datatypes
            System.Collections.Generic.Dictionary<string, System.Type> colInfo = new System.Collections.Generic.Dictionary<string, System.Type>();

            // Only checked columns enter the XML metadata, and a column whose BaseColumn is
            // computed is skipped altogether.
            foreach (var c in table.Generator.Columns)
            {
                if (c.Checked)
                {
                    // Names lose every space, so "Order Date" becomes "OrderDate". Dictionary.Add
                    // throws ArgumentException if two columns collapse to the same key, such as "A
                    // B" and "AB".
                    if (c.BaseColumn == null)
                        colInfo.Add(c.ToString().Replace(" ", string.Empty), c.CSharpType);
                    else if (!c.BaseColumn.IsComputed)
                        colInfo.Add(c.BaseColumn.Name.Replace(" ", string.Empty), c.CSharpType);
                }
            }

            // This constructor gives the XML writer an empty file name, so the output is built as
            // a string by GetData rather than saved.
            XmlOutputGenerator xmlGenerator = new XmlOutputGenerator(generators,
                colInfo, table.ToString());
            return xmlGenerator.GetData();
        }

        /// <summary>
        /// Returns the raw Json data for a table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="generators"></param>
        /// <returns></returns>
        internal static string GetJsonData(Table table, System.Collections.Generic.IEnumerable<SelsaRen.DataGenerator.Generators.IGenerator> generators)
        {
            var a = from c in table.Generator.Columns select c.ToString();
            var outputColumns = a.ToArray();

            // JSON output, like SQL, receives the Table object and the ToString name of every
            // column.
            var sqlOutput = new JsonFileOutputGenerator(generators,
                                                             table,
                                                             outputColumns);
            return sqlOutput.GetData();
        }

        /// <summary>
        /// Returns the raw Excel data for a table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="generators"></param>
        /// <returns></returns>
        internal static string GetExcelData(Table table, System.Collections.Generic.IEnumerable<SelsaRen.DataGenerator.Generators.IGenerator> generators)
        {
            var a = from c in table.Generator.Columns select c.ToString();
            var outputColumns = a.ToArray();

            // Only the Excel generator takes project settings here, and it always gets
            // DataGeneratorProjectSettings.DEFAULT.
            var sqlOutput = new ExcelOutputGenerator(generators,
                                                             table,
                                                             outputColumns, DataGeneratorProjectSettings.DEFAULT);
            return sqlOutput.GetData();
        }
    }
}
