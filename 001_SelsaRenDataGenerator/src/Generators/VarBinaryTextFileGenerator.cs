/*
 * Turns each line of the text file, read as hex digits, into a byte array, two characters per
 * byte.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Generators.DataSource;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class VarBinaryTextFileGenerator : BaseTextFileGenerator<Byte[]>
    {
        #region IGenerator

        protected override byte[] GetValue(String item)
        {
            var list = new List<Byte>();
            // Example: "0AFF" gives { 0x0A, 0xFF }. An empty line gives an empty array, and the
            // line is not trimmed first.
            for (var i = 0; i < item.Length; i += 2)
            {
                try
                {
                    list.Add(Byte.Parse(item.Substring(i, 2), NumberStyles.HexNumber));
                }
                catch
                {
                    // A bad pair, or a lone final character in odd-length input, is logged and
                    // skipped, so "ABC" gives only { 0xAB }.
                    Log.d("Error parsing byte array source", LogLevel.Info);
                }
            }

            return list.ToArray();
        }
        #endregion
    }
}
