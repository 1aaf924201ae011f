using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.Xml;
using System.Data.SqlTypes;
using System.Collections.Generic;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using SelsaRen.DataGenerator.Generators;

namespace SelsaRen.DataGenerator.OutputGenerators.Xml
{
    /// <summary>
    /// Buffers rows in an XmlDocument laid out as DATAPACKET, with METADATA/FIELDS followed by
    /// ROWDATA, and saves it in Finish. WriteHeader must run before any row.
    /// </summary>
    public sealed class XmlDataWriter : DataWriter.BaseFileWriter
    {
        private XmlDocument m_outputDoc;
        public static char Identation = ' ';

        public List<string> ColumnNames = new List<string>();

        public List<System.Type> ColumnTypes = new List<System.Type>();

        public XmlDataWriter(string fileName, Dictionary<string, System.Type> columns) : base(fileName)
        {
            // Names and types are copied in dictionary order. The i-th name pairs with the i-th
            // type and with the i-th value of every row.
            ColumnNames.AddRange(columns.Keys);
            ColumnTypes.AddRange(columns.Values);
        }

        #region Serialization code

        // To complete the reading and writing of data from and into files,
        // this class also provides several static methods for the 
        // merging of this and other files.


        #region Make File Methods

        #region Merges two files
        public static void MergeFiles(string file1, string file2)
        {
            // Both files must have DATAPACKET as their first node, with METADATA/FIELDS first and
            // ROWDATA next. A leading XML declaration would become FirstChild instead.
            System.Xml.XmlDocument xmlDocOne = new XmlDocument();
            xmlDocOne.Load(file1);

            System.Xml.XmlDocument xmlDoctwo = new XmlDocument();
            xmlDoctwo.Load(file2);

            //right side

            XmlNodeList nodeNewSchema = xmlDoctwo.FirstChild.FirstChild.FirstChild.ChildNodes;
            XmlNode nodeOldSchema = xmlDocOne.FirstChild.FirstChild.FirstChild;

            // Field names must be unique across both files. A clash throws before Save, so neither
            // file on disk is changed.
            foreach (XmlNode curNode in nodeNewSchema)
            {
                XmlNode appendMe = xmlDocOne.ImportNode(curNode, true);

                foreach (var item in nodeOldSchema.ChildNodes)
                {
                    if (((XmlNode)item).Attributes["attrname"].Value == appendMe.Attributes["attrname"].Value)
                    {
                        throw new System.Reflection.AmbiguousMatchException("Duplicate column identifier.");
                    }
                }


                nodeOldSchema.AppendChild(appendMe);

            }


            //Row Data
            //right side
            XmlNode nodeNewRow = xmlDoctwo.FirstChild.FirstChild.NextSibling;
            XmlNode nodeOldRow = xmlDocOne.FirstChild.FirstChild.NextSibling;


            // Row i of file2 adds only its first attribute to row i of file1, and SetNamedItem
            // replaces a same-named attribute. The XmlNodeList indexer returns null past the end,
            // so surplus rows of file1 stay unchanged.
            for (int i = 0; i != nodeOldRow.ChildNodes.Count; i++)
            {
                if (nodeNewRow.ChildNodes[i] != null)
                    nodeOldRow.ChildNodes[i].Attributes.SetNamedItem(
                        xmlDocOne.ImportNode(nodeNewRow.ChildNodes[i].Attributes[0], true));
            }

            // Surplus rows of file2 are copied whole and carry only file2's attributes.
            if (nodeNewRow.ChildNodes.Count > nodeOldRow.ChildNodes.Count)
            {
                for (int i = nodeOldRow.ChildNodes.Count; i != nodeNewRow.ChildNodes.Count; i++)
                {
                    XmlNode appendMe = xmlDocOne.ImportNode(nodeNewRow.ChildNodes[i], true);
                    nodeOldRow.AppendChild(appendMe);
                }
            }

            // original file is changed now:
            xmlDocOne.Save(file1);

            // the duplicate file is deleted:
            System.IO.File.Delete(file2);
        }


        #endregion

