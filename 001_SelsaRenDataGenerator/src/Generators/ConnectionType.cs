using System;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Represents all possible connection types used in query or table generator
	/// </summary>
	[Serializable]
	public enum ConnectionType
	{
		/// <summary>
		/// Represents database connection
		/// </summary>
		SQLConnection,
		/// <summary>
		/// Represents alias connection
		/// </summary>
		AliasConnection
	}
}
