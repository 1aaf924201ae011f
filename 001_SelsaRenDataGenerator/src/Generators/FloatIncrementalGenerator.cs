/*
 * Yields doubles 0, 10, 20 and onward toward 1e17, supplying only the addition hook of
 * BaseIncrementalCompartibleGenerator.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type FLOAT
	/// </summary>
	[Serializable]
	public class FloatIncrementalGenerator : BaseIncrementalCompartibleGenerator<double>
	{
		public FloatIncrementalGenerator()
		{
			StartValue = 0;
			MaxValue = 100000000000000000;
			// Each step adds 10, so the n-th value is 10 × n until the maximum is reached.
			Increment = 10;
		}

		#region BaseIncrementalCompartibleGenerator<double> Members

		protected override double Add(double a, double b)
		{
			return a + b;
		}

		#endregion
	}
}
