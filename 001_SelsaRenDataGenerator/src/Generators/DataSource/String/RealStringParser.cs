/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims each piece and parses it as a
 * double. Pieces that fail, including empty ones, are logged and dropped, so the result can be
 * shorter than the number of pieces.
 */
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class RealStringParser
    {
        /// <summary>
        /// Parse data from string array to array of doubles
        /// </summary>
        public static double[] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<double> returnedData = new List<double>();
            foreach (var s in splitData)
            {
                var item = s.Trim();

                try
                {
                    // The invariant culture means a period is the decimal separator whatever the
                    // machine's settings.
                    returnedData.Add(double.Parse(item, CultureInfo.InvariantCulture));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"double\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
