namespace SelsaRen.DataGenerator.Logging
{
	/// <summary>
	/// Enum for store currently set log level
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// None, nothing gets logged
		/// </summary>
		None,
		/// <summary>
		/// Log only errors
		/// </summary>
		Error,
		/// <summary>
		/// Log errors and warnings
		/// </summary>
		Warning,
		/// <summary>
		/// Log errors, warnings and informations
		/// </summary>
		Info
	}
}
