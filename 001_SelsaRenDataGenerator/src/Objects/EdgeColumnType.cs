namespace SelsaRen.DataGenerator.Objects
{
	/// <summary>
	/// Represents the edge column type
	/// </summary>
	public enum EdgeColumnType
	{
		/// <summary>
		/// Columns that returns origin node id value
		/// </summary>
		From,
		/// <summary>
		/// Columns that returns destination node id value
		/// </summary>
		To
	}
}
