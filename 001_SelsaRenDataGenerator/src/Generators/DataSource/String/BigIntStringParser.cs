/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims white space from each piece and
 * parses it as a long using the invariant culture. Pieces that fail, including empty or
 * out-of-range ones, are logged and dropped. The result can therefore be shorter than the number
 * of pieces.
 */
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class BigIntStringParser
    {
        /// <summary>
        /// Parse data from string array to array of long
        /// </summary>
        public static long[] ParseString(string data)
        {
            // data must not be null.
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<long> returnedData = new List<long>();
            foreach (var s in splitData)
            {
                var item = s.Trim();

                try
                {
                    returnedData.Add(long.Parse(item, CultureInfo.InvariantCulture));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"long\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
