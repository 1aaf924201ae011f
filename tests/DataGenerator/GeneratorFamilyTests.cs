/*
 * Gives one column of a table, read from a SQL script, each kind of generator in turn and checks
 * the values it produces. Gen asks GeneratorFactory for a generator of the requested type and sets
 * it on the column. Values sets Count and then drains GetGeneratedData, so a generator that stops
 * early returns fewer values than requested. Some generator types are reached through dynamic,
 * which sets their properties by name at run time. File-based sources read files written into the
 * per-test temporary folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Spreadsheet;
using SpreadsheetFormat = DevExpress.Spreadsheet.DocumentFormat;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Generators.WeightedRegexList;
using SelsaRen.DataGenerator.Objects;
using Xunit;
using GT = SelsaRen.DataGenerator.DataGeneratorProject.GeneratorType;

namespace SelsaRen.Tests.DataGenerator
{
    /// <summary>
    /// Each kind of generator a column can be given, on columns of a schema read from a SQL script
    /// </summary>
    public class GeneratorFamilyTests : IDisposable
    {
        /// <summary>
        /// Each column has the type that one family of generators expects. Note's length of 200 is
        /// the upper bound in the text test, and Total is the target of the cross-column formula.
        /// </summary>
        private const string Schema = @"
CREATE TABLE People (
    Name varchar(30) NOT NULL, Num int NOT NULL, Price money NOT NULL, Born datetime NOT NULL, Note nvarchar(200) NOT NULL,
    Place geography NOT NULL, Shape geometry NOT NULL, Node hierarchyid NOT NULL, Total int NOT NULL, Email varchar(60) NOT NULL)";

        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Table m_table;

        public GeneratorFamilyTests()
        {
            Directory.CreateDirectory(m_dir);
            string file = Path.Combine(m_dir, "people.sql");
            File.WriteAllText(file, Schema);
            m_table = DataGeneratorProject.GetDataFromScript(file).Tables[0];
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private T Gen<T>(string column, GT type) where T : class, IGenerator
        {
            // Columns are found by their ToString text, which here is the column name. The cast on
            // the return throws when the factory builds another class, which fails the test.
            Column c = m_table.Generator.Columns.First(col => col.ToString() == column);
            c.Generator = GeneratorFactory.Instance.GetGenerator(c, type);
            return (T)c.Generator;
        }

        /// <summary>
        /// Count must be set before GetGeneratedData, because it sets how many values the
        /// enumerator may yield.
        /// </summary>
        private static List<object> Values(IGenerator generator, int count)
        {
            generator.Count = count;
            var values = new List<object>();
            IEnumerator data = generator.GetGeneratedData(-1);
            while (data.MoveNext())
                values.Add(data.Current);
            return values;
        }

        private string WriteFile(string name, params string[] lines)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ListsGiveTheirValuesInOrderOrByWeight()
        {
            var list = Gen<VarCharListGenerator>("Name", GT.GT_LIST);
            list.Values = new List<string> { "x", "y", "z" };
            // With looping on, 4 rows from 3 values wrap around to x again.
            Assert.Equal(new object[] { "x", "y", "z", "x" }, Values(list, 4));

            list.Loop = false;
            // With looping off, the list stops after its 3 values, even though 10 were requested.
            Assert.Equal(3, Values(list, 10).Count);

            list.Loop = list.Shuffle = true;
            // A weight of 0 keeps y out. With 200 shuffled draws, both x and z show up.
            list.ValuesWeight = new List<double> { 1, 0, 1 };
            List<object> picked = Values(list, 200);
            Assert.DoesNotContain("y", picked);
            Assert.Contains("x", picked);
            Assert.Contains("z", picked);
        }

        [Fact]
        public void RangedListKeepsToItsRanges()
        {
            var ranged = Gen<IGenerator>("Num", GT.GT_RANGED_LIST);
            dynamic r = ranged;
            // The lists pair up by index: 1 to 5 with weight 1, and 100 to 105 with weight 1.
            r.ValuesFrom = new List<string> { "1", "100" };
            r.ValuesTo = new List<string> { "5", "105" };
            r.ValuesWeight = new List<int> { 1, 1 };
            List<int> values = Values(ranged, 100).Select(Convert.ToInt32).ToList();
            Assert.All(values, v => Assert.True(v >= 1 && v <= 5 || v >= 100 && v <= 105, v.ToString()));
            Assert.Contains(values, v => v >= 100);
        }

        [Fact]
        public void ZeroWeightsEndTheFill()
        {
            // every weight 0: the ranges count as equal
            var ranged = Gen<IGenerator>("Num", GT.GT_RANGED_LIST);
            dynamic r = ranged;
            r.ValuesFrom = new List<string> { "1", "100" };
            r.ValuesTo = new List<string> { "5", "200" };
            r.ValuesWeight = new List<int> { 0, 0 };
            List<int> values = Values(ranged, 100).Select(Convert.ToInt32).ToList();
            // Zero weights still yield all 100 values, and both ranges are used.
            Assert.Equal(100, values.Count);
            Assert.Contains(values, v => v <= 5);
            Assert.Contains(values, v => v >= 100);

            // the row left over after rounding goes to a value with a weight
            var weighted = Gen<VarCharWeightedRegexList>("Name", GT.GT_LIST_REGEX);
            // D has weight 0 and never appears, even though 100 rows do not split evenly over
            // three weights of 10.
            weighted.Values = new List<string> { "A", "B", "C", "D" };
            weighted.ValuesWeight = new List<int> { 10, 10, 10, 0 };
            List<object> picked = Values(weighted, 100);
            Assert.Equal(100, picked.Count);
            Assert.DoesNotContain("D", picked);
        }

        [Fact]
        public void RegularExpressionsMakeMatchingValuesAndFlagBadPatterns()
        {
            var regexp = Gen<VarCharRegExpGenerator>("Name", GT.GT_REGEXP);
            regexp.RegExp = "[A-C]{2}-[0-9]{3}";
            Assert.All(Values(regexp, 20), v => Assert.Matches("^[A-C]{2}-[0-9]{3}$", (string)v));

            var weighted = Gen<VarCharWeightedRegexList>("Name", GT.GT_LIST_REGEX);
            bool incorrect = false;
            // The flag is combined with |=, so once any event reports bad syntax it stays true.
            weighted.OnIncorrectSyntaxOccured += (s, e) => incorrect |= e.IsIncorrectSyntax;
            weighted.Values = new List<string> { "A[0-9]", "B[0-9]" };
            weighted.ValuesWeight = new List<int> { 1, 0 };
            // Weights 1 and 0 mean only the first pattern is used.
            Assert.All(Values(weighted, 20), v => Assert.Matches("^A[0-9]$", (string)v));
            Assert.False(incorrect);

            weighted.Values = new List<string> { "[A-" };
            weighted.ValuesWeight = new List<int> { 1 };
            // The unclosed character class is reported through the event. Values completes without
            // throwing.
            Values(weighted, 1);
            Assert.True(incorrect);
        }

        [Fact]
        public void PredefinedDataSetsGiveListValuesOrPatternValues()
        {
            var names = Gen<VarCharPredefinedGenerator>("Name", GT.GT_PREDEFINED);
            // Area and Type together choose the data set. Last names come from a fixed list of
            // ten.
            names.Area = Areas.Personal;
            names.Type = "Last name";
            Assert.All(Values(names, 5), v => Assert.Contains((string)v, new[] { "Smith", "Johnson", "Williams", "Brown", "Jones", "Garcia", "Miller", "Davis", "Rodriguez", "Martinez" }));

            var emails = Gen<VarCharPredefinedGenerator>("Email", GT.GT_PREDEFINED);
            emails.Area = Areas.Personal;
            emails.Type = "Email";
            Assert.All(Values(emails, 5), v => Assert.Matches(@"^[a-z]+\.[a-z]+@(example|mail|test)\.(com|org|net)$", (string)v));
        }

        [Fact]
        public void TextGeneratorWritesSentencesInTheColumnsLength()
        {
            var text = Gen<TextGenerator>("Note", GT.GT_TEXT);
            text.GeneratorSubType = TextGenerator.TextGeneratorSubtypeEnum.TEXT_GENERATOR_SENTENCE;
            List<object> sentences = Values(text, 30);
            Assert.Equal(30, sentences.Count);
            // Every sentence fits between 5 characters and the column's length of 200.
            Assert.All(sentences, s => Assert.InRange(((string)s).Length, 5, 200));
            // Sentences that mention yesterday or last must use a past-tense verb.
            Assert.All(sentences.Cast<string>().Where(s => s.Contains("yesterday") || s.Contains("last")),
                s => Assert.Matches(@"\b(was|were|had been)\b", s));
        }

        [Fact]
        public void FileSourcesGiveTheValuesTheFilesHold()
        {
            var csv = Gen<IntCSVGenerator>("Num", GT.GT_CSV);
            // The header row is skipped, and ColumnNumber 1 picks the second field. The quoted
            // "20" is unquoted and returned as the int 20. Because Loop is false, the file's 3
            // values are all that come back, although 10 were requested.
            csv.FileName = WriteFile("n.csv", "id;n", "1;10", "2;\"20\"", "3;30");
            csv.Delimeter = ';';
            csv.ColumnNumber = 1;
            csv.SkipFirstRow = true;
            csv.Loop = false;
            Assert.Equal(new object[] { 10, 20, 30 }, Values(csv, 10));

            var text = Gen<IGenerator>("Name", GT.GT_TEXT_FILE);
            ((dynamic)text).FileName = WriteFile("names.txt", "Ann", "Bob");
            // Each line of the text file is one value. Three rows from two lines wrap around to
            // Ann.
            Assert.Equal(new object[] { "Ann", "Bob", "Ann" }, Values(text, 3));

            var json = Gen<IGenerator>("Name", GT.GT_JSON_FILE);
            ((dynamic)json).FileName = WriteFile("p.json", "[{\"name\": \"Ann\", \"age\": 3}, {\"name\": \"Bob\", \"age\": 4}]");
            ((dynamic)json).Method = JsonFileSearchMethod.Wildcard;
            ((dynamic)json).SearchValue = "na*";
            Assert.Equal(new object[] { "Ann", "Bob" }, Values(json, 2));

            var xml = Gen<IGenerator>("Name", GT.GT_XML_FILE);
            ((dynamic)xml).FileName = WriteFile("p.xml", "<people><person><name>Ann</name><age>3</age></person><person><name>Bob</name></person></people>");
            ((dynamic)xml).Method = XmlFileSearchMethod.Wildcard;
            ((dynamic)xml).SearchValue = "NAME";
            Assert.Equal(new object[] { "Ann", "Bob" }, Values(xml, 2));

            string xlsx = Path.Combine(m_dir, "p.xlsx");
            // The workbook is built with the spreadsheet library. Its first row is a header, which
            // SkipFirstRow skips.
            using (var book = new Workbook())
            {
                book.Worksheets[0].Cells[0, 0].Value = "Name";
                book.Worksheets[0].Cells[1, 0].Value = "Ann";
                book.Worksheets[0].Cells[2, 0].Value = "Bob";
                book.SaveDocument(xlsx, SpreadsheetFormat.Xlsx);
            }
            var excel = Gen<IGenerator>("Name", GT.GT_EXCEL_FILE);
            ((dynamic)excel).FileName = xlsx;
            ((dynamic)excel).SkipFirstRow = true;
            Assert.Equal(new object[] { "Ann", "Bob" }, Values(excel, 2));

            var missing = Gen<IntCSVGenerator>("Num", GT.GT_CSV);
            missing.FileName = Path.Combine(m_dir, "none.csv");
            // The missing file is only noticed when values are read, as an IOException or a
            // subclass such as FileNotFoundException.
            Assert.ThrowsAny<IOException>(() => Values(missing, 1));
        }

        [Fact]
        public void DirectoryGivesOneValuePerFile()
        {
            string folder = Path.Combine(m_dir, "docs");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.txt"), "first");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "second");
            File.WriteAllText(Path.Combine(folder, "c.dat"), "skipped");
            var directory = Gen<VarCharDirectoryGenerator>("Name", GT.GT_DIRECTORY);
            directory.DirectoryPath = folder;
            directory.FilePattern = "*.txt";
            directory.Loop = false;
            // Only the .txt files match the pattern, and each gives its content as one value. With
            // Loop off, they return in the order a then b, and then the generator stops, although
            // 5 were requested.
            Assert.Equal(new object[] { "first", "second" }, Values(directory, 5));
        }

        [Fact]
        public void IronPythonScriptsRunAndReportSyntaxErrors()
        {
            var python = Gen<IGenerator>("Num", GT.GT_IRONPYTHON);
            dynamic p = python;
            p.Shuffle = false;
            // The script sees row_count, which is 4 here, and returns a list. With Shuffle off the
            // list keeps its order, giving 0, 2, 4 and 6.
            p.ScriptText = "[i * 2 for i in range(row_count)]";
            Assert.Equal(new object[] { 0, 2, 4, 6 }, Values(python, 4));

            p.ScriptText = "[i for i in";
            // A syntax error gives no values. ErrorMessage names the failing line.
            Assert.Empty(Values(python, 4));
            Assert.StartsWith("Error in line 1", (string)p.ErrorMessage);
        }

        [Fact]
        public void CrossColumnFormulaUsesTheOtherColumnsValues()
        {
            var part = new IntListGenerator { Values = new List<int> { 10, 20, 30 } };
            var whole = new IntListGenerator { Values = new List<int> { 100, 200, 300 } };
            var cross = Gen<CrossColumnGenerator>("Total", GT.GT_CROSS_COLUMN);
            cross.GeneratorSubType = CrossColumnGeneratorType.TYPE_PERCENT;
            cross.SetColumnName(0, "Part", part);
            cross.SetColumnName(1, "Whole", whole);
            // The TYPE_PERCENT subtype pairs the two lists by position: 10/100, 20/200 and 30/300
            // each give 10 percent, returned as the decimal 10.
            Assert.Equal(new object[] { 10m, 10m, 10m }, Values(cross, 3));
        }

        [Fact]
        public void RandomColumnsOfATableDrawTheirOwnValues()
        {
            IGenerator num = m_table.Generator.Columns.First(c => c.ToString() == "Num").Generator;
            IGenerator total = m_table.Generator.Columns.First(c => c.ToString() == "Total").Generator;
            // An int column gets an IntRandomGenerator by default. Two such columns on one table
            // produce different sequences.
            Assert.IsType<IntRandomGenerator>(num);
            Assert.NotEqual(Values(num, 5), Values(total, 5));

            // a range above zero keeps to its bounds
            var price = new DecimalRandomGenerator { MinValue = 10, MaxValue = 20 };
            // This generator returns SqlDecimal values, so each one is unwrapped before the range
            // check.
            Assert.All(Values(price, 50), v => Assert.InRange(((SqlDecimal)v).Value, 10m, 20m));
        }

        [Fact]
        public void SpatialAndHierarchyValuesAreWellFormed()
        {
            var place = Gen<GeographyRandomGenerator>("Place", GT.GT_RANDOM);
            // Random geography values come out as POINT text with a longitude and a latitude.
            Assert.All(Values(place, 5), v => Assert.Matches(@"^POINT \(-?[0-9.]+ -?[0-9.]+\)$", v.ToString()));

            var shape = Gen<IGenerator>("Shape", GT.GT_INCREMENTAL);
            List<object> points = Values(shape, 3);
            Assert.All(points, v => Assert.StartsWith("POINT", v.ToString()));
            // Three incremental geometry values give three distinct points.
            Assert.Equal(3, points.Select(v => v.ToString()).Distinct().Count());

            var node = Gen<IGenerator>("Node", GT.GT_INCREMENTAL);
            // Incremental hierarchyid values are slash-separated paths ending in a slash.
            Assert.All(Values(node, 3), v => Assert.Matches("^(/[0-9]+)+/$", v.ToString()));
        }

        [Fact]
        public void UserDefinedGeneratorsAreSavedLoadedAndDeleted()
        {
            // DefaultPath points the saved generators at the test folder. Setting
            // UserDefinedGenerators to null makes the next read load them again from that file, so
            // each check below sees what was written to disk.
            UserDefinedHelper.DefaultPath = Path.Combine(m_dir, "user.xml");
            UserDefinedHelper.UserDefinedGenerators = null;
            var list = new VarCharListGenerator { Values = new List<string> { "a", "b" } };
            list.SaveAsUserDefined("Letters", "varchar", false, null);
            UserDefinedHelper.UserDefinedGenerators = null;

            BaseGenerator loaded = UserDefinedHelper.GetGenerator("Letters");
            Assert.Equal(new object[] { "a", "b" }, Values(loaded, 2));

            UserDefinedHelper.Delete("Letters");
            UserDefinedHelper.UserDefinedGenerators = null;
            // After Delete and a reload, the file no longer holds Letters.
            Assert.False(UserDefinedHelper.UserDefinedGenerators.ContainsKey("Letters"));
        }
    }
}
