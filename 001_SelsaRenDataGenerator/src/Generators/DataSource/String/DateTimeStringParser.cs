/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims each piece and parses it as a
 * DateTime. Pieces that fail, including empty ones, are logged and dropped, so the result can have
 * fewer entries than pieces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class DateTimeStringParser
    {
        /// <summary>
        /// Parse data from string array to array of DateTimes
        /// </summary>
        public static DateTime[] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<DateTime> returnedData = new List<DateTime>();
            foreach (var s in splitData)
            {
                var item = s.Trim();
                
                try
                {
                    // The invariant culture makes parsing independent of the machine's regional
                    // settings.
                    returnedData.Add(DateTime.Parse(item, CultureInfo.InvariantCulture));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"DateTime\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
