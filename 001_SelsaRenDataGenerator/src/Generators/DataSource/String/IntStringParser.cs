/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims each piece and parses it as an int
 * using the invariant culture. Pieces that fail, including empty ones and values beyond the int
 * range, are logged and dropped. The result can therefore hold fewer values than there are pieces.
 */
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class IntStringParser
    {
        /// <summary>
        /// Parse data from string array to array of int
        /// </summary>
        public static int[] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<int> returnedData = new List<int>();
            foreach (var s in splitData)
            {
                var item = s.Trim();
                
                try
                {
                    returnedData.Add(int.Parse(item, CultureInfo.InvariantCulture));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"int\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
