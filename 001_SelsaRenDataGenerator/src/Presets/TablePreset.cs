using System.Globalization;
using System.Xml;
using SelsaRen.DataGenerator.Generators;

namespace SelsaRen.DataGenerator.Presets
{
	/// <summary>
	/// Preset for a whole table. It adds only the CLEAR_DATA flag to the base XML layout.
	/// </summary>
	public class TablePreset : BasePreset
	{
        /// <summary>
        /// Determins is table data should be deleted
        /// </summary>
        public bool ClearData { get; set; }

        /// <summary>
        /// Initialize <see cref="TablePreset"/>.
        /// </summary>
        /// <param name="count">Count of values.</param>
        /// <param name="name">Name of the preset.</param>
        /// <param name="clearData">Weather or not to delete the old data</param>
        public TablePreset(int count, string name, bool clearData)
            : base(count, name)
        {
            ClearData = clearData;
        }

        public override XmlDocument ExportToXml(string file)
        {
            // Passing null keeps the base from saving, so the file is written only after
            // CLEAR_DATA has been added.
            var doc = base.ExportToXml(null);

            //Add specific options
            var clearDataNode = doc.CreateNode(XmlNodeType.Element, "VALUE", doc.NamespaceURI);
            clearDataNode.Attributes.Append(doc.CreateAttribute("CLEAR_DATA"));
            // Written as "True" or "False", which Convert.ToBoolean reads back.
            clearDataNode.Attributes[0].Value = string.Format(CultureInfo.InvariantCulture, "{0}", ClearData);

            // Appended after the base value nodes, under the same node that the parser takes its
            // values from.
            doc.LastChild.FirstChild.FirstChild.AppendChild(clearDataNode);

            if (file != null)
            {
                doc.Save(file);
            }

            return doc;
        }

        public override IGenerator CreateGenerator()
        {
            // Table presets produce no column values, so callers receive null here.
            return null;
        }
    }
}
