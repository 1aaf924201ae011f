/*
 * Yields alternating booleans by stepping an int counter by one and mapping its parity to a value,
 * through the hooks that BaseIncrementalGenerator calls.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type BIT
	/// </summary>
	[Serializable]
	public class BitIncrementalGenerator : BaseIncrementalGenerator<int, int, bool>
	{
		public BitIncrementalGenerator()
		{
			StartValue = Int32.MinValue;
			MaxValue = Int32.MaxValue;
			Increment = 1;
		}

		#region BaseIncrementalGenerator<int,int,bool> Members

		protected override int Add(int a, int b)
		{
			return a + b;
		}

		protected override int CompareTo(int a, int b)
		{
			return a.CompareTo(b);
		}

		protected override object GetValue(int a)
		{
			// Int32.MinValue is even, so output starts true; odd negatives leave a remainder of
			// -1, not 0, and so map to false.
			return (a%2==0);
		}

		#endregion
	}
}
