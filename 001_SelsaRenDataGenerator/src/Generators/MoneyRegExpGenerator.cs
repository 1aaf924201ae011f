/*
 * Parses each generated string as a double with invariant culture, the same way as the float
 * generator; a string that doesn't parse is logged at Info level and becomes 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class MoneyRegExpGenerator : BaseRegExpGenerator<Double>
    {
        protected override Double GetValue(string a)
        {
            try
            {
                return Double.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"double\" from \"{0}\"", a), LogLevel.Info);
            }
            return 0;
        }
    }
}
