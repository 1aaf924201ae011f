/*
 * Produces XML in the DATAPACKET layout: a METADATA/FIELDS header followed by ROWDATA, with one
 * attribute-only ROW per record. The constructors that take a file name drive an XmlDataWriter.
 * GenerateOutput writes the header, lets the base class stream the rows, reports progress and then
 * saves the document. The constructor that takes column info instead keeps the generators and the
 * column map, so GetData can build a preview string by hand through GetHeader and AppendNextRow.
 * Because GetData and AppendNextRow read that column map, they need that constructor.
 */
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace SelsaRen.DataGenerator.OutputGenerators.Xml
{
    public sealed class XmlOutputGenerator : BaseOutputGenerator
    {
        /// <summary>
        /// The table name used for progress reporting. Only the file-writing constructors set it.
        /// </summary>
        private string m_table;


        private IEnumerable<IGenerator> generators;
        private Dictionary<string, Type> colInfo;
        private string p;

        public XmlOutputGenerator(IEnumerable<IGenerator> generators, string fileName, Dictionary<string, Type> columns, string TableName) : base(generators)
        {
            DataWriter = new XmlDataWriter(fileName, columns);
            m_table = TableName;
        }

        /// <summary>
        /// Preview constructor: the writer gets an empty file name, so Finish saves nothing.
        /// </summary>
        public XmlOutputGenerator(IEnumerable<IGenerator> generators, Dictionary<string, Type> colInfo, string p) : base(generators)
        {

            DataWriter = new XmlDataWriter("", colInfo);

            this.generators = generators;
            this.colInfo = colInfo;
            this.p = p;
        }

        public XmlOutputGenerator(IDataReader reader, string fileName, Dictionary<string, Type> columns, string TableName) : base(reader)
        {
            DataWriter = new XmlDataWriter(fileName, columns);
            m_table = TableName;
        }

       

        /// <summary>
        /// WriteHeader must run before the base generation, because XmlDataWriter.WriteNextRow
        /// throws when no header document exists. Finish then saves that document under the file
        /// name.
        /// </summary>
        public override void GenerateOutput(DataGeneratorProjectSettings projectSettings)
        {                
            ((XmlDataWriter)DataWriter).WriteHeader();

            base.GenerateOutput(projectSettings);

            // Progress is raised only when a listener is attached and this table differs from the
            // one that OutputProgressEventArgs currently records.
            if(ProgresssListener != null && m_table != DataGeneratorProject.OutputProgressEventArgs.CurrentTable)
            {
                ProgresssListener(this, new DataGeneratorProject.OutputProgressEventArgs(m_dataWriter.RowsWritten, m_table, Actions.Exporting));
            }
            ((XmlDataWriter) DataWriter).Finish();
        }

        internal string GetData()
        {
            StringBuilder strBuilder = new StringBuilder();
            string header = GetHeader();
            strBuilder.AppendFormat(header);

            var preview = PreviewData.Transfer(generators.ToList());
            bool finished = false;
            List<object> row = new List<object>();
            if(preview.Count==0)
            {
                return String.Empty;
            }
            // The ROWDATA start tag is split across lines so that the optional export namespace
            // declaration can sit inside it.
            strBuilder.AppendLine("  <ROWDATA");
            if(!string.IsNullOrEmpty(GlobalOptions.Instance.XmlOptions.Namespace))
            {
                strBuilder.AppendLine(string.Format(" xmlns:export=\"{0}\"", GlobalOptions.Instance.XmlOptions.Namespace));
            }
            strBuilder.AppendLine(">");

            while (!finished)
            {
                // The loop ends as soon as any non-null enumerator is exhausted. Any stops there,
                // so enumerators after it are not advanced in that pass.
                finished = preview.Any(enumerator => (enumerator != null) && !enumerator.MoveNext());

                if (!finished)
                {
                    row.Clear();
                    // Current is read from every enumerator in generator order, giving one value
                    // per column.
                    row.AddRange(preview.Select(enumerator => enumerator.Current));
                    strBuilder.AppendLine(AppendNextRow(row.ToArray()));

                }
            }
            
            strBuilder.AppendLine("  </ROWDATA>");
            strBuilder.AppendLine("</DATAPACKET>");
            return strBuilder.ToString();
        }

        private string GetRow(List<object> row)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the opening of the document up to the end of METADATA, with one FIELD per colInfo
        /// entry. The DATAPACKET element is left open for GetData to close.
        /// </summary>
        private string GetHeader()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("<DATAPACKET Version=\"2.0\">");
            strBuilder.AppendLine("  <METADATA>");
            strBuilder.AppendLine("    <FIELDS>");
            // in the schema's meta data, it will be found, which tags
            // are to be found in the Xml file.

            // META DATA LOOP

            foreach(var col in colInfo)
            {
                // fieldtype is the short name of the CLR type, so Int32 gives "Int32" rather than
                // the "i4" code that XmlPredefines maps it to.
                strBuilder.AppendLine(string.Format("      <FIELD attrname=\"{0}\" fieldtype=\"{1}\" />", col.Key, col.Value.Name));
            }
            strBuilder.AppendLine("    </FIELDS>");
            strBuilder.AppendLine("  </METADATA>");
            return strBuilder.ToString();
        }

        private void AddElement(System.Xml.XmlNode to, System.Xml.XmlNode what)
        {
            to.AppendChild(what);
        }

       


        public string AppendNextRow(object[] row)
        {
            string[] values = new string[row.Length];
            // convert all the incoming data into strings
            for (int i = 0; i != row.Length; i++)
            {
                if (row[i] == null)
                {
                    // Null entries are replaced by DBNull in the caller's array, and are then
                    // written as NULL.
                    row[i] = DBNull.Value;
                }
                if (row[i].GetType() == typeof(byte[]))
                {
                    values[i] = HexString.GetByteArrayValue((byte[])row[i]);
                }
                else if (row[i] == DBNull.Value)
                {
                    values[i] = "NULL";
                }
                else if (row[i].GetType() == typeof(WrappedBytes))
                {
                    string res = "0x";

                    foreach (byte b in ((WrappedBytes)row[i]).Bytes)
                    {
                        res += b.ToString("X2");
                    }

                    values[i] = res;
                }
                else
                // partially reflect the type of "row[i]"
                {
                    if (row[i].GetType() == typeof(XmlDocument))
                    {
                        // note: XML is written, each piece in one attribute
                        string xmlString = ((XmlDocument)row[i]).InnerXml;
                        // The XML text is HTML-encoded so that its markup is escaped inside the
                        // attribute value.
                        string xmlStringEncoded = HttpUtility.HtmlEncode(xmlString);
                        values[i] = xmlStringEncoded;
                    }
                    else if (row[i].GetType() == typeof(float))
                    {
                        values[i] = ((float)row[i]).ToString("r");
                    }
                    else if (row[i].GetType() == typeof(DateTime))
                    {
                        if (GlobalOptions.Instance.ScriptOptions.DateFormat == null)
                        {
                            values[i] = row[i].ToString();
                        }
                        else
                        {
                            // The date format comes from the global script options, not from any
                            // writer setting.
                            values[i] = ((DateTime)row[i]).ToString(GlobalOptions.Instance.ScriptOptions.DateFormat);
                        }
                    }
                    else
                    {
                        // Attribute encoding escapes quotes, ampersands and less-than signs.
                        // Values from the earlier branches are inserted without it.
                        values[i] = HttpUtility.HtmlAttributeEncode(row[i].ToString());
                    }
                }
            }
            // Values pair with colInfo keys by position, so the key order has to follow the
            // generator order. With keys Id and Name and values 1 and "Ann", the result is <ROW
            // Id="1" Name="Ann" />.
            List<string> ColumnNames = new List<string>(colInfo.Keys);
            StringBuilder strBuilder = new StringBuilder("    <ROW");

            for (int i = 0; i < ColumnNames.Count; i++)
            {
                strBuilder.Append(string.Format(" {0}=\"{1}\"", ColumnNames[i].ToString(), values[i], this.ToString()));
            }

            strBuilder.Append(" />");
            return strBuilder.ToString();
        }
    }
}
