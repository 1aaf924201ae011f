/*
 * Turns each JSON-sourced string into an unsigned byte value.
 */
using System;
using System.Globalization;
using System.Numerics;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class TinyIntJsonGenerator : BaseJsonFileGenerator<Byte>
    {
        protected override byte GetValue(string item)
        {
            string n = item.Trim();
            try
            {
                // Only 0 through 255 are valid after trimming, so "256" or "-1" fails.
                return Byte.Parse(n, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"byte\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged and yields 0.
            return 0;
        }
    }
}
