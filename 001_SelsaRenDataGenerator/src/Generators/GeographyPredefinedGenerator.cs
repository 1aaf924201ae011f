/*
 * Turns one predefined text item into a SqlGeography by trimming it and parsing it with
 * SqlGeography.Parse. If parsing throws, the error is logged at Info level and null is returned
 * instead of a value.
 */
using Microsoft.SqlServer.Types;
using System;
using System.Data.SqlTypes;
using System.Linq;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for geography
    /// </summary>
    [Serializable]
    public class GeographyPredefinedGenerator : Predefined.BasePredefinedGenerator<SqlGeography>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override SqlGeography GetValue(string item)
        {
            // Trim sits outside the try, so a null item throws here instead of being logged.
            string value = item.Trim();

            try
            {
                return SqlGeography.Parse(value);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"SqlGeography\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            return null;
        }
    }
}
