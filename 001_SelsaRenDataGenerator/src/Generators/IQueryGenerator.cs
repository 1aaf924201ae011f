using System.ComponentModel;
using System.Data.SqlClient;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Represents all methods that Query source generator should implement
	/// </summary>
	public interface IQueryGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Returns or sets connection to use for query generation
		/// </summary>
		string AliasName { get; set; }

		/// <summary>
		/// Returns or sets connection to use for query generation
		/// </summary>
		SqlConnection Connection { get; set; }

		/// <summary>
		/// Gets or sets query text used for data retrieval
		/// </summary>
		string Query { get; set; }

		/// <summary>
		/// Gets or sets name of query file used for data retrieval
		/// </summary>
		string QueryFile { get; set; }

		/// <summary>
		/// Gets or sets whether to return rows in random order
		/// </summary>
		bool Shuffle { get; set; }

		/// <summary>
		/// Gets or sets whether to loop rows returned by query until data generation
		/// has finished
		/// </summary>
		bool Loop { get; set; }

		/// <summary>
		/// Gets or sets the connection type (Table, Alias connection
		/// or Generation database only) 
		/// </summary>
		ConnectionType ConnectionType { get; set; }

		/// <summary>
		/// DiagnosticsSessionId where to create temporary table (with unique data used in query execution).
		/// </summary>
		string CurrentSession { get; set; }

		/// <summary>
		/// Gets or sets whether some data is missing in data retrieved from database
		/// </summary>
		bool HasWarning { get; set; }
	}
}
