/*
 * Writes generated rows as delimited text, either streamed row by row to a file or merged from
 * enumerators and existing files. The delimiter is a static property shared by all instances and
 * by the static merge methods, and each constructor resets it from the global CSV options. The
 * constructor opens the file in append mode and may write a header. WriteNextRow formats each
 * value by its exact runtime type. FlushBuffer closes the stream, and a later WriteNextRow reopens
 * it in append mode.
 */
using SelsaRen.DataGenerator.Generators;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using static SelsaRen.DataGenerator.OutputGenerators.DataWriter.HexString;

namespace SelsaRen.DataGenerator.OutputGenerators.Text
{
    public sealed class TextDataWriter : DataWriter.BaseFileWriter
    {
        /// <summary>
        /// This is null after FlushBuffer, or when the writer was constructed with an empty file
        /// name.
        /// </summary>
        private System.IO.StreamWriter streamWriter;

        private static System.Type TYPE_BYTE_ARR = typeof(byte[]);
        private static System.Type TYPE_BITMAP = typeof(System.Drawing.Bitmap);
        private static System.Type TYPE_XML = typeof(System.Xml.XmlDocument);
        private static System.Type TYPE_FLOAT = typeof(float);
        private static Type TYPE_DOUBLE = typeof(Double);
        private static System.Type TYPE_DATETIME = typeof(System.DateTime);
        private static System.Type TYPE_STRING = typeof(string);
        private static System.Type TYPE_WRAPPED_BYTES = typeof(WrappedBytes);
        private List<string> m_columns;

        // column delimiter. This simply writes the value in between.
        public static char CSVDelimiter { set; get; }

        public static bool WriteFirstRow { set; get; }


        public TextDataWriter(string fileName, List<string> colNames = null):base(fileName)
        {
            // Overwrites the static delimiter, which changes it for every other instance and for
            // MergeFiles and MergeDataToFile.
            CSVDelimiter = GlobalOptions.Instance.CsvOptions.Delimiter;
            m_columns = colNames;
            if (!string.IsNullOrEmpty(FileName))
            {
                streamWriter = new StreamWriter(FileName, true);
                if(GlobalOptions.Instance.CsvOptions.ShowColumnHeaders)
                {
                    streamWriter.WriteLine(GetHeader());
                }
            }
        }


        /// <summary>
        /// If a file is streaming, you need to make sure the buffer is flushed later.
        /// </summary>
        public override void FlushBuffer()
        {
            base.FlushBuffer();
            if(streamWriter != null)
            {
                streamWriter.Flush();
                streamWriter.Close();
            }
            streamWriter = null;
        }


        /// <summary>
        /// Joins two files side by side, line by line, into a temporary file. It then puts the
        /// result in place of file1 and deletes file2.
        /// </summary>
        public static void MergeFiles(string file1, string file2)
        {
            string mergedFile = file1 + "." + Path.GetRandomFileName();
            using (StreamReader r1 = new StreamReader(file1))
            using (StreamReader r2 = new StreamReader(file2))
            using (StreamWriter w = new StreamWriter(mergedFile))
            {
                // Each line of file1 gets the delimiter and the matching line of file2, so with
                // ';' the lines "a;b" and "c" become "a;b;c". Once file2 runs out, file1 lines are
                // written alone.
                while (!r1.EndOfStream)
                {
                    w.Write(r1.ReadLine());
                    if (!r2.EndOfStream)
                        w.WriteLine("{0}{1}", CSVDelimiter, r2.ReadLine());
                    else
                        w.WriteLine();
                }
                // Leftover file2 lines are written with a single leading delimiter, because the
                // file1 side is empty.
                while (!r2.EndOfStream)
                {
                    w.WriteLine("{0}{1}", CSVDelimiter, r2.ReadLine());
                }
            }
            File.Delete(file1);
            File.Move(mergedFile, file1);
            File.Delete(file2);
        }

