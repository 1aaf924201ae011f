/*
 * Turns each regex-generated string into a byte array by reading it as consecutive pairs of
 * hexadecimal digits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Binary
{
	[Serializable]
	public class VarBinaryWeightedRegexListGenerator : BaseWeightedRegexListGenerator<byte[]>
	{
		protected override byte[] GetValue(string s)
		{
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < s.Length; i += 2)
			{
				try
				{
					// A pair that fails to parse is logged and skipped, and so is a lone trailing
					// character, where Substring throws; "0AZZ1" yields the single byte 0x0A.
					bytes.Add(byte.Parse(s.Substring(i, 2), NumberStyles.HexNumber));
				}
				catch
				{
					Log.d("Error parsing to \"byte array\" from source");
				}
			}
			return bytes.ToArray();
		}
	}
}
