/*
 * Parses each generated string as a DateTimeOffset with invariant culture; on failure it logs at
 * Info level and returns the current time, so fallback values differ from row to row.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;

    [Serializable]
    public class DateTimeOffsetRegExpGenerator : BaseRegExpGenerator<DateTimeOffset>
    {
        protected override DateTimeOffset GetValue(string a)
        {
            try
            {
                return DateTimeOffset.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"DateTimeOffset\" from \"{0}\"", a), LogLevel.Info);
            }

            return DateTimeOffset.Now;
        }
    }
}
