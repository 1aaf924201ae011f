/*
 * Exports generated or reader rows as JSON objects through a JsonFileDataWriter, and also builds
 * the same JSON as a string for previews. GenerateOutput pulls one value per column for each row,
 * turns binary, XML and null values into text and hands the row to the writer. The writer depends
 * on the static IsArray, ExpectedRowCount and DataCounter set here, which are shared by every
 * writer and must be set before rows are written. GetData repeats the conversion but builds the
 * text itself with GetLine.
 */
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using SelsaRen.DataGenerator.Objects;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;
using System.Xml;
using System.Text;

namespace SelsaRen.DataGenerator.OutputGenerators.Json
{
	public class JsonFileOutputGenerator : BaseOutputGenerator
    {
		private string tableName;
		private IEnumerable<IGenerator> generators;
		private Table table;
		private string[] columnNames;

		public JsonFileOutputGenerator(IEnumerable<IGenerator> generators, string fileName, string schema, string tableName, string[] columnName) : base(generators)
        {
            DataWriter = new JsonFileDataWriter(fileName, schema, tableName, columnName);

            this.generators = generators;
            // Qualified as schema.table for comparison with the table currently named in progress
            // events.
            this.tableName = $"{schema}.{tableName}";
			this.columnNames = columnName;
		}

		public
			JsonFileOutputGenerator(IEnumerable<IGenerator> generators, Table table, string[] columnNames) : base(generators)
        {
			// Empty file name: this form feeds GetData, which builds a string and does not touch
			// the writer.
			DataWriter = new JsonFileDataWriter(string.Empty, table.BaseTable.Owner, table.BaseTable.Name, columnNames);
			this.generators = generators;
			this.table = table;
			this.columnNames = columnNames;
        }

		public
			JsonFileOutputGenerator(IDataReader reader, string fileName, string schema, string tableName) : base(reader)
        {
			DataWriter = new JsonFileDataWriter(fileName, schema, tableName, m_columns.ToArray());
		}

		public override void 
			GenerateOutput(DataGeneratorProjectSettings projectSettings)
        {
            List<IEnumerator> enumerators = new List<IEnumerator>();

            if (m_reader == null)
            {
                foreach (IGenerator gen in m_generators)
                {
                    // Each generator yields one column, so the enumerators are advanced together
                    // to form rows.
                    IEnumerator enumerator = gen.GetGeneratedData(-1);
                    enumerators.Add(enumerator);
                }
            }

            if (ProgresssListener != null && this.tableName != DataGeneratorProject.OutputProgressEventArgs.CurrentTable)
            {
                ProgresssListener(this, new DataGeneratorProject.OutputProgressEventArgs(m_dataWriter.RowsWritten, this.tableName, Actions.Exporting));
            }

            // reset
            bool finished = false;
			List<object> data = new List<object>();

			// With no generators and no reader nothing is written, not even an empty file or array
			// brackets.
			if (enumerators.Count == 0
                && m_reader == null)
            {
                return;
            }

			JsonFileDataWriter.IsArray = GlobalOptions.Instance.JsonOptions.ExportAsArray;

            int expectedCount = 0;
			object[] values = null;

            if (m_reader != null)
            {
                values = new object[m_reader.FieldCount];
                expectedCount = 0;
            }
            else
            {
                // Taken from the field set by the first two constructors rather than m_generators;
                // the reader path uses 0.
                expectedCount = generators.ToList()[0].ActualCount;
            }

			JsonFileDataWriter.ExpectedRowCount = expectedCount;
			// Reset to 0 and raised before each read, so the first row sees 1, which tells the
			// writer to open with "[{" or "{" instead of a leading comma.
			JsonFileDataWriter.DataCounter = 0;

			while (!finished)
            {
				JsonFileDataWriter.DataCounter++;

				if (m_reader != null)
                {
                    finished = !m_reader.Read();
                }
                else
                {
                    // The loop ends when any non-null enumerator cannot move on; Any stops at that
                    // one, so later columns are not advanced on the last pass.
                    finished = enumerators.Any(enumerator => (enumerator != null && !enumerator.MoveNext()));
                }

                if (!finished)
                {
                    data.Clear();

                    if (m_reader != null)
                    {
                        // The same values array is refilled for each row; AddRange copies its
                        // references into data before the next read.
                        m_reader.GetValues(values);
                        data.AddRange(values);
                    }
                    else
                    {
                        data.AddRange(enumerators.Select(enumerator => enumerator.Current));
                    }

                    // Conversion order: WrappedBytes become 0x-prefixed uppercase hex, XML becomes
                    // its inner markup, plain byte arrays become bare hex, and null becomes the
                    // text NULL, which the writer's FormattedValue then quotes as "NULL"; DBNull
                    // from a reader matches none of these and passes through unchanged.
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data[i] is WrappedBytes)
                        {
                            string bytesVal = "0x";
                            WrappedBytes wrappedBytes = data[i] as WrappedBytes;

                            if (wrappedBytes != null)
                            {
                                foreach (byte byteVal in wrappedBytes.Bytes)
                                {
                                    bytesVal += byteVal.ToString("X2");
                                }
                            }
                            data[i] = bytesVal;
                        }
                        else if (data[i] is XmlDocument)
                        {
                            data[i] = (data[i] as XmlDocument).InnerXml;
                        }
                        else if (data[i] != null && data[i].GetType().Equals(typeof(byte[])))
                        {
                            string byteValue = OutputGenerators.DataWriter.HexString.GetByteArrayValue(data[i] as byte[]);
                            data[i] = byteValue;
                        }
                        else if (data[i] == null && data[i] != DBNull.Value)
                        {
                            data[i] = "NULL";
                        }
                    }

                    m_dataWriter.WriteNextRow(data.ToArray());
                }
            }