        public static void MergeDataToFile(IEnumerator[] data, string table)
        {
            using (StreamWriter sw = new StreamWriter(table))
            {
                bool finished = false;
                while (!finished)
                {
                    // Any stops at the first enumerator whose MoveNext returns false, so later
                    // enumerators are not advanced in that final pass. When none is exhausted,
                    // every enumerator has moved one step.
                    finished = data.Any(enumerator => !enumerator.MoveNext());

                    if (!finished)
                    {
                        foreach (var m in data)
                        {
                            // Each value is followed by the delimiter, so these lines end with a
                            // trailing delimiter, unlike the lines from WriteNextRow.
                            sw.Write(String.Format(CultureInfo.InvariantCulture, "{0}{1}", m.Current, CSVDelimiter));
                        }
                        sw.WriteLine();
                    }
                }
            }
        }

        public override void WriteNextRow(object[] row)
        {
            base.WriteNextRow(row);

            if (streamWriter == null)
            {
                streamWriter = new StreamWriter(FileName, true);
            }

            StreamWriter strBuilder2 = streamWriter;

            
            for(int i=0;i<row.Length;i++)
        {
                var conv = row[i];
                System.Type t = null;
                if(conv != null)
                {
                    t = conv.GetType();
                }
                
                // Null and DBNull both become the literal text NULL.
                if (conv == null || conv == DBNull.Value)
                {
                    strBuilder2.Write("NULL");
                }
                else if (t == TYPE_BYTE_ARR)
                {
                        strBuilder2.Write(GetByteArrayValue((byte[])conv));
                }
                else if (t == TYPE_WRAPPED_BYTES)
                {
                    // Bytes are written as uppercase two-digit hex after 0x, so bytes 0x0A and
                    // 0xFF give "0x0AFF".
                    string res = "0x";

                    foreach(byte b in ((WrappedBytes)conv).Bytes)
                    {
                        res += b.ToString("X2", CultureInfo.InvariantCulture);
                    }

                    strBuilder2.Write(res);
                }
                else if (t == TYPE_XML)
                {
                    string xmlString = ((System.Xml.XmlDocument)conv).InnerXml;
                    strBuilder2.Write(xmlString);
                }
                else if(t == TYPE_FLOAT)
                {
                    // The round-trip format with invariant culture keeps full precision and a dot
                    // as the decimal separator, whatever the locale.
                    strBuilder2.Write(((float)conv).ToString("r", CultureInfo.InvariantCulture));
                }
                else if (t == TYPE_DOUBLE)
                {
                    strBuilder2.Write(((double)conv).ToString("r", CultureInfo.InvariantCulture));
                }
                else if (t == TYPE_DATETIME)
                {
                    // DateFormat comes from the base writer. When it is null, the
                    // invariant-culture default format is used.
                    if (DateFormat == null)
                    {
                        strBuilder2.Write(String.Format(CultureInfo.InvariantCulture, "{0}", conv));
                    }
                    else
                    {
                        strBuilder2.Write(((System.DateTime)conv).ToString(DateFormat));
                    }
                }
                else 
                    if (t == TYPE_STRING)
                    {
                        // Strings are written as they are, without quoting.
                        strBuilder2.Write(conv);
                    }
                    else
                    {
                        strBuilder2.Write(String.Format(CultureInfo.InvariantCulture, "{0}", conv));
                    }
                // The delimiter goes between values only, with none after the last one.
                if (i != row.Length -1 )
                {
                    strBuilder2.Write(CSVDelimiter);
                }

            }
            strBuilder2.WriteLine();

            

        }

        private string GetHeader()
        {
            if (m_columns != null)
            {
                // Joins with the delimiter from the global options, which matches CSVDelimiter
                // unless that static property was changed after construction. With no column
                // names, the constructor writes an empty header line.
                return string.Join(GlobalOptions.Instance.CsvOptions.Delimiter.ToString(), m_columns);
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
