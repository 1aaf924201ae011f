using SelsaRen.DataGenerator.Generators;
using System.Xml;

namespace SelsaRen.DataGenerator.Presets
{
	/// <summary>
	/// Represents all the methods that should be implemented by
	/// all the presets
	/// </summary>
	public interface IPreset
	{
		/// <summary>
		/// Gets or sets count of values that should be used for generated
		/// </summary>
		int Count { get; set; }

		/// <summary>
		/// Gets or sets name of the preset
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Exports properties of preset to specified XML document
		/// </summary>
		/// <param name="file">Path of generator import file or blank string if doesn't exist</param>
		/// <returns>XML document used for importing and exporting tables, columns
		/// or other objects used in data generation</returns>
		XmlDocument ExportToXml(string file);

		/// <summary>
		/// Creates generator based on set properties in current preset
		/// </summary>
		/// <returns>New generator based on set properties</returns>
		IGenerator CreateGenerator();
	}
}
