/*
 * Parses each generated string as a TimeSpan with invariant culture, for example "01:30:00"; a
 * string that doesn't parse is logged at Info level and becomes TimeSpan.Zero.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class TimeRegExpGenerator : BaseRegExpGenerator<TimeSpan>
    {
        protected override TimeSpan GetValue(string a)
        {
            try
            {
                return TimeSpan.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"TimeSpan\" from \"{0}\"", a), LogLevel.Info);
            }
            return TimeSpan.Zero;
        }
    }
}
