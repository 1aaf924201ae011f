/*
 * Parses a trimmed predefined item as a byte with the invariant culture. Errors are logged at Info
 * level and give 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for tinyint
    /// </summary>
    [Serializable]
    public class TinyIntPredefinedGenerator : Predefined.BasePredefinedGenerator<byte>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override byte GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                return byte.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"byte\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            // A byte covers only 0 to 255, so "-1" or "256" fail, are logged and give 0.
            return default(byte);
        }
    }
}
