using System;
using System.IO;
using System.Text;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;

namespace SelsaRen.DataGenerator.OutputGenerators.Json
{
    /// <summary>
    /// Appends JSON objects to a file. The stream opens in append mode, so existing content is
    /// kept.
    /// </summary>
    public class JsonFileDataWriter : BaseFileWriter
    {
	    private string m_fileName;
	    private string m_schema;
	    private string m_tableName;
	    private string[] m_columnName;
	    private StreamWriter m_streamWriter;

	    public JsonFileDataWriter(string fileName, string schema, string tableName, string[] columnName) : base(fileName)
	    {
		    m_fileName = fileName;
		    m_schema = schema;
		    m_tableName = tableName;
		    m_columnName = columnName;
	    }

	    /// <summary>
	    /// Expected row for generate
	    /// </summary>
	    public static int ExpectedRowCount { get; set; }

	    /// <summary>
	    /// Whether it is an array or not.
	    /// <para>if <see cref="ExpectedRowCount"/> is 5 the result will look something like this: [{...},{...},{...}...]</para>
	    /// </summary>
	    public static bool IsArray { get; set; }

	    /// <summary>
	    /// current rows count
	    /// </summary>
	    public static int DataCounter { get; set; }

		public override void
			WriteNextBlankRow()
		{
			// Opening the stream creates the file, so an export with no rows still produces one.
			if (m_streamWriter == null)
				m_streamWriter = new StreamWriter(m_fileName, true);
        }

		public override void
			WriteNextRow(object[] row)
		{
            try
            {
                if (m_streamWriter == null)
                    m_streamWriter = new StreamWriter(m_fileName, true);

                // DataCounter must be 1 for the first row: it opens with "[{" or "{", and every
                // later row is preceded by a comma line.
                StringBuilder @object = new StringBuilder();

                // start creating an object
                if (IsArray && DataCounter == 1)
                    @object.Append("[{");
                else if (DataCounter == 1)
                    @object.Append("{");
                else
                {
                    // The comma and line break end the previous object.
                    m_streamWriter.WriteLine(",");

                    @object.Append("{");
                }

                // add all fields to an object
                for (int i = 0; i < row.Length; i++)
                    @object.Append($"\"{m_columnName[i]}\":{FormattedValue(row[i].ToString())},");

                // remove comma after last row
                @object.Remove(@object.ToString().Length - 1, 1);
                @object.Append("}");

                m_streamWriter.Write(@object);
                // Counts the row only after its object is written.
                base.WriteNextRow(row);
            }
            catch (NullReferenceException)
            { throw; }
            catch (Exception e)
            { throw; }
		}

		/// <summary>
		/// Formatted value for a Json export
		/// <para>Whether it is a number, bool it will not add quote (")</para>
		/// </summary>
		internal static string 
			FormattedValue(string value)
		{
			// a number with a leading zero is no JSON number: it stays text
			if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double double_val) && !double.IsNaN(double_val) && !double.IsInfinity(double_val) && !System.Text.RegularExpressions.Regex.IsMatch(value, "^-?0[0-9]"))
				return value;

			// bool.TryParse ignores case, so "True" becomes the JSON literal true.
			if (bool.TryParse(value, out bool bool_val))
				return value.ToLower();

			// Backslashes are escaped first so the backslashes added for quotes are not doubled.
			string escaped = value.Replace("\\", "\\\\").Replace("\"", "\\\"");
			escaped = System.Text.RegularExpressions.Regex.Replace(escaped, "[\\x00-\\x1f]", m => "\\u" + ((int)m.Value[0]).ToString("x4"));
			return $"\"{escaped}\"";
		}

		public override void
			FlushBuffer()
		{
			base.FlushBuffer();

			if (m_streamWriter != null)
			{
				// The closing bracket is written only for array exports.
				if (IsArray)
					m_streamWriter.WriteLine("]");

				m_streamWriter.Flush();
				m_streamWriter.Close();
			}

			// Cleared so a later flush does not touch the closed stream.
			m_streamWriter = null;
        }
	}
}
