/*
 * Holds a latitude and longitude range, a seed and a uniqueness flag for random geography values,
 * and moves them between preset XML and a GeographyRandomGenerator. ExportToXml writes each
 * setting as its own VALUE node. ParseFromXmlNodes rebuilds a preset from those nodes, reading
 * them at positions 1 to 6 in the same order they are appended. CreateGenerator copies every
 * setting across unchanged.
 */
using SelsaRen.DataGenerator.Generators;
using System;
using System.Globalization;
using System.Xml;

namespace SelsaRen.DataGenerator.Presets.Random
{
    public class SqlGeographyRandomPreset : BasePreset
    {
        public SqlGeographyRandomPreset(int count, string name) : base(count, name)
        {
        }

        public double MinLatitude { get; set; }
        public double MinLongitude { get; set; }
        public double MaxLatitude { get; set; }
        public double MaxLongitude { get; set; }
        public int Seed { get; set; }
        public bool Unique { get; set; }

        /// <summary>
        /// Position 0 of parameters is not read; positions 1 to 6 must each carry the named
        /// attribute. A missing position or attribute yields null and then a
        /// NullReferenceException. Text that is not a valid number or boolean throws
        /// FormatException. Booleans round-trip because ExportToXml writes Unique as "True" or
        /// "False", which Convert.ToBoolean accepts.
        /// </summary>
        public static SqlGeographyRandomPreset ParseFromXmlNodes(XmlNodeList parameters, string name, int count)
        {
            return new SqlGeographyRandomPreset(count, name)
            {
                MinLatitude = Convert.ToDouble(parameters[1].Attributes["MINLATITUDE"].Value, CultureInfo.InvariantCulture),
                MinLongitude = Convert.ToDouble(parameters[2].Attributes["MINLONGITUDE"].Value, CultureInfo.InvariantCulture),
                MaxLatitude = Convert.ToDouble(parameters[3].Attributes["MAXLATITUDE"].Value, CultureInfo.InvariantCulture),
                MaxLongitude = Convert.ToDouble(parameters[4].Attributes["MAXLONGITUDE"].Value, CultureInfo.InvariantCulture),
                Seed = Convert.ToInt32(parameters[5].Attributes["SEED"].Value, CultureInfo.InvariantCulture),
                Unique = Convert.ToBoolean(parameters[6].Attributes["UNIQUE"].Value, CultureInfo.InvariantCulture)
            };
        }

        public override IGenerator CreateGenerator()
        {
            return new GeographyRandomGenerator()
            {
                Count = Count,
                Seed = Seed,
                MaxLatitude = MaxLatitude,
                MaxLongitude = MaxLongitude,
                MinLatitude = MinLatitude,
                MinLongitude = MinLongitude,
                Unique = Unique
            };
        }

        public override XmlDocument ExportToXml(string file)
        {
            // The file name is kept back from the base call and used only at the end, after all
            // six parameter nodes are added.
            XmlDocument xdoc = base.ExportToXml(null);

            XmlAttributeCollection attrColl = xdoc.LastChild.FirstChild.Attributes;
            if (attrColl != null)
            {
                attrColl.Append(xdoc.CreateAttribute("TYPE"));
                // TYPE is fixed to the SqlGeography type name whatever the settings, because this
                // preset produces only that type.
                attrColl["TYPE"].Value = PresetConstants.ParseType(typeof(Microsoft.SqlServer.Types.SqlGeography));

                attrColl.Append(xdoc.CreateAttribute("FILLTYPE"));
                attrColl["FILLTYPE"].Value = "RANDOM";
            }

            // Each VALUE element carries exactly one attribute, so index 0 addresses it. The
            // append order sets the positions ParseFromXmlNodes reads, so any added or reordered
            // node here must be matched there.
            XmlNode minLatitudeNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            minLatitudeNode.Attributes.Append(xdoc.CreateAttribute("MINLATITUDE"));
            // Invariant formatting keeps '.' as the decimal point. For example, -33.5 is written
            // as "-33.5" and parses back to the same value.
            minLatitudeNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MinLatitude);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(minLatitudeNode);

            XmlNode minLongitudeNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            minLongitudeNode.Attributes.Append(xdoc.CreateAttribute("MINLONGITUDE"));
            minLongitudeNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MinLongitude);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(minLongitudeNode);

            XmlNode maxLatitudeNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            maxLatitudeNode.Attributes.Append(xdoc.CreateAttribute("MAXLATITUDE"));
            maxLatitudeNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MaxLatitude);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(maxLatitudeNode);

            XmlNode maxLongitudeNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            maxLongitudeNode.Attributes.Append(xdoc.CreateAttribute("MAXLONGITUDE"));
            maxLongitudeNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MaxLongitude);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(maxLongitudeNode);

            XmlNode seedNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            seedNode.Attributes.Append(xdoc.CreateAttribute("SEED"));
            seedNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", Seed);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(seedNode);

            XmlNode uniqeNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            uniqeNode.Attributes.Append(xdoc.CreateAttribute("UNIQUE"));
            uniqeNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", Unique);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(uniqeNode);

            // Only a null name skips saving; an empty or other string goes to XmlDocument.Save.
            if (file != null)
            {
                xdoc.Save(file);
            }

            return xdoc;
        }
    }
}
