/*
 * Parses a trimmed predefined item as a short with the invariant culture. Bad or out-of-range text
 * is logged at Info level and replaced by 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for smallint
    /// </summary>
    [Serializable]
    public class SmallIntPredefinedGenerator : Predefined.BasePredefinedGenerator<short>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override short GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                return short.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"short\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            // "40000" exceeds the short range of -32768 to 32767, throws OverflowException and
            // ends here as 0.
            return default(short);
        }

    }
}
