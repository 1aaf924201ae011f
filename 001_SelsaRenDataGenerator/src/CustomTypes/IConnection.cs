using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Generators;
using System.Data.SqlClient;

namespace SelsaRen.DataGenerator.CustomTypes
{
	/// <summary>
	/// It was necessary to create this new interface because of reference on project
	/// DataReset. This interface extract specific properties and methods from existing
	/// SqlScriptGenerator class and extends them with other specific members which are necessary
	/// for proper executing of some methods from this dll library
	/// 
	/// Note that SqlScriptGenerator has its own sql connection object and it passes this object
	/// to other classes when new SqlScriptGenerator is created
	/// </summary>
	public interface IConnection
	{
		/// <summary>
		/// Gets or sets sql connection object
		/// </summary>
		SqlConnection SqlConnectionObj { get; set; }
		
		/// <summary>
		/// Gets or sets created scripting manager object
		/// </summary>
		IScripting Scripter { get; set; }

		/// <summary>
		/// Executes query and return first column of first row of results
		/// </summary>
		/// <param name="sqlCommand">Query or stored procedure to execute</param>
		/// <returns>First column of first row of results</returns>
		object ExecuteScalar(object sqlCommand);

		/// <summary>
		/// Opens connection
		/// </summary>
		void OpenConnection();

		/// <summary>
		/// Close connection
		/// </summary>
		void CloseConnection();

		/// <summary>
		/// Returns a table of objects 
		/// </summary>
		/// <param name="connection">A sql connection to fetch data from</param>
		/// <param name="count">Top count of objects</param>
		/// <returns>Collection of database objects</returns>
		object[] GetTopDbObjects(ForeignKeyGenerator fkGenerator, SqlConnection connection, int count);
	}
}
