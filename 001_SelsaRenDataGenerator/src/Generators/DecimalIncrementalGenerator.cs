/*
 * Yields SqlDecimal values counting from zero by one toward decimal.MaxValue, supplying only the
 * addition hook of BaseIncrementalCompartibleGenerator.
 */
using System;
using System.Data.SqlTypes;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type DECIMAL
	/// </summary>
	[Serializable]
	public class DecimalIncrementalGenerator : BaseIncrementalCompartibleGenerator<SqlDecimal>
	{
		public DecimalIncrementalGenerator()
		{
			StartValue = 0;
			MaxValue = decimal.MaxValue;
			Increment = 1;
		}

		#region BaseIncrementalCompartibleGenerator<SqlDecimal> Members

		protected override SqlDecimal Add(SqlDecimal a, SqlDecimal b)
		{
			// SqlDecimal addition throws OverflowException past its range and gives Null if either
			// operand is Null.
			return a + b;
		}

		#endregion
	}
}
