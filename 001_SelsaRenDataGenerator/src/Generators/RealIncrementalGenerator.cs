/*
 * Yields Single values counting from zero by one toward 1e17, supplying only the addition hook of
 * BaseIncrementalCompartibleGenerator.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type REAL
	/// </summary>
	[Serializable]
	public class RealIncrementalGenerator : BaseIncrementalCompartibleGenerator<Single>
	{
		public RealIncrementalGenerator()
		{
			StartValue = 0;
			MaxValue = 100000000000000000;
			Increment = 1;
		}

		#region BaseIncrementalCompartibleGenerator<Single> Members

		protected override Single Add(Single a, Single b)
		{
			// Single addition never throws; each sum rounds to the nearest representable Single.
			return a + b;
		}

		#endregion
	}
}
