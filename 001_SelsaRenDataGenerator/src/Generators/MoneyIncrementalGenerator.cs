/*
 * Yields money amounts as doubles 0, 1, 2 and onward toward 1e14, supplying only the addition hook
 * of BaseIncrementalCompartibleGenerator.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type MONEY
	/// </summary>
	[Serializable]
	public class MoneyIncrementalGenerator : BaseIncrementalCompartibleGenerator<double>
	{
		public MoneyIncrementalGenerator()
		{
			StartValue = 0;
			// A double holds every integer below 2^53 (about 9e15) exactly, so unit steps up to
			// 1e14 never round.
			MaxValue = 100000000000000;
			Increment = 1;
		}

		#region BaseIncrementalCompartibleGenerator<double> Members

		protected override double Add(double a, double b)
		{
			return a + b;
		}

		
		#endregion
	}
}
