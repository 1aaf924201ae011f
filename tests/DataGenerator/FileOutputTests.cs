/*
 * Builds a DataGeneratorProject from a two-table script and has it write CSV, JSON, XML and Excel
 * files. Each test reads the file back with a matching library and compares it with the preview
 * the program shows. GlobalOptions.Instance is static, so the constructor replaces it before every
 * test. The tests then change options on it and generate again to see what each option changes.
 * GenerateOutput overwrites the same file path each time, and the new content is read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.DataSource.File;
using SelsaRen.DataGenerator.OutputGenerators;
using Xunit;

namespace SelsaRen.Tests.DataGenerator
{
    /// <summary>
    /// The CSV, JSON, XML and Excel outputs of a script schema, read back; the previews show what the files hold
    /// </summary>
    public class FileOutputTests : IDisposable
    {
        private const string Schema = @"
CREATE TABLE Item (Code varchar(8) NOT NULL, Qty int NOT NULL, Made datetime NOT NULL, Bin varbinary(4) NOT NULL, Ok bit NOT NULL)
CREATE TABLE Tag (Label varchar(10) NOT NULL)";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, which
        /// Dispose removes.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly DataGeneratorProject m_project;

        public FileOutputTests()
        {
            Directory.CreateDirectory(m_dir);
            // A fresh options object keeps a delimiter, header, JSON mode or namespace set by one
            // test from reaching the next.
            GlobalOptions.Instance = new GlobalOptions();
            File.WriteAllText(Path.Combine(m_dir, "shop.sql"), Schema);
            m_project = DataGeneratorProject.GetDataFromScript(Path.Combine(m_dir, "shop.sql"));
            // SortedTables is filled from getSortedList before any call to GenerateOutput.
            m_project.SortedTables = m_project.getSortedList();
            // Five rows in each of the two tables make the 10 rows that Generate expects
            // GenerateOutput to report.
            m_project.Tables.ForEach(t => t.CountRows = 5);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// GenerateOutput writes one file per table, named after the table with the format's
        /// extension, and returns the total row count of 5 × 2 = 10. Each written path is added to
        /// FilePaths.
        /// </summary>
        private string Generate(BaseOutputGenerator.OutputGeneratorType type, string file)
        {
            Assert.Equal(10, m_project.GenerateOutput(m_dir, type));
            Assert.Contains(Path.Combine(m_dir, file), m_project.FilePaths.Cast<string>());
            return Path.Combine(m_dir, file);
        }

        [Fact]
        public void CsvHasTheDelimiterAndHeadersAsSet()
        {
            GlobalOptions.Instance.CsvOptions.Delimiter = ';';
            string file = Generate(BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT, "Item.csv");

            string[][] rows = CsvFileParser.ParseFile(file, ';');
            Assert.Equal(new[] { "Code", "Qty", "Made", "Bin", "Ok" }, rows[0]);
            Assert.Equal(5, rows.Length - 1);
            // datetime is written as day-month name-year, varbinary as upper-case hex pairs and
            // bit as True or False.
            Assert.All(rows.Skip(1), r => Assert.Matches("^[0-9]{2}-[A-Z][a-z]{2}-[0-9]{4}$", r[2]));
            Assert.All(rows.Skip(1), r => Assert.Matches("^([0-9A-F]{2})+$", r[3]));
            Assert.All(rows.Skip(1), r => Assert.Contains(r[4], new[] { "True", "False" }));
            // The preview must match the file text exactly, apart from the whitespace at either
            // end.
            Assert.Equal(File.ReadAllText(file).Trim(), new CsvExportPreviewData(m_project.Tables[0]).GetData().Trim());

            GlobalOptions.Instance.CsvOptions.ShowColumnHeaders = false;
            m_project.GenerateOutput(m_dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT);
            // With headers off, the rewritten file holds only the 5 data lines.
            Assert.Equal(5, File.ReadAllLines(file).Length);
        }

        [Fact]
        public void JsonIsOneArrayOrOneObjectPerRow()
        {
            string file = Generate(BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON, "Item.json");

            JArray rows = JArray.Parse(File.ReadAllText(file));
            Assert.Equal(5, rows.Count);
            // The properties follow the column order, and Qty is written as a JSON integer, not as
            // a string.
            Assert.Equal(new[] { "Code", "Qty", "Made", "Bin", "Ok" }, ((JObject)rows[0]).Properties().Select(p => p.Name));
            Assert.All(rows, r => Assert.Equal(JTokenType.Integer, r["Qty"].Type));
            Assert.Equal(File.ReadAllText(file).Trim(), new JsonExportPreviewData(m_project.Tables[0]).GetData().Trim());

            // text that reads as no JSON number (NaN) or holds a control character is still one JSON string
            m_project.Tables[1].Generator.Columns[0].Generator = new VarCharListGenerator { Values = new List<string> { "NaN", "a\tb" } };
            m_project.GenerateOutput(m_dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON);
            string tags = File.ReadAllText(Path.Combine(m_dir, "Tag.json"));
            Assert.DoesNotContain("\t", tags);
            JArray labels = JArray.Parse(tags);
            Assert.All(labels, r => Assert.Equal(JTokenType.String, r["Label"].Type));
            // The two-value list loops across 5 rows, giving NaN, a\tb, NaN, a\tb and NaN. The tab
            // is escaped, so no raw tab appears in the file.
            Assert.Equal(new[] { "NaN", "a\tb", "NaN", "a\tb", "NaN" }, labels.Select(r => (string)r["Label"]));

            GlobalOptions.Instance.JsonOptions.ExportAsArray = false;
            m_project.GenerateOutput(m_dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON);
            // When ExportAsArray is off, each row is one object on its own line. A trailing comma
            // may follow it, which is trimmed before parsing.
            string[] lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).ToArray();
            Assert.Equal(5, lines.Length);
            Assert.All(lines, l => Assert.Equal(5, JObject.Parse(l.TrimEnd(',')).Count));
        }

        [Fact]
        public void XmlHoldsFieldsAndRows()
        {
            string file = Generate(BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML, "Item.xml");

            XDocument document = XDocument.Load(file);
            // Each column is declared as a FIELD element whose attrname is the column name. The
            // data rows are ROW elements with one attribute per column.
            Assert.Equal(new[] { "Code", "Qty", "Made", "Bin", "Ok" }, document.Descendants("FIELD").Select(f => (string)f.Attribute("attrname")));
            XElement[] rows = document.Descendants("ROW").ToArray();
            Assert.Equal(5, rows.Length);
            Assert.All(rows, r => Assert.Matches("^([0-9A-F]{2})+$", (string)r.Attribute("Bin")));
            XDocument preview = XDocument.Parse(new XmlExportPreviewData(m_project.Tables[0]).GetData());
            // The preview's ROW elements must match the file's rows one by one, as serialized
            // text.
            Assert.Equal(rows.Select(r => r.ToString()), preview.Descendants("ROW").Select(r => r.ToString()));

            GlobalOptions.Instance.XmlOptions.Namespace = "urn:shop";
            m_project.GenerateOutput(m_dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML);
            // The namespace set in the options is declared on the root element.
            Assert.Equal("urn:shop", XDocument.Load(file).Root.Attributes().Single(a => a.IsNamespaceDeclaration).Value);
        }

        [Fact]
        public void ExcelHasHeadersRowsAndDocumentProperties()
        {
            ExcelOptions options = GlobalOptions.Instance.ExcelOptions;
            // The chained assignment turns on Header, UseAuthor and UseLegal together. The Legal
            // text ends up in the workbook's Company property.
            options.Header = options.UseAuthor = options.UseLegal = true;
            options.Author = "Tester";
            options.Legal = "Shop Ltd";
            string file = Generate(BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_EXCEL, "Item.xlsx");

            using (var book = new XLWorkbook(file))
            {
                IXLWorksheet sheet = book.Worksheets.Single();
                Assert.Equal(new[] { "Code", "Qty", "Made", "Bin", "Ok" }, Enumerable.Range(1, 5).Select(c => sheet.Cell(1, c).GetString()));
                // A header row plus 5 data rows make row 6 the last one used.
                Assert.Equal(6, sheet.LastRowUsed().RowNumber());
                // int.Parse throws on any Qty cell that is not a whole number, which fails the
                // test.
                Assert.All(Enumerable.Range(2, 5), r => int.Parse(sheet.Cell(r, 2).GetString()));
                Assert.Equal("Tester", book.Properties.Author);
                Assert.Equal("Shop Ltd", book.Properties.Company);
            }
        }
    }
}
