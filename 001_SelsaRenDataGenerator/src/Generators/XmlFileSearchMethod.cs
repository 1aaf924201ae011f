namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Type of search method used during xml generation
	/// </summary>
	public enum XmlFileSearchMethod
	{
		/// <summary>
		/// Wildcards (*) are used.
		/// </summary>
		Wildcard,
		/// <summary>
		/// Xml path syntax is used.
		/// </summary>
		Path
	}
}
