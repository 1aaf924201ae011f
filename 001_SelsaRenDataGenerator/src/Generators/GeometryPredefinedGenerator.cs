/*
 * Turns a predefined text item into a SqlGeometry by trimming it and passing it to
 * SqlGeometry.Parse. Any parse exception is caught and logged at Info level, and the method
 * returns null.
 */
using Microsoft.SqlServer.Types;
using System;
using System.Data.SqlTypes;
using System.Linq;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for geometry
    /// </summary>
    [Serializable]
    public class GeometryPredefinedGenerator : Predefined.BasePredefinedGenerator<SqlGeometry>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override SqlGeometry GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                return SqlGeometry.Parse(value);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"SqlGeometry\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            // Null marks an item that could not be parsed, so bad text reaches the caller as a
            // null value and not as an exception.
            return null;
        }
    }
}
