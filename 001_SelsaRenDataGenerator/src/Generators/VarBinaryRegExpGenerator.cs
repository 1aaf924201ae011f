/*
 * Converts generated hexadecimal text into byte arrays, two characters per byte. For this type,
 * FillValues pads values to twice MaxDbLength with '0'.
 */
using System;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    using System.Collections.Generic;
    using System.Globalization;

    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class VarBinaryRegExpGenerator : BaseRegExpGenerator<byte[]>
    {
        private int maxDbLength = 8000;

        public int MaxDbLength
        {
            get { return maxDbLength; }
            set { maxDbLength = value; }
        }

        protected override byte[] GetValue(string a)
        {
            List<byte> byteArrayList = new List<byte>();

            // Example: "1F0A" gives 0x1F, 0x0A. A non-hex pair, or a lone last character (where
            // Substring throws), is logged and skipped, so the array can be shorter than half the
            // text length.
            for (int i = 0; i < a.Length; i = i + 2)
            {
                try
                {
                    byteArrayList.Add(byte.Parse(a.Substring(i, 2), NumberStyles.HexNumber));
                }
                catch
                {
                    Log.d(string.Format("Error parsing to \"byte array\" from source"), LogLevel.Info);
                }
            }

            return byteArrayList.ToArray();
        }
    }
}
