/*
 * Turns each selected XML text value into a 64-bit integer value.
 */
using System;
using System.Globalization;
using System.Numerics;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class BigIntXmlGenerator : BaseXmlFileGenerator<Int64>
    {
        protected override long GetValue(String item)
        {
            // After trimming, digits with an optional sign are accepted. Out-of-range or grouped
            // numbers fail.
            String n = item.Trim();
            try
            {
                return Int64.Parse(n, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"long\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged and yields 0 rather than stopping generation.
            return 0;
        }
    }
}
