/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims each piece and parses it as a short
 * using the invariant culture. Pieces that fail, including empty ones and values outside -32768 to
 * 32767, are logged and dropped. The result can therefore be shorter than the number of pieces.
 */
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class SmallIntStringParser
    {
        /// <summary>
        /// Parse data from string array to array of shorts
        /// </summary>
        public static short[] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<short> returnedData = new List<short>();
            foreach (var s in splitData)
            {
                var item = s.Trim();

                try
                {
                    returnedData.Add(short.Parse(item, CultureInfo.InvariantCulture));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"short\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
