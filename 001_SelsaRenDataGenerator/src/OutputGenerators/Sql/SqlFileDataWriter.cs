using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using SelsaRen.DataGenerator.Properties;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.OutputGenerators.Sql
{
    /// <summary>
    /// Writes data to an SQL file.
    /// </summary>
    public class SqlFileDataWriter : BaseFileWriter
    {
        #region Static members

        protected static Type TYPE_BYTE_ARR = typeof (byte[]);
        protected static Type TYPE_BITMAP = typeof(Bitmap);
        protected static Type TYPE_XML = typeof(XmlDocument);
        protected static Type TYPE_FLOAT = typeof(float);
        protected static Type TYPE_DOUBLE = typeof(double);
        protected static Type TYPE_DATETIME = typeof(DateTime);
        protected static Type TYPE_STRING = typeof(string);
        protected static Type TYPE_GEOMETRY = typeof(SqlGeometry);
        protected static Type TYPE_GEOGRAPHY = typeof(SqlGeography);
        protected static Type TYPE_WRAPPED_BYTES = typeof(WrappedBytes);

        /// <summary>
        /// Merges 2 files
        /// </summary>
        /// <param name="file1">Destination file</param>
        /// <param name="file2">Source file that will also be deleted</param>
        public static void MergeFiles(string file1, string file2)
        {
            // The whole source file is read into memory before appending. file2 is deleted only
            // after the append returns, so a failed append leaves it in place.
            File.AppendAllText(file1, File.ReadAllText(file2));
            File.Delete(file2);
        }

        /// <summary>
        /// Wraps a name in brackets, escaping closing brackets.
        /// </summary>
        private static string QuoteName(string name)
        {
            // A null name becomes "[]". Doubling ']' keeps the name inside one bracket pair, e.g.
            // "a]b" becomes "[a]]b]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
        #endregion

        public SqlFileDataWriter(string fileName, string schema, string tableName, string[] columnNames) : base(fileName)
        {
            Schema = schema;
            TableName = tableName;
            ColumnNames = columnNames;
        }

        /// <summary>
        /// The table schema.
        /// </summary>
        public string Schema
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the table.
        /// </summary>
        public string TableName
        {
            get;
            set;
        }

        /// <summary>
        /// Names of the columns the objects will be written to.
        /// </summary>
        public string[] ColumnNames
        {
            get;
            set;
        }

        /// <summary>
        /// Used for more memory-efficient output generation when generating to SQL
        /// </summary>
        protected StreamWriter streamWriter;

        /// <summary>
        /// Appends a string to the underlying file
        /// </summary>
        public void AppendString(string s)
        {
            // The stream opens lazily in append mode, so earlier content is kept. After
            // FlushBuffer nulls it, the next call reopens the file and continues appending.
            if (streamWriter == null)
            {
                streamWriter = new StreamWriter(FileName, true);
            }
            streamWriter.WriteLine(s);
        }

        /// <summary>
        /// Flushes and closes the stream.
        /// </summary>
        public override void FlushBuffer()
        {
            base.FlushBuffer();
            if (streamWriter != null)
            {
                streamWriter.Flush();
                streamWriter.Close();
            }
            // Cleared so the next write opens a fresh stream instead of using a closed one.
            streamWriter = null;
        }

        /// <summary>
        /// Writes an array of objects to the output file.
        /// Each call constitutes one single row insert.
        /// </summary>
        /// <param name="row">The array of objects to write as a row.</param>
        public override void WriteNextRow(object[] row)
        {
            if (streamWriter == null)
            {
                streamWriter = new StreamWriter(FileName, true);
            }

            if (string.IsNullOrEmpty(TableName) || ColumnNames.Length == 0)
                throw new NullReferenceException(Resources.NULL_NAMES);

            if (row.Length != ColumnNames.Length)
                throw new ArgumentException(Resources.COLUMNS_OBJECTS_MISMATCH);

            StreamWriter sw = streamWriter;
            StringBuilder sb = new StringBuilder("INSERT INTO ");
            sb.Append(QuoteName(Schema) + "." + QuoteName(TableName));
            sb.Append('(');
            // Every column but the last is followed by a comma. The last is written after the
            // loop, which relies on the check above guaranteeing at least one column.
            for (int i = 0; i != ColumnNames.Length - 1; i++)
            {
                // Names starting with "$" are written verbatim, unbracketed. With columns Id and
                // $v the list becomes ([Id],$v).
                if (ColumnNames[i].StartsWith("$"))
                {
                    sb.Append(string.Format("{0}", ColumnNames[i]));
                }
                else
                {
                    sb.Append(QuoteName(ColumnNames[i]));
                }
                sb.Append(',');
            }
            if (ColumnNames[ColumnNames.Length - 1].StartsWith("$"))
            {
                sb.Append(string.Format("{0}", ColumnNames[ColumnNames.Length - 1]));
            }
            else
            {
                sb.Append(QuoteName(ColumnNames[ColumnNames.Length - 1]));
            }
            sb.Append(')');
            sb.Append(" VALUES (");

            // Values must line up one-to-one with ColumnNames, which the length check above
            // enforces.
            for (int i = 0; i < row.Length; i++)
            {
                object value = row[i];
                sb.Append(SqlFormatStrings.FormatFieldValue(value, DateFormat));

                if (i != row.Length - 1)
                {
                    sb.Append(",");
                }
            }

            sb.Append(')');
            // Each row becomes one INSERT statement on its own line.
            sw.WriteLine(sb.ToString());

            // Reached only after the line is written, so a row rejected by the checks above never
            // gets here.
            base.WriteNextRow(row);
        }
    }
}
