/*
 * Yields small money amounts as Singles 0, 1, 2 and onward up to about 100000.3, supplying only
 * the addition hook of BaseIncrementalCompartibleGenerator.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type SMALLMONEY
	/// </summary>
	[Serializable]
	public class SmallMoneyIncrementalGenerator : BaseIncrementalCompartibleGenerator<Single>
	{
		public SmallMoneyIncrementalGenerator()
		{
			StartValue = 0;
			MaxValue = 100000.3f;
			// A Single holds every integer up to 2^24 exactly, so unit steps up to 100000 never
			// round.
			Increment = 1;
		}

		#region BaseIncrementalCompartibleGenerator<Single> Members

		protected override Single Add(Single a, Single b)
		{
			return a + b;
		}

		#endregion
	}
}
