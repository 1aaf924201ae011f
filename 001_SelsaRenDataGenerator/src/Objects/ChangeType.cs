namespace SelsaRen.DataGenerator.Objects
{
	/// <summary>
	/// Represents details type of processed scripts, can be "replace" or "update"
	/// </summary>
	public enum ChangeType
	{
		/// <summary>
		/// Create new objects (if object already exists we will attempt to drop it before creating new object)
		/// </summary>
		Append,
		/// <summary>
		/// Replace with "create or alter" text
		/// </summary>
		Replace,
		/// <summary>
		/// Replace with "alter" text
		/// </summary>
		Update
	}
}
