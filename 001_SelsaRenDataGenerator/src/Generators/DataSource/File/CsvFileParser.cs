/*
 * Reads a delimited text file into rows of string fields. A field that starts with a double quote
 * is read as quoted text, where two double quotes stand for one. Empty lines are skipped, and
 * reading stops once maxCount rows have been collected; -1 means no limit. Fields are not trimmed,
 * and rows can have different lengths.
 */
using System.Collections.Generic;
using System.IO;

namespace SelsaRen.DataGenerator.Generators.DataSource.File
{
    public static class CsvFileParser
    {
        public static string[][] ParseFile(string fileName, char delimeter, int maxCount=-1)
        {
            var rows = new List<string[]>();
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (var fs = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sr = new StreamReader(fs))
                {
                    string originalLine;
                    while ((originalLine = sr.ReadLine()) != null)
                    {
                        // An empty line produces no row but still reaches the maxCount check.
                        if (!string.IsNullOrEmpty(originalLine))
                        {
                            var list = new List<string>();
                            int i = 0;
                            while (i < originalLine.Length)
                            {
                                string value;
                                // Only a quote at the very start of a field opens a quoted field;
                                // a quote later in a field is kept as plain text.
                                if (originalLine[i] == '"')
                                {
                                    i++;
                                    int start = i;

                                    while (i < originalLine.Length)
                                    {
                                        if (originalLine[i] == '"')
                                        {
                                            i++;
                                            // A quote followed by another quote is an escaped
                                            // quote and the scan continues. Otherwise i steps back
                                            // onto the closing quote and the loop ends. An
                                            // unterminated quoted field runs to the end of the
                                            // line.
                                            if (i >= originalLine.Length || originalLine[i] != '"')
                                            {
                                                i--;
                                                break;
                                            }
                                        }
                                        i++;
                                    }
                                    // Example: the field "a""b" yields the raw text a""b, which
                                    // becomes a"b.
                                    value = originalLine.Substring(start, i - start).Replace("\"\"", "\"");
                                }
                                else
                                {
                                    int start = i;
                                    while (i < originalLine.Length && originalLine[i] != delimeter)
                                        i++;
                                    value = originalLine.Substring(start, i - start);
                                }
                                list.Add(value);

                                // Skips any text after a closing quote up to the next delimiter,
                                // so "ab"cd,x gives ab and then x.
                                while (i < originalLine.Length && originalLine[i] != delimeter)
                                    i++;
                                if (i < originalLine.Length)
                                {
                                    i++;
                                    // A trailing delimiter adds a final empty field: a,b, gives a,
                                    // b and an empty string.
                                    if (i == originalLine.Length)
                                        list.Add(string.Empty);
                                }
                            }
                            rows.Add(list.ToArray());
                        }
                        // Checked after each line, so reading stops as soon as the row count
                        // reaches maxCount.
                        if(maxCount != -1 && maxCount <= rows.Count)
                            break;
                    }
                }
            }

            return rows.ToArray();
        }
    }
}
