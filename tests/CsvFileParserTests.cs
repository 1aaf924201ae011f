/*
 * Checks that CsvFileParser drops blank lines, keeps delimiters inside quoted fields, turns
 * doubled quotes into one quote and reads a trailing delimiter as an empty last field.
 */
using System.IO;
using SelsaRen.DataGenerator.Generators.DataSource.File;
using Xunit;

namespace SelsaRen.Tests
{
    public class CsvFileParserTests
    {
        [Fact]
        public void QuotedFieldsKeepDelimitersAndDoubledQuotes()
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "id;name;note", "", "1;\"Smith; John\";\"say \"\"hi\"\"\"", "2;Ann;" });

            var rows = CsvFileParser.ParseFile(file, ';');

            // Four lines were written, but the blank second line is skipped, which leaves 3 rows,
            // the header included.
            Assert.Equal(3, rows.Length);
            Assert.Equal(new[] { "1", "Smith; John", "say \"hi\"" }, rows[1]);
            Assert.Equal(new[] { "2", "Ann", "" }, rows[2]);
            File.Delete(file);
        }
    }
}
