/*
 * Splits the text on StaticValues.stringSourceDelimeter, trims each piece and parses it as a Guid.
 * Pieces that fail, including empty ones, are logged and dropped, so the result can have fewer
 * entries than pieces.
 */
using System;
using System.Collections.Generic;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class UniqueIdentifierStringParser
    {
        /// <summary>
        /// Parse data from string array to array of guids
        /// </summary>
        public static Guid[] ParseString(string data)
        {
            var splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<Guid> returnedData = new List<Guid>();
            foreach (var s in splitData)
            {
                var item = s.Trim();

                try
                {
                    // The Guid constructor takes no culture, so formatting settings don't affect
                    // parsing.
                    returnedData.Add(new Guid(item));
                }
                catch
                {
                    // ignored
                    Log.d($"Error parsing to \"guid\" from \"{item}\"");
                }
            }
            return returnedData.ToArray();
        }
    }
}
