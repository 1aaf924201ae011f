/*
 * Yields ints counting from zero by one toward Int32.MaxValue, supplying only the addition hook of
 * BaseIncrementalCompartibleGenerator.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type INT
	/// </summary>
	[Serializable]
	public class IntIncrementalGenerator : BaseIncrementalCompartibleGenerator<int>
	{
		public IntIncrementalGenerator()
		{
			StartValue = 0;
			MaxValue = Int32.MaxValue;
			Increment = 1;
		}

		#region BaseIncrementalCompartibleGenerator<int> Members

		protected override int Add(int a, int b)
		{
			// checked makes Int32.MaxValue + 1 throw OverflowException instead of wrapping around
			// to Int32.MinValue.
			return checked(a + b);
		}

		#endregion
	}
}
