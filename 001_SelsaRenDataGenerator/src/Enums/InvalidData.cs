namespace SelsaRen.DataGenerator.Enums
{
	/// <summary>
	/// Indicates what to do in case if some invalid data is received in generators.
	/// </summary>
	public enum InvalidData
	{
		/// <summary>
		/// Data generation process would stop generation after receiving invalid data
		/// </summary>
		StopGeneration,
		/// <summary>
		/// Current imported row would be skipped in generation if invalid data is
		/// received in some column
		/// </summary>
		SkipRow,
		/// <summary>
		/// No choice made: the writer keeps its batch size
		/// </summary>
		Off
	}
}
