namespace SelsaRen.DataGenerator.Objects
{
	/// <summary>
	/// Represents all data types supported by DataGenerator
	/// </summary>
	public enum ColumnType
	{
		/// <summary>
		/// Represents variable that contain a mixture of letters and digits, can be specified, in the first 
		/// case, as permitted to contain only non-Unicode or Unicode characters with fixed length or in second as permitted 
		/// to contain only non-Unicode or Unicode characters with variable length.
		/// </summary>
		String,
		/// <summary>
		/// Represents variable that contain two possible values, "true" or "false".
		/// </summary>
		Boolean,
		/// <summary>
		/// Represents variable that contain binary type where are stored strings of ones and zeros.
		/// </summary>
		Binary,
		/// <summary>
		/// Represents variable that contain a combination of day, month, year, hour, minute, seconds, second fractions.
		/// </summary>
		DateTime,
		/// <summary>
		/// Represents variable that contain integer value.
		/// </summary>
		Integer,
		/// <summary>
		/// Represents variable that contain xml file type.
		/// </summary>
		Xml,
		/// <summary>
		/// Represents variable that contain stored uniqueidentifier value.
		/// </summary>
		Uniqueidentifier
	}
}
