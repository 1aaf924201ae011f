/*
 * Parses each generated string as a 32-bit int with invariant culture; a non-numeric string, a
 * decimal such as "1.5" or an overflowing value is logged at Info level and becomes 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class IntRegExpGenerator : BaseRegExpGenerator<Int32>
    {
        protected override Int32 GetValue(string a)
        {
            try
            {
                return int.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"int\" from \"{0}\"", a), LogLevel.Info);
            }
            return 0;
        }
    }
}
