/*
 * Yields tinyints counting from zero by one up to 255, the largest byte, supplying only the
 * addition hook of BaseIncrementalCompartibleGenerator.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// This generator produces values of type TINYINT
	/// </summary>
	[Serializable]
	public class TinyIntIncrementalGenerator : BaseIncrementalCompartibleGenerator<byte>
	{
		public TinyIntIncrementalGenerator()
		{
			StartValue = 0;
			MaxValue = 255;
			Increment = 1;
		}

		#region BaseIncrementalCompartibleGenerator<byte> Members

		protected override byte Add(byte a, byte b)
		{
			// byte operands add as int, so the cast back is needed; checked makes 255 + 1 = 256
			// throw OverflowException.
			return checked((byte) (a + b));
		}

		#endregion
	}
}
