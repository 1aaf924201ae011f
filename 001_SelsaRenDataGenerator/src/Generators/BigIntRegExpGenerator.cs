/*
 * Parses each generated string as a 64-bit integer with invariant culture; a string that doesn't
 * parse or overflows is logged at Info level and becomes 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class BigIntRegExpGenerator : BaseRegExpGenerator<Int64>
    {
        protected override Int64 GetValue(string a)
        {
            try
            {
                return Int64.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"long\" from \"{0}\"", a), LogLevel.Info);
            }
            return 0L;
        }
    }
}
