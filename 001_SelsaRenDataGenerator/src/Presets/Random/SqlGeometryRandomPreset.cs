/*
 * Keeps X and Y bounds, a seed and a uniqueness flag for random geometry values, and carries them
 * between preset XML and a GeometryRandomGenerator. ExportToXml appends the settings as separate
 * VALUE nodes in the order MINX, MINY, MAXX, MAXY, SEED, UNIQUE. ParseFromXmlNodes reads them back
 * from positions 1 to 6 in that same order. CreateGenerator passes every setting through as it is.
 */
using SelsaRen.DataGenerator.Generators;
using System;
using System.Globalization;
using System.Xml;

namespace SelsaRen.DataGenerator.Presets.Random
{
    public class SqlGeometryRandomPreset : BasePreset
    {
        public SqlGeometryRandomPreset(int count, string name) : base(count, name)
        {
        }

        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public int Seed { get; set; }
        public bool Unique { get; set; }

        /// <summary>
        /// Node 0 is skipped, and each node from 1 to 6 must hold the attribute named for it. An
        /// absent node or attribute gives null and a NullReferenceException. Malformed text throws
        /// FormatException. UNIQUE parses back because it was written as "True" or "False".
        /// </summary>
        public static SqlGeometryRandomPreset ParseFromXmlNodes(XmlNodeList parameters, string name, int count)
        {
            return new SqlGeometryRandomPreset(count, name)
            {
                MinX = Convert.ToDouble(parameters[1].Attributes["MINX"].Value, CultureInfo.InvariantCulture),
                MinY = Convert.ToDouble(parameters[2].Attributes["MINY"].Value, CultureInfo.InvariantCulture),
                MaxX = Convert.ToDouble(parameters[3].Attributes["MAXX"].Value, CultureInfo.InvariantCulture),
                MaxY = Convert.ToDouble(parameters[4].Attributes["MAXY"].Value, CultureInfo.InvariantCulture),
                Seed = Convert.ToInt32(parameters[5].Attributes["SEED"].Value, CultureInfo.InvariantCulture),
                Unique = Convert.ToBoolean(parameters[6].Attributes["UNIQUE"].Value, CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Values are copied without checks or changes, so any ordering between minimum and maximum
        /// is left to the generator.
        /// </summary>
        public override IGenerator CreateGenerator()
        {
            return new GeometryRandomGenerator()
            {
                Count = this.Count,
                Seed = this.Seed,
                MaxX = this.MaxX,
                MaxY = this.MaxY,
                MinX = this.MinX,
                MinY = this.MinY,
                Unique = this.Unique
            };
        }

        public override XmlDocument ExportToXml(string file)
        {
            // Saving is deferred to the end of the method, after the six VALUE nodes exist; the
            // base call gets no file name.
            XmlDocument xdoc = base.ExportToXml(null);

            XmlAttributeCollection attrColl = xdoc.LastChild.FirstChild.Attributes;
            if (attrColl != null)
            {
                attrColl.Append(xdoc.CreateAttribute("TYPE"));
                // TYPE is always the SqlGeometry type name, paired with a RANDOM fill type.
                attrColl["TYPE"].Value = PresetConstants.ParseType(typeof(Microsoft.SqlServer.Types.SqlGeometry));

                attrColl.Append(xdoc.CreateAttribute("FILLTYPE"));
                attrColl["FILLTYPE"].Value = "RANDOM";
            }

            // Each setting gets its own VALUE element, and its single attribute is reached at
            // index 0. The order of these blocks must stay in step with the indexes used by
            // ParseFromXmlNodes.
            XmlNode minXNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            minXNode.Attributes.Append(xdoc.CreateAttribute("MINX"));
            // Invariant formatting writes 1.25 as "1.25" in any culture, so parsing with the
            // invariant culture gets the same double back.
            minXNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MinX);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(minXNode);

            XmlNode minYNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            minYNode.Attributes.Append(xdoc.CreateAttribute("MINY"));
            minYNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MinY);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(minYNode);

            XmlNode maxXNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            maxXNode.Attributes.Append(xdoc.CreateAttribute("MAXX"));
            maxXNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MaxX);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(maxXNode);

            XmlNode maxYNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            maxYNode.Attributes.Append(xdoc.CreateAttribute("MAXY"));
            maxYNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MaxY);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(maxYNode);

            XmlNode seedNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            seedNode.Attributes.Append(xdoc.CreateAttribute("SEED"));
            seedNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", Seed);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(seedNode);

            XmlNode uniqeNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            uniqeNode.Attributes.Append(xdoc.CreateAttribute("UNIQUE"));
            uniqeNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", Unique);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(uniqeNode);

            // Only a null name skips saving; any other string is passed to XmlDocument.Save.
            if (file != null)
            {
                xdoc.Save(file);
            }

            return xdoc;
        }
    }
}
