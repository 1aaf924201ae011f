namespace SelsaRen.DataGenerator.OutputGenerators
{
	/// <summary>
	/// Interface implemented by generators used for preview purpose to allow partial
	/// data generation for the purpose of showing some data in the preview window.
	/// </summary>
	public interface IPreviewTestData
	{
		/// <summary>
		/// Returns the partial preview data as one string for display.
		/// </summary>
		string GetData();
	}
}
