using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Interface for text file based generators
	/// </summary>
	public interface ITextFileGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets name of text file used for data generation
		/// </summary>
		string FileName { get; set; }
		
		/// <summary>
		/// Gets or sets whether to enable shuffled values while generating file
		/// </summary>
		bool Shuffle { get; set; }

		/// <summary>
		/// Gets or sets whether to loop data in text file until data generation
		/// has finished
		/// </summary>
		bool Loop { get; set; }
	}
}
