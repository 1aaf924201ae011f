/*
 * Loads each string from the base regex generator into a new XmlDocument; input that is not
 * well-formed XML is logged at Info level and produces null.
 */
using SelsaRen.DataGenerator.Logging;
using System;
using System.Xml;

namespace SelsaRen.DataGenerator.Generators
{
    [System.Serializable]
    public class XmlRegExpGenerator : BaseRegExpGenerator<XmlDocument>
    {
        protected override XmlDocument GetValue(string a) {
            try {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(a);
                return xmlDocument;
            }
            catch {
                Log.d(String.Format("Error parsing to \"XmlDocument\" from \"{0}\"", a), LogLevel.Info);
            }

            return null;
        }
    }
}
