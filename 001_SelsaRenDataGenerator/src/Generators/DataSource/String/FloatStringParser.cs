/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims each piece and parses it as a
 * float. Pieces that fail, including empty ones, are logged and dropped, so the result can be
 * shorter than the number of pieces.
 */
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class FloatStringParser
    {
        /// <summary>
        /// Parse data from string array to array of floats
        /// </summary>
        public static float[] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<float> returnedData = new List<float>();
            foreach (var s in splitData)
            {
                var item = s.Trim();
                
                try
                {
                    // The invariant culture means a period is the decimal separator whatever the
                    // machine's settings.
                    returnedData.Add(float.Parse(item, CultureInfo.InvariantCulture));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"float\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