        #region Write Data To File
        /// <summary>
        /// Takes the IEnumerator-objects provided and merges the according data into 
        /// the file "table". The file "table" is created using the column collection.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="columns"></param>
        /// <param name="columnTypes"></param>
        /// <param name="table"></param>
        public static void MergeDataToFile(IEnumerator[] data, string[] columns, string[] columnTypes, string table)
        {
            // data, columns and columnTypes are matched by index, so all three must have the same
            // length.
            if (data.Length != columns.Length || data.Length != columnTypes.Length)
            {
                throw new System.ArgumentException("Column titles count does not match data count", "columns");
            }

            System.Xml.XmlDocument xmlDocOne = new XmlDocument();
            xmlDocOne.LoadXml(
                "<DATAPACKET Version=\"2.0\"><METADATA><FIELDS></FIELDS></METADATA><ROWDATA></ROWDATA></DATAPACKET>");

            // the method does not check if the metadata and the data belong together
            // - that is intentional.

            // make sure the column names are unique
            for (int i = 0; i != columns.Length; i++)
            {
                // The comparison is ordinal, so names that differ only in case are accepted.
                for (int j = i + 1; j < columns.Length; j++)
                {
                    if (columns[i] == columns[j])
                    {
                        throw new System.Reflection.AmbiguousMatchException("Duplicate column identifier");
                    }
                }

            }

            // insert column metadata: -------------------------
            XmlNode nodeNewSchema = xmlDocOne.FirstChild.FirstChild.FirstChild;
            for (int i = 0; i < columns.Length; i++)
            {
                //nodes
                XmlNode newNode = xmlDocOne.CreateNode(XmlNodeType.Element, "FIELD", xmlDocOne.NamespaceURI);
                newNode.Attributes.Append(xmlDocOne.CreateAttribute("attrname"));
                newNode.Attributes["attrname"].Value = columns[i];
                newNode.Attributes.Append(xmlDocOne.CreateAttribute("fieldtype"));
                newNode.Attributes["fieldtype"].Value = columnTypes[i];

                nodeNewSchema.AppendChild(newNode);
            }

            // insert row data: -------------------------------

            XmlNode nodeNewRow = xmlDocOne.FirstChild.LastChild;

            bool finished = false;

            while (!finished)
            {   // here enumerating takes place
                // Every enumerator is advanced on each pass, even after one is exhausted. The loop
                // ends at the shortest input.
                foreach (IEnumerator m in data)
                {
                    if (!m.MoveNext())
                        finished = true;
                }

                if (!finished)
                {
                    XmlNode newNode = xmlDocOne.CreateNode(XmlNodeType.Element, "ROW", xmlDocOne.NamespaceURI);

                    int count = 0;
                    foreach (IEnumerator m in data)
                    {
                        // The column name becomes the attribute name, so it must be a valid XML
                        // name or CreateAttribute throws.
                        newNode.Attributes.Append(xmlDocOne.CreateAttribute(columns[count]));
                        // A null Current throws here.
                        newNode.Attributes[count].Value = m.Current.ToString();
                        count++;
                    }

                    nodeNewRow.AppendChild(newNode);
                }
            }
            // table is the output file path, and the file is overwritten.
            xmlDocOne.Save(table);
        }



        #endregion
        #endregion

        /// <summary>
        /// Writes the header information in the target XML file.
        /// Should be called before any other WriteXXX method are called.
        /// </summary>

        public XmlDocument WriteHeader()
        {
            // create xml doc:
            m_outputDoc = new XmlDocument();

            string xmlNamespace = string.Empty;
            if(!string.IsNullOrEmpty(GlobalOptions.Instance.XmlOptions.Namespace))
            {
                // The namespace is inserted without escaping, so a double quote in it makes
                // LoadXml fail.
                xmlNamespace = string.Format(" xmlns:export=\"{0}\"", GlobalOptions.Instance.XmlOptions.Namespace);
            }
            string xml = string.Format("<DATAPACKET Version=\"2.0\"{0}><METADATA><FIELDS></FIELDS></METADATA><ROWDATA></ROWDATA></DATAPACKET>", xmlNamespace);

            // in the schema's meta data, it will be found, which tags
            // are to be found in the Xml file.

            //  make document from preformatted xml text.
            m_outputDoc.LoadXml(xml);

            #region Header Information

            // insert column metadata: -------------------------
            XmlNode nodeNewSchema = m_outputDoc.FirstChild.FirstChild.FirstChild;
            for (int i = 0; i < ColumnNames.Count; i++)
            {
                //nodes
                XmlNode newNode = m_outputDoc.CreateNode(XmlNodeType.Element, "FIELD", m_outputDoc.NamespaceURI);
                newNode.Attributes.Append(m_outputDoc.CreateAttribute("attrname"));
                newNode.Attributes.Append(m_outputDoc.CreateAttribute("fieldtype"));
                newNode.Attributes[0].Value =  ColumnNames[i];
                // Parse throws KeyNotFoundException for any type missing from XmlPredefines, so
                // every column type must be listed there.
                newNode.Attributes[1].Value = XmlPredefines.Parse(ColumnTypes[i]);

                AddElement(nodeNewSchema, newNode);
            }

          
            #endregion
            return m_outputDoc;
        }

