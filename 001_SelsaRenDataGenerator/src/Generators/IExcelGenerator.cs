using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Represents all the methods that all Excel generators should implement
	/// </summary>
	public interface IExcelGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets name of Excel file used for data generation
		/// </summary>
		string FileName { get; set; }

		/// <summary>
		/// Gets or sets index of worksheet that should be used for generator
		/// </summary>
		int SpreadsheetIndex { get; set; }

		/// <summary>
		/// Gets or sets index of column in worksheet that should be used for generator
		/// </summary>
		int ColumnIndex { get; set; }

		/// <summary>
		/// Gets or sets whether to skip first row in worksheet during data generation
		/// </summary>
		bool SkipFirstRow { get; set; }

		/// <summary>
		/// Gets or sets whether to enable shuffled values while generating file
		/// </summary>
		bool Shuffle { get; set; }

		/// <summary>
		/// Gets or sets whether to loop data in worksheet until data generation
		/// has finished
		/// </summary>
		bool Loop { get; set; }
	}
}
