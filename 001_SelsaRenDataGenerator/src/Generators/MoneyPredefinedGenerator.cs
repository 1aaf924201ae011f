/*
 * Parses a trimmed predefined item as a double for money values with the invariant culture, so
 * "12.50" reads as 12.5 whatever the machine's locale.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for money
    /// </summary>
    [Serializable]
    public class MoneyPredefinedGenerator : Predefined.BasePredefinedGenerator<Double>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override double GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                return double.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"double(money)\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            // A failed parse is logged and yields 0, which cannot be told apart from an item that
            // really was zero.
            return default(double);
        }
    }
}
