using System.ComponentModel;
using System.Data.SqlClient;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Interface defining methods for table source generator
	/// </summary>
	public interface ITableGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Returns or sets connection to use for table source generation
		/// </summary>
		string AliasName { get; set; }

		/// <summary>
		/// Returns or sets connection to use for table source generation
		/// </summary>
		SqlConnection Connection { get; set; }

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
		/// Gets or sets name of table in the database that would be used for data source
		/// </summary>
		string TableName { get; set; }

		/// <summary>
		/// Gets or sets name of column in the table that would be used as data source
		/// </summary>
		string ColumnName { get; set; }
        
		/// <summary>
		/// Gets or sets view that will be used for data 
		/// </summary>
		string ViewName { get; set; }
		
		/// <summary>
		/// Gets or sets source type of data (view or table)
		/// </summary>
		SourceType Source { get; set; }

		/// <summary>
		/// Gets or sets the connection type (Table, Alias connection
		/// or Generation database only) 
		/// </summary>
		ConnectionType ConnectionType { get; set; }

		/// <summary>
		/// DiagnosticsSessionId where to create temporary table (with unique data used in query execution).
		/// </summary>
		string CurrentSession { get; set; }
	}
}
