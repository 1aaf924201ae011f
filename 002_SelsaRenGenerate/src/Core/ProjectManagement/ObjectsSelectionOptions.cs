using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using SelsaRen.Common.Misc;

namespace SelsaRen.Generate.Core.ProjectManagement
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ObjectsSelectionOptions
    {
        #region Fields

        private List<ObjectsSelectionItem> m_objectsSelection = new List<ObjectsSelectionItem>();

        #endregion

        #region Methods

        public void Clear()
        {
            m_objectsSelection.Clear();
        }

        public void Add(string tableName, string columnName)
        {
            m_objectsSelection.Add(new ObjectsSelectionItem(tableName, columnName));
        }

        /// <summary>
        /// Returns the internal list itself, so later Add or Clear calls show through it.
        /// </summary>
        public IEnumerable<ObjectsSelectionItem> Get()
        {
            return m_objectsSelection;
        }

        #endregion

        #region XML Related

        /// <summary>
        /// Appends to the current items without clearing them first. Child names match "Item"
        /// regardless of case, and each one must carry both attributes or reading them fails.
        /// </summary>
        public void FromXml(XmlElement xmlElement)
        {
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (string.Compare(node.Name, "Item", true) == 0)
                {
                    string tableName = node.Attributes["TableName"].Value;
                    string columnName = node.Attributes["ColumnName"].Value;

                    Add(tableName, columnName);
                }
            }
        }

        /// <summary>
        /// Produces only the item lines, without an enclosing element. Each item goes on its own
        /// tab-indented line, and an empty selection yields just "\r\n".
        /// </summary>
        public string ToXml()
        {
            string res = string.Empty;
            foreach (ObjectsSelectionItem item in m_objectsSelection)
            {
                res += "\r\n\t<Item TableName=\"" + StrUtils.XmlEncode(item.TableName) + "\" ColumnName=\"" + StrUtils.XmlEncode(item.ColumnName) + "\" />";
            }

            return res + "\r\n";
        }

        #endregion

        #region ObjectsSelectionItem

        public class ObjectsSelectionItem
        {
            #region Fields

            private string m_tableName = string.Empty;

            private string m_columnName = string.Empty;

            #endregion

            #region Constructor

            public ObjectsSelectionItem(string tableName, string columnName)
            {
                m_tableName = tableName;
                m_columnName = columnName;
            }

            #endregion

            #region Properties

            public string TableName           { get { return m_tableName;  } }
            public string ColumnName          { get { return m_columnName; } }

            #endregion

        } // ObjectsSelectionItem

        #endregion
    }
}
