/*
 * Produces random XmlDocument values in one of three modes chosen by GenType. All builds new
 * documents from random element names, one to three attributes per element and a child tree of
 * random depth. Content and Elements deep-clone the SrcValues document at the same index and
 * either replace the text and attribute values or rename every element and attribute while keeping
 * the values, so the result keeps the source's shape. The two template modes fill at most as many
 * slots as there are source documents and return that smaller count. SrcValues is excluded from
 * XML serialization.
 */
using System;
using System.Xml;
using SelsaRen.DataGenerator.Enums;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class XmlRandomGenerator : BaseCachedRandomGenerator<XmlDocument>
    {
        /// <summary>
        /// Builds whole random documents unless changed.
        /// </summary>
        private XmlGenType m_genType = XmlGenType.All;

        public XmlGenType GenType
        {
            get
            {
                return m_genType;
            }

            set
            {
                m_genType = value;
            }
        }


        [System.Xml.Serialization.XmlIgnore]
        public XmlDocument[] SrcValues
        {
            get;
            set;
        }

        protected override int FillValuesLocal(XmlDocument[] values, int cnt)
        {
            // Example: cnt 10 with 4 source documents gives 4; with no sources it is 0, so the
            // template modes then fill nothing.
            int srcCnt = SrcValues == null ? 0 : Math.Min(cnt, SrcValues.Length);
            switch (GenType)
            {
                case XmlGenType.All:
                    for (int i = 0; i < cnt; ++i)
                        values[i] = this.GenerateXml(this.randomGenerator);
                    break;
                case XmlGenType.Content:
                    for (int i = 0; i < srcCnt; ++i)
                        values[i] = this.GenerateXmlContent(this.randomGenerator, SrcValues[i]);
                    return srcCnt;
                case XmlGenType.Elements:
                    for (int i = 0; i < srcCnt; ++i)
                        values[i] = this.GenerateXmlElement(this.randomGenerator, SrcValues[i]);
                    return srcCnt;
            }
            return cnt;
        }

        private void GenerateAttributes(XmlElement parent, Random randomGenerator)
        {
            // Next(1, 4) gives 1 to 3 attributes. An exception from SetAttribute is swallowed so
            // that attribute is skipped, and a repeated name overwrites the earlier value, so an
            // element can end up with fewer attributes.
            for (int attributeCount = randomGenerator.Next(1, 4); attributeCount > 0; --attributeCount)
            {
                try
                {
                    parent.SetAttribute(Helpers.StringHelper.RandomString(randomGenerator.Next(3, 11), randomGenerator), Helpers.StringHelper.RandomString(randomGenerator.Next(3, 11), randomGenerator));
                }
                catch 
                { 
                
                }
            }
        }

        private void GenerateChildNodes(XmlElement parent, Random randomGenerator)
        {
            // Each element gets 1 to 3 children whose names are 5 to 19 characters long.
            for (int i = randomGenerator.Next(1, 4); i > 0; --i)
            {
                XmlElement element = parent.OwnerDocument.CreateElement(Helpers.StringHelper.RandomString(randomGenerator.Next(5, 20), randomGenerator));
                parent.AppendChild(element);
                GenerateAttributes(element, randomGenerator);
                // Next(-10, 2) yields -10 to 1 and only 1 passes, so each child recurses with
                // probability 1/12; with about two children per element, trees stay shallow
                // although depth has no fixed cap.
                if (randomGenerator.Next(-10, 2) > 0)
                    GenerateChildNodes(element, randomGenerator);
            }
        }

        private XmlDocument GenerateXml(Random randomGenerator)
        {
            XmlDocument result = new XmlDocument();
            // The random root must exist before GenerateChildNodes, which starts from
            // DocumentElement.
            result.AppendChild(result.CreateElement(Helpers.StringHelper.RandomString(randomGenerator.Next(5, 20), randomGenerator)));
            GenerateChildNodes(result.DocumentElement, randomGenerator);
            return result;
        }

        private void GenerateXmlContentNode(Random randomGenerator, XmlNode template)
        {
            // Attributes is null for node types that cannot carry attributes, such as text or the
            // document itself.
            if (template.Attributes != null)
            {
                foreach (XmlAttribute attribute in template.Attributes)
                {
                    attribute.Value = Helpers.StringHelper.RandomString(randomGenerator.Next(5, 20), randomGenerator);
                }
            }
            // Only leaf nodes get new content; nodes with children are descended into instead.
            if (template.ChildNodes == null ||
                template.ChildNodes.Count == 0)
            {
                // Leaves of the listed types have no value to replace, so an empty element stays
                // empty; e.g. in <a x="1">hi</a>, x gets a random value and the text node "hi"
                // gets a random string of 5 to 19 characters.
                if (template.NodeType != XmlNodeType.Element &&
                    template.NodeType != XmlNodeType.Document &&
                    template.NodeType != XmlNodeType.XmlDeclaration &&
                    template.NodeType != XmlNodeType.DocumentType &&
                    template.NodeType != XmlNodeType.Attribute)
                    template.Value = Helpers.StringHelper.RandomString(randomGenerator.Next(5, 20), randomGenerator);
            }else
                foreach (XmlNode node in template.ChildNodes)
                {
                    GenerateXmlContentNode(randomGenerator, node);
                }
        }

        private XmlDocument GenerateXmlContent(Random randomGenerator, XmlDocument template)
        {
            if (template == null)
                return null;
            // XmlDocument.Clone makes a deep copy, so the source template is left unchanged.
            XmlDocument result = template.Clone() as XmlDocument;
            GenerateXmlContentNode(randomGenerator, result);
            return result;
        }

        private XmlDocument GenerateXmlElement(Random randomGenerator, XmlDocument template)
        {
            if (template == null)
                return null;
            XmlDocument result = template.Clone() as XmlDocument;
            // The document serves both as the starting node and as the factory for new attributes;
            // having no attributes, it only has its children renamed.
            GenerateXmlElementNode(randomGenerator, result, result);
            return result;
        }

        private void GenerateXmlElementNode(Random randomGenerator, XmlNode template, XmlDocument doc)
        {
            // Replacements are collected first and reattached after RemoveAll, so the node is
            // rebuilt with new attribute and child names in the original order.
            System.Collections.Generic.List<XmlAttribute> attributes = new System.Collections.Generic.List<XmlAttribute>();
            System.Collections.Generic.List<XmlNode> childNodes = new System.Collections.Generic.List<XmlNode>();
            // Names are kept distinct among sibling attributes, then, after clearing, among
            // sibling children.
            System.Collections.Generic.HashSet<string> hash = new System.Collections.Generic.HashSet<string>();
            if (template.Attributes != null)
            {
                foreach (XmlAttribute attribute in template.Attributes)
                {
                    string newName = null;
                    do
                    {
                        newName = Helpers.StringHelper.RandomString(randomGenerator.Next(5, 20), randomGenerator);
                    } while (hash.Contains(newName));
                    hash.Add(newName);

                    // The new attribute has no namespace and carries the old attribute's value.
                    XmlAttribute newAttribute = doc.CreateAttribute(newName);
                    newAttribute.Value = attribute.Value;
                    attributes.Add(newAttribute);
                }
            }
            hash.Clear();
            if (template.ChildNodes != null && template.ChildNodes.Count > 0)
            {
                // Indexing is used rather than enumeration because RenameNode swaps the child in
                // place; ReplaceChild keeps its position, so idx stays valid.
                for (int idx = 0; idx < template.ChildNodes.Count; ++idx)
                {
                    XmlNode node = template.ChildNodes[idx];
                    string newName = null;
                    do
                    {
                        newName = Helpers.StringHelper.RandomString(randomGenerator.Next(5, 20), randomGenerator);
                    } while (hash.Contains(newName));
                    hash.Add(newName);
                    // Non-element children also draw a name, but for them RenameNode returns a
                    // detached clone and the name goes unused.
                    XmlNode n = RenameNode(node, null, newName);
                    // The renamed node's own attributes and children are rebuilt before it is
                    // collected.
                    GenerateXmlElementNode(randomGenerator, n, doc);
                    childNodes.Add(n);
                }
            }
            // RemoveAll detaches the attributes and children, including the renamed elements
            // already in place, which are then appended again. For the document node the
            // attributes list is empty, so its null Attributes is never used.
            template.RemoveAll();
            foreach (XmlAttribute attribute in attributes)
            {
                template.Attributes.Append(attribute);
            }
            foreach (XmlNode node in childNodes)
            {
                template.AppendChild(node);
            }
        }

        /// <summary>
        /// Renames the specified XmlNode by creating a new node with the new name, 
        /// copying over any child XmlNodes and attributes, and then replacing the 
        /// named node in the tree. 
        /// This method does not work on XmlDocument objects.
        /// 
        /// XmlNode RenameNode(XmlNode node, string namespaceURI, string qualifiedName)
        /// </summary>
        /// <param name="node">XmlNode to rename.</param>
        /// <param name="namespaceURI">The new namespaceURI.</param>
        /// <param name="qualifiedName">The new qualifiedName.</param>
        /// <returns>The new node with the new name.</returns>
        public static XmlNode RenameNode(XmlNode node, string namespaceURI, string qualifiedName)
        {
            // Only elements get a new name; any other node type is returned as a detached clone
            // and the original stays in the tree.
            if (node.NodeType == XmlNodeType.Element)
            {
                XmlElement element = (XmlElement)node;

                // Create new node with the new name.
                XmlElement newElement = node.OwnerDocument.CreateElement(qualifiedName, namespaceURI);

                // Transfer the attributes from the old node to the new.
                while (element.HasAttributes)
                {
                    // Removing attributes removes them from their old node.
                    XmlAttribute attr = element.RemoveAttributeNode(element.Attributes[0]);
                    // SetAttributeNode adds the detached attribute under its own name and keeps
                    // its value.
                    newElement.SetAttributeNode(attr);
                }

                // Transfer the child nodes from the old node to the new.
                while (element.HasChildNodes)
                {
                    // Removing child nodes removes them from their old parent.
                    newElement.AppendChild(element.FirstChild);
                }

                // A node with no parent is not in a tree, so the new element is simply returned.
                if (element.ParentNode != null)
                {
                    // Replace old node with the new node in the DOM tree.
                    element.ParentNode.ReplaceChild(newElement, element);
                }

                return newElement;
            }
            return node.Clone();
        }
    }
}
