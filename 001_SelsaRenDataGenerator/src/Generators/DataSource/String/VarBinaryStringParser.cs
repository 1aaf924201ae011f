/*
 * Splits the text on StaticValues.stringSourceDelimeter and reads each untrimmed piece two
 * characters at a time as hexadecimal bytes. Every piece adds one array, and an empty piece gives
 * an empty array.
 */
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class VarBinaryStringParser
    {
        /// <summary>
        /// Parse data from string array to array of byte arrays
        /// </summary>
        public static byte[][] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter); //explode
            
            List<byte[]> returnedData = new List<byte[]>();

            foreach (var s in splitData)
            {
                List<byte> currentData = new List<byte>();
                for (int i = 0; i < s.Length; i += 2)
                {
                    try
                    {
                        // Example: "0AFF" gives the bytes 0x0A and 0xFF. A bad pair, such as the
                        // "0x" of a prefix, is logged and skipped while the rest of the piece is
                        // kept. With an odd length, the last single character makes Substring
                        // throw, so it is dropped the same way.
                        currentData.Add(byte.Parse(s.Substring(i, 2), NumberStyles.HexNumber));
                    }
                    catch
                    {
                        Log.d($"Error parsing to \"byte array\" from source");
                    }
                }
                returnedData.Add(currentData.ToArray());
            }
            return returnedData.ToArray();
        }
    }
}
