/*
 * Converts a hex string from the base regex generator into a byte array, reading two characters
 * per byte.
 */
using SelsaRen.DataGenerator.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    [System.Serializable]
    public class ImageRegExpGenerator : BaseRegExpGenerator<Byte[]>
    {
        protected override byte[] GetValue(String a) {
            var values = new List<Byte>();
            for (int i = 0; i < a.Length; i += 2) {
                try {
                    // Each failing pair is logged and skipped, including a trailing single
                    // character where Substring throws, so "0AZZ1" yields one byte (10).
                    values.Add(Byte.Parse(a.Substring(i, 2), NumberStyles.HexNumber));
                }
                catch {
                    Log.d(string.Format("Error parsing to \"byte arry\" from source"), LogLevel.Info);
                }
            }
            return values.ToArray();
        }
    }
}
