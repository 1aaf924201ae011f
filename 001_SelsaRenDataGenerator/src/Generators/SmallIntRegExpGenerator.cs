/*
 * Parses each generated string as a 16-bit integer with invariant culture; anything outside -32768
 * to 32767, or non-numeric, is logged at Info level and becomes 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class SmallIntRegExpGenerator : BaseRegExpGenerator<Int16>
    {
        protected override Int16 GetValue(string a)
        {
            try
            {
                return Int16.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"short\" from \"{0}\"", a), LogLevel.Info);
            }
            return 0;
        }
    }
}
