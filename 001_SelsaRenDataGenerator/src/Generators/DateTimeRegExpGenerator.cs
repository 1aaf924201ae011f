/*
 * Parses each generated string as a DateTime with invariant culture; on failure it logs at Info
 * level and returns DateTime.Now, so fallback values differ from row to row.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class DateTimeRegExpGenerator : BaseRegExpGenerator<DateTime>
    {
        protected override DateTime GetValue(string a)
        {
            try
            {
                return DateTime.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"DateTime\" from \"{0}\"", a), LogLevel.Info);
            }
            return DateTime.Now;
        }
    }
}
