/*
 * Turns rows drawn from a set of generators into delimiter-separated text, either through a
 * TextDataWriter during GenerateOutput or as one in-memory string from GetData. GetData pulls one
 * value from every enumerator per pass, formats the row with AppendNewLine, and stops as soon as
 * an enumerator runs out; GetHeader supplies the optional first line from the stored column names.
 * The delimiter, the header switch and the date format are read from GlobalOptions.Instance on
 * each call, so changing those settings affects every later call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using static SelsaRen.DataGenerator.DataGeneratorProject;

namespace SelsaRen.DataGenerator.OutputGenerators.Text
{
    /// <summary>
    /// Generate the output as a CSV text
    /// </summary>
    public sealed class TextOutputGenerator : BaseOutputGenerator
    {
        private string m_table;
        private IEnumerable<IGenerator> generators;
        private string p;
        public static bool IsNotAppliedYet = false;

        /// <summary>
        /// The file name and column names go to the TextDataWriter; m_table is kept for progress
        /// reports and m_columns for GetHeader.
        /// </summary>
        public TextOutputGenerator(IEnumerable<IGenerator> generators, string fileName, string TableName, List<string> colNames = null)
            : base(generators)
        {
            DataWriter = new TextDataWriter(fileName, colNames);
            m_table = TableName;
            m_columns = colNames;
        }

        /// <summary>
        /// The writer gets an empty file name here; generators is stored because GetData builds its
        /// enumerators from that field.
        /// </summary>
        public TextOutputGenerator(IEnumerable<IGenerator> generators, string p, List<string> colNames) : base(generators)
        {
            DataWriter = new TextDataWriter("" ,colNames);
            this.generators = generators;
            this.p = p;
            m_columns = colNames;
        }

        public TextOutputGenerator(IDataReader reader, string fileName, string TableName) : base(reader)
        {
            DataWriter = new TextDataWriter(fileName, m_columns);
        }

        /// <summary>
        /// Generate the output
        /// </summary>
        public override void GenerateOutput(DataGeneratorProjectSettings projectSettings)
        {
            base.GenerateOutput(projectSettings);
            // Progress is raised only when a listener is attached and m_table differs from the
            // table currently recorded in OutputProgressEventArgs, and it carries the writer's row
            // count.
            if (ProgresssListener != null && m_table != OutputProgressEventArgs.CurrentTable)
            {
                ProgresssListener(this, new OutputProgressEventArgs(m_dataWriter.RowsWritten, m_table, Actions.Exporting));
            }
        }

        internal string GetData()
        {
            CsvOptions csvOptions = GlobalOptions.Instance.CsvOptions;
            var enumerators = PreviewData.Transfer(generators.ToList());

            bool empty = false;
            var list = new List<object>();

            // With no enumerators the result is empty even when column headers are switched on.
            if (enumerators.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            if (csvOptions.ShowColumnHeaders)
            {
                sb.AppendLine(GetHeader());
            }

            do
            {
                // Any stops at the first enumerator whose MoveNext returns false, so the loop ends
                // with the shortest sequence: lengths 3 and 5 give 3 rows. Null entries are
                // skipped by this check.
                empty = enumerators.Any(enumerator => enumerator != null && !enumerator.MoveNext());

                if (!empty)
                {
                    list.Clear();
                    // Current is read only after every enumerator has advanced, so each row holds
                    // one value per enumerator, in list order.
                    list.AddRange(enumerators.Select(enumerator => enumerator.Current));
                    sb.AppendLine(AppendNewLine(list, csvOptions.Delimiter));
                }
            } while (empty == false);

            return sb.ToString();
        }

        /// <summary>
        /// Creates one line with included delimiter characters
        /// </summary>
        private string AppendNewLine(List<object> row, char delimiter)
        {
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < row.Count; i++)
            {
                object value = row[i];
                
                Type columnType = null;

                if (value != null)
                {
                    columnType = value.GetType();
                }

                // Both null and DBNull become the text NULL, while an empty string writes nothing
                // between delimiters.
                if (value == null || value == DBNull.Value)
                {
                    stringBuilder.Append("NULL");
                }
                else if (columnType == typeof(byte[]))
                {
                    //Hex strings in the csv
                    stringBuilder.Append(HexString.GetByteArrayValue(value as byte[]));
                }
                else if (columnType == typeof(WrappedBytes))
                {
                    //Hex strings in the csv
                    string stringBytes = "0x";

                    // Each byte becomes two uppercase hex digits after the 0x prefix, e.g. bytes
                    // 0x0A, 0xFF give 0x0AFF.
                    foreach (var b in (value as WrappedBytes).Bytes)
                    {
                        stringBytes += b.ToString("X2");
                    }

                    stringBuilder.Append(stringBytes);
                }
                else if (columnType == typeof(System.Xml.XmlDocument))
                {
                    string xmlValue = ((System.Xml.XmlDocument)value).InnerXml;
                    stringBuilder.Append(xmlValue);
                }
                else if (columnType == typeof(float))
                {
                    // The round-trip format with invariant culture always uses a dot as decimal
                    // separator, e.g. 1.5f gives 1.5 on any machine.
                    stringBuilder.Append(((float)value).ToString("r", System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (columnType == typeof(double))
                {
                    stringBuilder.Append(((double)value).ToString("r", System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (columnType == typeof(DateTime))
                {
                    // Without a configured format, dates use invariant default formatting; with
                    // one, the pattern is applied using the current culture.
                    if (GlobalOptions.Instance.ScriptOptions.DateFormat == null)
                    {
                        stringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0}", value));
                    }
                    else
                    {
                        stringBuilder.Append(((DateTime)value).ToString(GlobalOptions.Instance.ScriptOptions.DateFormat));
                    }
                }
                else if (columnType == typeof(string))
                {
                    // Strings are appended as they are, with no quotes added.
                    stringBuilder.Append(value);
                }
                else //Handles true, false and all numeric types
                {
                    stringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0}", value));
                }

                // A delimiter goes between values but not after the last, so three values give
                // a,b,c.
                if (i != row.Count - 1)
                {
                    stringBuilder.Append(delimiter);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Get the header from the column names
        /// </summary>
        /// <returns></returns>
        private string GetHeader()
        {
            if (m_columns != null)
            {
                // The header uses the same delimiter as the rows; with no column names an empty
                // string is returned, which GetData still writes as a blank line.
                return string.Join(GlobalOptions.Instance.CsvOptions.Delimiter.ToString(), m_columns);
            }

            return string.Empty;
        }
    }
}
