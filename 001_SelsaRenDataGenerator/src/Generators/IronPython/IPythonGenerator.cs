using SelsaRen.DataGenerator.Generators;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators.IronPython
{
	/// <summary>
	/// Interface for IronPython based generator
	/// </summary>
	public interface IPythonGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets engine used for python script execution
		/// </summary>
		ScriptEngine PythonEngine { get; set; }

		/// <summary>
		/// Gets or sets current scope that is used for python execution
		/// </summary>
		ScriptScope PythonScope { get; set; }

		/// <summary>
		/// Gets or sets paths of folders with applicable python libraries that should be
		/// used in script execution
		/// </summary>
		string[] SearchFolders { get; set; }

		/// <summary>
		/// Gets or sets text of python script
		/// </summary>
		string ScriptText { get; set; }

		/// <summary>
		/// Gets number of rows that are returned in result
		/// </summary>
		int RowCount { get; }

		/// <summary>
		/// Gets or sets whether to loop result until data generation
		/// has finished
		/// </summary>
		bool Loop { get; set; }

		/// <summary>
		/// Gets or sets whether to enable shuffled values while generating data
		/// </summary>
		bool Shuffle { get; set; }

		/// <summary>
		/// Gets or sets name of variable that represents result of python generator
		/// </summary>
		string ColumnName { get; set; }

		/// <summary>
		/// Gets error message of Python error
		/// </summary>
		string ErrorMessage { get; set; }

		/// <summary>
		/// Gets span of python error
		/// </summary>
		SourceSpan ErrorSpan { get; set; }
	}
}
