/*
 * Parses each generated string as a single-precision float with invariant culture; a string that
 * doesn't parse is logged at Info level and becomes 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class RealRegExpGenerator : BaseRegExpGenerator<Single>
    {
        protected override Single GetValue(string a)
        {
            try
            {
                return Single.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"float\" from \"{0}\"", a), LogLevel.Info);
            }
            return 0;
        }
    }
}
