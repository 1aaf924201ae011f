/*
 * Holds the three XML generation choices: All, Elements and Content.
 */
namespace SelsaRen.DataGenerator.Enums
{
	public enum XmlGenType
	{
		All,
		Elements,
		Content
	}
}
