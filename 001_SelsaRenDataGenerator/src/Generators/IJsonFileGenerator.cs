using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Interface for JSON based generators
	/// </summary>
	public interface IJsonFileGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets name of JSON file used for data generation
		/// </summary>
		string FileName { get; set; }

		/// <summary>
		/// Gets or sets whether to enable shuffled values while generating file
		/// </summary>
		bool Shuffle { get; set; }

		/// <summary>
		/// Gets or sets whether to loop data in JSON file until data generation
		/// has finished
		/// </summary>
		bool Loop { get; set; }

		/// <summary>
		/// Gets or sets a type of search method used for generation
		/// </summary>
		JsonFileSearchMethod Method { get; set; }

		/// <summary>
		/// Gets or sets a value used for generation
		/// </summary>
		string SearchValue { get; set; }
	}
}
