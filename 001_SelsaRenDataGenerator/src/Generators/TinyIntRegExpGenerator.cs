/*
 * Parses each generated string as a byte with invariant culture, so only 0 to 255 succeed; "256"
 * or "-1" is logged at Info level and becomes 0.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    using SelsaRen.DataGenerator.Logging;
    [Serializable]
    public class TinyIntRegExpGenerator : BaseRegExpGenerator<Byte>
    {
        protected override Byte GetValue(string a)
        {
            try
            {
                return Byte.Parse(a, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"byte\" from \"{0}\"", a), LogLevel.Info);
            }
            return 0;
        }
    }
}
