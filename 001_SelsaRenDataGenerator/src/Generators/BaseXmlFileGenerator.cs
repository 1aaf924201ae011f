/*
 * Supplies generated values from the XML file named by FileName, picking text nodes in the way
 * Method selects. Wildcard mode streams the document and keeps the text of elements whose names
 * match SearchValue. Path mode walks a slash-separated element path level by level and keeps the
 * first text of each element at the end of the path. Either list goes through ProcessShuffle into
 * srcValues via FillSrcValues, and subclasses convert each string in GetValue.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Xml;
using SelsaRen.DataGenerator.Generators.DataSource;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    public abstract class BaseXmlFileGenerator<T> : BaseDataSourceGenerator<T, String>, IXmlFileGenerator
    {
        #region IFileGenerator implementation

        protected String fileName;

        public String FileName
        {
            get { return fileName; }
            set
            {
                if (fileName != value)
                {
                    fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }

        public XmlFileSearchMethod Method { get; set; }

        /// <summary>
        /// Read as an element-name wildcard in Wildcard mode, or as a path such as root/item/name
        /// in Path mode.
        /// </summary>
        public String SearchValue { get; set; }

        private String[] GetXmlFileData()
        {
            var list = new List<string>();

            // Any other Method value leaves the list empty, so no source values are produced.
            if (Method == XmlFileSearchMethod.Wildcard)
            {
                list = getAllXmlValues();
            }
            else if(Method == XmlFileSearchMethod.Path)
            {
                list = getAllXmlPathes();
            }

            return ProcessShuffle(list);
        }

        private List<string> getAllXmlValues()
        {
            var list = new List<string>();

            WildcardPattern searchPattern = new WildcardPattern(SearchValue);
            // Holds the name of the innermost open element, or is empty once an end tag has closed
            // it.
            string lastFoundNode = String.Empty;

            using (var xmlReader = XmlReader.Create(FileName))
            {
                while (xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            lastFoundNode = xmlReader.Name;
                            break;
                        case XmlNodeType.Text:                            
                            // Only Text nodes count here. CDATA sections are a separate node type
                            // and are not collected.
                            if (!String.IsNullOrEmpty(lastFoundNode) && searchPattern.IsMatch(lastFoundNode))
                            {
                                list.Add(xmlReader.Value);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Clearing the name here keeps text that follows a child's closing tag
                            // from being credited to that child.
                            lastFoundNode = String.Empty;
                            break;
                    }
                }
            }

            return list;
        }

        private List<string> getAllXmlPathes()
        {            
            var list = new List<string>();

            // Example: for root/item/name and
            // <root><item><name>A</name><name>B</name></item><item><name>C</name></item></root>,
            // the walk yields A, B and C in document order.
            String[] xmlPath = SearchValue.Split('/');

            int currentNodeLevel = 0;
            int lastNodeLevel = xmlPath.Length - 1;

            bool reachedEnd = false;

            // nodeDepths[k] holds the reader depth at which path segment k was last matched, so
            // segment k+1 must sit exactly one level below it.
            int[] nodeDepths = new int[xmlPath.Length];
            // Set when a search stops on an element that belongs to a higher level. That element
            // is then tested again instead of being read past.
            bool isOnNextNode = false;

            using (var xmlReader = XmlReader.Create(FileName))
            {
                while (!reachedEnd)
                {
                    string currentnode = xmlPath[currentNodeLevel];

                    // Segment 0 is searched with parent depth -1, which lets it match at any
                    // depth.
                    if (ReadToFollowingInPath(xmlReader, currentnode, currentNodeLevel == 0 ? -1 : nodeDepths[currentNodeLevel - 1], ref isOnNextNode))
                    {
                        nodeDepths[currentNodeLevel] = xmlReader.Depth;
                        if (currentNodeLevel == lastNodeLevel)
                        {
                            bool foundNodeValue = xmlReader.IsEmptyElement;
                            // Takes the first text node met before any end tag, so for
                            // <name><b>x</b></name> the value is x. An empty element adds nothing.
                            while (!foundNodeValue && xmlReader.Read())
                            {
                                switch (xmlReader.NodeType)
                                {
                                    case XmlNodeType.Text:
                                        list.Add(xmlReader.Value);
                                        foundNodeValue = true;
                                        break;
                                    case XmlNodeType.EndElement:
                                        foundNodeValue = true;
                                        break;
                                }
                            }                                                                                                                                    
                        }
                        else
                        {
                            // Descend to the next segment. After the last segment matches, the
                            // level stays put, so the next pass looks for another same-named
                            // sibling under the same parent.
                            currentNodeLevel ++;
                        }
                    }
                    else
                    {
                        // With no more matches under this parent, climb back one segment. A
                        // failure at segment 0 means the document is exhausted.
                        currentNodeLevel --;
                        if (currentNodeLevel < 0)
                        {
                            reachedEnd = true;
                        }
                    }
                }
            }

            return list;
        }

        private static bool ReadToFollowingInPath(XmlReader xmlReader, string name, int parentDepth, ref bool isOnNextNode)
        {
            while (isOnNextNode || xmlReader.Read())
            {
                isOnNextNode = false;
                // A node at or above the parent's depth means the parent has closed, so the search
                // at this level ends.
                if (parentDepth >= 0 && xmlReader.Depth <= parentDepth)
                {
                    isOnNextNode = xmlReader.NodeType == XmlNodeType.Element;
                    return false;
                }
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == name
                    && (parentDepth < 0 || xmlReader.Depth == parentDepth + 1))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void FillSrcValues()
        {
            srcValues = GetXmlFileData();
        }

        #endregion

        #region IGenerator

        public override void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique)
        {
            base.SetValuesFromParent(generator, table, isNullable, isDbUnique);
            if (!isDbUnique)
            {
                generator.GetType().GetProperty("Loop").SetValue(generator, table.Loop);
            }
            generator.GetType().GetProperty("Shuffle").SetValue(generator, table.Shuffle);
        }

        public override String ToString()
        {
            return "XmlFile generator";
        }

        #endregion
    }
}
