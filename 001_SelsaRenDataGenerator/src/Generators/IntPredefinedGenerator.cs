/*
 * Parses a trimmed predefined item as an int with the invariant culture, so the result does not
 * depend on the machine's regional settings.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for int
    /// </summary>
    [Serializable]
    public class IntPredefinedGenerator : Predefined.BasePredefinedGenerator<int>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override int GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                return int.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"int\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            // Text that is not a number or is outside the int range, such as "2147483648", is
            // logged and becomes 0, the same result as a literal "0".
            return default(int);
        }

    }
}
