/*
 * Parses each generated string as a decimal with invariant culture, so '.' is the decimal point; a
 * string that doesn't parse is logged at Info level and becomes 0.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class DecimalRegExpGenerator : BaseRegExpGenerator<Decimal>
    {
        protected override Decimal GetValue(string a)
        {
            try
            {
                return Decimal.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"decimal\" from source"), LogLevel.Info);
            }
            return 0;
        }
    }
}
