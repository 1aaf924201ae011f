/*
 * Builds an XmlDocument from a predefined item by loading its text with LoadXml. Any load
 * exception is logged at Info level and yields null.
 */
using System;
using System.Linq;
using System.Xml;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for xml
    /// </summary>
    [Serializable]
    public class XmlPredefinedGenerator : Predefined.BasePredefinedGenerator<XmlDocument>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override XmlDocument GetValue(string item)
        {
            // Trim runs outside the try, so a null item throws here instead of being logged.
            string value = item.Trim();

            try
            {
                // A new document is created for each item, so no returned value shares state with
                // another.
                XmlDocument tempXmlDocument = new XmlDocument();
                tempXmlDocument.LoadXml(item);
                return tempXmlDocument;
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"Guid\" XmlDocument from source"), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            return null;
        }
    }
}