        /// <summary>
        /// Adds a row of data to the ROWDATA section of the buffered document.
        /// </summary>
        /// <param name="row"></param>
        public override void WriteNextRow(object[] row)
        {
            // Only WriteHeader creates the document, so a row written before it fails here.
            if (m_outputDoc == null)
            {
                throw new System.NullReferenceException("Call WriteHeader first");
            }
            string[] values = new string[row.Length];
            // convert all the incoming data into strings
            for (int i = 0; i != row.Length; i++)
            {
                // null is replaced with DBNull in the caller's array too, then written as NULL.
                if (row[i] == null)
                {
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

                    foreach(byte b in ((WrappedBytes)row[i]).Bytes)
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
                        string xmlStringEncoded = xmlString;
                        values[i] = xmlStringEncoded;
                    }
                    else if (row[i].GetType() == typeof(float))
                    {
                        // Round-trip format, but with the current culture, unlike the text writer.
                        values[i] = ((float)row[i]).ToString("r");
                    }
                    else if(row[i].GetType() == typeof(DateTime))
                    {
                        if(DateFormat == null)
                        {
                            values[i] = row[i].ToString();
                        }
                        else
                        {
                            values[i] = ((DateTime)row[i]).ToString(DateFormat);
                        }
                    }
                    else
                    {
                        values[i] = row[i].ToString();
                    }
                }
            }
            // this checks if the row of data to be written conforms to the 
            // schema prescribed in the header:
            if (values.Length != ColumnNames.Count)
            {
                throw new System.ArgumentException(
                    "The number of columns does not match.", "row");
            }

            XmlNode nodeNewRow = m_outputDoc.CreateNode(XmlNodeType.Element, "ROW", m_outputDoc.NamespaceURI);
            XmlNode nodeParent = m_outputDoc.FirstChild.LastChild;

            for (int i = 0; i != ColumnNames.Count; i++)
            {
                // Row attribute names are sanitised, but the header's attrname keeps the raw name,
                // so the two can differ.
                nodeNewRow.Attributes.Append(m_outputDoc.CreateAttribute(CheckColumn(ColumnNames[i])));
                nodeNewRow.Attributes[i].Value = values[i];
            }

            AddElement(nodeParent, nodeNewRow);
            
            // ROW was added to ROWDATA section
            base.WriteNextRow(null);
        }

        /// There's certain names and values which would
        /// render this XML-file invalid.
        /// for example, ' /' or $ is a no no!
        /// <param name="columnName"> Column to be checked</param>
        /// <returns>Column Name which has been checked</returns>
        private string CheckColumn(string columnName)
        {
            // Removes '/' and '$', then EncodeLocalName escapes what remains. For example, "Unit
            // Price" becomes "Unit_x0020_Price".
            columnName = columnName.Replace("/", "");

            columnName = columnName.Replace("$", "");

            return XmlConvert.EncodeLocalName(columnName);
        }

       
        public void Finish()
        {
            // Nothing is saved without a header or a file name. The preview constructor passes an
            // empty name.
            if (m_outputDoc != null && !string.IsNullOrEmpty(FileName))
            {
                m_outputDoc.Save(FileName);
            }
        }

        private void AddElement(System.Xml.XmlNode to, System.Xml.XmlNode what)
        {
            to.AppendChild(what);
        }

        #endregion
    }
}
