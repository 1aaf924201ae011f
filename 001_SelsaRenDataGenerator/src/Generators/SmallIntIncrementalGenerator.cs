/*
 * Yields smallints counting from zero by one up to 32767, the largest short, supplying only the
 * addition hook of BaseIncrementalCompartibleGenerator.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type SMALLINT
	/// </summary>
	[Serializable]
	public class SmallIntIncrementalGenerator : BaseIncrementalCompartibleGenerator<short>
	{
		public SmallIntIncrementalGenerator()
		{
			StartValue = 0;
			MaxValue = 32767;
			Increment = 1;
		}

		#region BaseIncrementalCompartibleGenerator<short> Members

		protected override short Add(short a, short b)
		{
			// short operands add as int, so the cast back is needed; checked makes 32767 + 1 =
			// 32768 throw OverflowException.
			return checked((short) (a + b));
		}

		#endregion
	}
}
