using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Interface for CSV generators
	/// </summary>
	public interface ICSVGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets name of CSV file used for data generation
		/// </summary>
		string FileName { get; set; }

		/// <summary>
		/// Gets or sets delimiter character used for values in CSV file
		/// </summary>
		char Delimeter { get; set; }

		/// <summary>
		/// Gets or sets index of column that should be used for generator
		/// </summary>
		int ColumnNumber { get; set; }

		/// <summary>
		/// Gets or sets whether to skip first row during data generation
		/// </summary>
		bool SkipFirstRow { get; set; }

		/// <summary>
		/// Gets or sets whether to enable shuffled values while generating file
		/// </summary>
		bool Shuffle { get; set; }

		/// <summary>
		/// Gets or sets first row in CSV file used for retrieving column names while
		/// generating or settings generator properties
		/// </summary>
		string[] FirstRowInCsvFile { get; set; }

		/// <summary>
		/// Gets total number of columns in CSV file
		/// </summary>
		int MaxColumns { get; }

		/// <summary>
		/// Gets or sets whether to loop data in CSV file until data generation
		/// has finished
		/// </summary>
		bool Loop { get; set; }

	}
}
