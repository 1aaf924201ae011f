/*
 * Turns a byte array into uppercase hex with no prefix or separators, using a 256-entry table of
 * two-digit strings that is built on first use and reused afterwards; for example bytes 0x0A and
 * 0xFF give "0AFF".
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using SelsaRen.DataGenerator.Generators;

namespace SelsaRen.DataGenerator.OutputGenerators.DataWriter
{
	public static class 
		HexString
	{
		#region Privates

		#region Fields
		private static string[] m_hexBytes;
		#endregion

		#endregion

		#region Publics

		public static string 
			GetByteArrayValue([NotNull] byte[] byteValue)
		{
			// A null array gives an empty string.
			if (byteValue == null)
			{
				return string.Empty;
			}

				InitializeHexBytes();

        		string[] tmpHexBytes = new string[byteValue.Length];
        		int i = 0;

        		foreach (byte oneByte in byteValue)
        		{
        		    tmpHexBytes[i++] = m_hexBytes[oneByte];
        		}

        		return string.Concat(tmpHexBytes);
		}
		#endregion

		#region Privates

		private static void 
			InitializeHexBytes()
		{
			if (m_hexBytes == null)
			{
				m_hexBytes = new string[256];

				for (int i = 0; i <= 255; i++)
				{
					m_hexBytes[i] = i.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
		#endregion
	}
}