            // With no rows, WriteNextBlankRow still opens the file stream, so FlushBuffer has a
            // stream to close and writes "]" when IsArray is set.
            if (m_dataWriter.RowsWritten == 0)
            {
                m_dataWriter.WriteNextBlankRow();
            }

            m_dataWriter.FlushBuffer();
        }

        internal string 
            GetData()
        {
            JsonOptions options = GlobalOptions.Instance.JsonOptions;

			// Preview rows come from PreviewData.Transfer rather than from GetGeneratedData.
			List<IEnumerator> enumerators = PreviewData.Transfer(generators.ToList());
            StringBuilder stringBuilder = new StringBuilder();

			// reset
			bool finished = false;
			List<object> data = new List<object>();

			// starting with array
			if(options.ExportAsArray)
            {
				stringBuilder.Append("[");
			}

			int currentCount = 0;
			// Amount of rows was set
			int generatedCount = generators.ToList()[0].ActualCount;

			while (!finished)
			{
				currentCount++;
				finished = enumerators.Any(enumerator => (enumerator != null && !enumerator.MoveNext()));

				if (!finished)
				{
					data.Clear();

					// for each row add columns from the data
					data.AddRange(enumerators.Select(enumerator => enumerator.Current).ToList());

					for (int i = 0; i < data.Count; i++)
					{
						if (data[i] is WrappedBytes)
						{
							string bytesVal = "0x";
							WrappedBytes wrappedBytes = data[i] as WrappedBytes;

							if (wrappedBytes != null)
							{
								foreach (byte byteVal in wrappedBytes.Bytes)
								{
									bytesVal += byteVal.ToString("X2");
								}
							}
							data[i] = bytesVal;
						}
						else if (data[i] is XmlDocument)
						{
							data[i] = (data[i] as XmlDocument).InnerXml;
						}
						else if (data[i] != null && data[i].GetType().Equals(typeof(byte[])))
						{
							string byteValue = OutputGenerators.DataWriter.HexString.GetByteArrayValue(data[i] as byte[]);
							data[i] = byteValue;
						}
						else if (data[i] == null && data[i] != DBNull.Value)
						{
							data[i] = "NULL";
						}
					}

					// if exported as a array we must make commas and close that array
					if (options.ExportAsArray && currentCount != generatedCount)
					{
						// With ActualCount 3, rows 1 and 2 end with a comma and row 3 closes the
						// array with "]".
						var newLine = GetLine(data.ToArray()) + ",";
						stringBuilder.AppendLine(newLine);

					}
					else if (options.ExportAsArray && currentCount == generatedCount)
					{
						var newLine = GetLine(data.ToArray()) + "]";
						stringBuilder.AppendLine(newLine);
					}
					else
						stringBuilder.AppendLine(GetLine(data.ToArray()));
				}
			}

            // A result under three characters counts as empty, such as the lone "[" left by array
            // mode with no rows.
            if (stringBuilder.ToString().Length < 3)
                return string.Empty;
            // is there anything in to export?
			return stringBuilder.ToString();
        }

        /// <summary>
        /// Makes a line for output
        /// </summary>
        private string
            GetLine(object[] row)
        {
			// Builds {"name":value,...}, pairing each value with the column name at the same index
			// and formatting it with FormattedValue.
			StringBuilder @object = new StringBuilder("{");

            try
            {
                // add all fields to an object
                for (int i = 0; i < row.Length; i++)
                    @object.Append($"\"{columnNames[i]}\":{JsonFileDataWriter.FormattedValue(row[i].ToString())},");

                // remove comma after last row
                @object.Remove(@object.ToString().Length - 1, 1);
                @object.Append("}");

				return @object.ToString();
            }
            catch (Exception e)
            {
                // Any failure, such as more values than column names, yields an empty line instead
                // of an exception.
                return string.Empty;
            }
        }
	}
}
