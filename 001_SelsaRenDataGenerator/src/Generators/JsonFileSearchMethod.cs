namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Type of search method used during json generation
	/// </summary>
	public enum JsonFileSearchMethod
	{
		/// <summary>
		/// Wildcards (*) are used.
		/// </summary>
		Wildcard,
		/// <summary>
		/// Json path syntax is used.
		/// </summary>
		Path
	}
}
