/*
 * Parses a trimmed predefined item as a float with the invariant culture, logging at Info level
 * and falling back to 0 on any exception.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for real
    /// </summary>
    [Serializable]
    public class RealPredefinedGenerator : Predefined.BasePredefinedGenerator<float>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override float GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                // The value is stored as a float and keeps only about seven significant digits, so
                // "123456789" comes back as 123456792.
                return float.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"float\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            return default(float);
        }
    }
}
