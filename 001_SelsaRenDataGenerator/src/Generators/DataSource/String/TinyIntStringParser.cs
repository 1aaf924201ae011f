/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims each piece and parses it as a byte
 * using the invariant culture. Pieces that fail, including empty ones, negatives and values above
 * 255, are logged and dropped. The result can therefore be shorter than the number of pieces.
 */
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class TinyIntStringParser
    {
        /// <summary>
        /// Parse data from string array to array of bytes
        /// </summary>
        public static byte[] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<byte> returnedData = new List<byte>();
            foreach (var s in splitData)
            {
                var item = s.Trim();

                try
                {
                    returnedData.Add(byte.Parse(item, CultureInfo.InvariantCulture));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"byte\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
