/*
 * Carries the length settings, seed and flags for random string values between preset XML and a
 * VarCharRandomGenerator. ExportToXml appends one VALUE node per setting in the order LENGTH,
 * SEED, MAXLENGTH, MINLENGTH, UNIQUE, VARIABLELENGTH. ParseFromXmlNodes reads them back from
 * positions 1 to 6 in that same order, which differs from the order the properties are declared.
 * CreateGenerator copies all six settings plus Count across unchanged.
 */
using SelsaRen.DataGenerator.Generators;
using System;
using System.Globalization;
using System.Xml;

namespace SelsaRen.DataGenerator.Presets.Random
{
    public class VarCharRandomPreset : BasePreset
    {
        public VarCharRandomPreset(int count, string name) : base(count, name)
        {
        }
        
        public int Length { get; set; }
        public int MaxLength { get; set; }
        public int MinLength { get; set; }
        public bool Unique { get; set; }
        public bool VariableLength { get; set; }
        public int Seed { get; set; }

        /// <summary>
        /// Node 0 is ignored, and nodes 1 to 6 must carry their named attributes. A missing one
        /// gives null and then a NullReferenceException, and non-numeric or non-boolean text throws
        /// FormatException. The two flags parse back because ExportToXml writes them as "True" or
        /// "False".
        /// </summary>
        public static VarCharRandomPreset ParseFromXmlNodes(XmlNodeList parameters, string name, int count)
        {
            return new VarCharRandomPreset(count, name)
            {
                Length = Convert.ToInt32(parameters[1].Attributes["LENGTH"].Value, CultureInfo.InvariantCulture),
                Seed = Convert.ToInt32(parameters[2].Attributes["SEED"].Value, CultureInfo.InvariantCulture),
                MaxLength = Convert.ToInt32(parameters[3].Attributes["MAXLENGTH"].Value, CultureInfo.InvariantCulture),
                MinLength = Convert.ToInt32(parameters[4].Attributes["MINLENGTH"].Value, CultureInfo.InvariantCulture),
                Unique = Convert.ToBoolean(parameters[5].Attributes["UNIQUE"].Value, CultureInfo.InvariantCulture),
                VariableLength = Convert.ToBoolean(parameters[6].Attributes["VARIABLELENGTH"].Value, CultureInfo.InvariantCulture)
            };
        }
        

        /// <summary>
        /// Length, MinLength, MaxLength and VariableLength are all passed on together, and this
        /// preset applies no rule between them.
        /// </summary>
        public override IGenerator CreateGenerator()
        {
            return new VarCharRandomGenerator()
            {
                Count = this.Count,
                Seed = this.Seed,
                Length = this.Length,
                MaxLength = this.MaxLength,
                MinLength = this.MinLength,
                Unique = this.Unique,
                VariableLength = this.VariableLength
            };
        }

        public override XmlDocument ExportToXml(string file)
        {
            // The base call gets no file name, and saving waits until every VALUE node has been
            // appended.
            XmlDocument xdoc = base.ExportToXml(null);

            XmlAttributeCollection attrColl = xdoc.LastChild.FirstChild.Attributes;
            if (attrColl != null)
            {
                attrColl.Append(xdoc.CreateAttribute("TYPE"));
                // TYPE is always the string type name, paired with a RANDOM fill type.
                attrColl["TYPE"].Value = PresetConstants.ParseType(typeof(string));

                attrColl.Append(xdoc.CreateAttribute("FILLTYPE"));
                attrColl["FILLTYPE"].Value = "RANDOM";
            }

            // Each setting becomes its own VALUE element, and its single attribute is reached at
            // index 0. Changing the order of these blocks shifts the positions ParseFromXmlNodes
            // expects.
            XmlNode lengthNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            lengthNode.Attributes.Append(xdoc.CreateAttribute("LENGTH"));
            // Integers are written with invariant formatting, so 20 becomes "20" with no group
            // separators.
            lengthNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", Length);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(lengthNode);

            XmlNode seedNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            seedNode.Attributes.Append(xdoc.CreateAttribute("SEED"));
            seedNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", Seed);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(seedNode);

            XmlNode maxLengthNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            maxLengthNode.Attributes.Append(xdoc.CreateAttribute("MAXLENGTH"));
            maxLengthNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MaxLength);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(maxLengthNode);

            XmlNode minLengthNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            minLengthNode.Attributes.Append(xdoc.CreateAttribute("MINLENGTH"));
            minLengthNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MinLength);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(minLengthNode);

            XmlNode uniqueNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            uniqueNode.Attributes.Append(xdoc.CreateAttribute("UNIQUE"));
            uniqueNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", Unique);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(uniqueNode);

            XmlNode variableLengthNode = xdoc.CreateNode(XmlNodeType.Element, "VALUE", xdoc.NamespaceURI);
            variableLengthNode.Attributes.Append(xdoc.CreateAttribute("VARIABLELENGTH"));
            variableLengthNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", VariableLength);
            xdoc.LastChild.FirstChild.FirstChild.AppendChild(variableLengthNode);            

            // Only a null name skips saving; any other string is handed to XmlDocument.Save.
            if (file != null)
            {
                xdoc.Save(file);
            }

            return xdoc;
        }
    }
}
