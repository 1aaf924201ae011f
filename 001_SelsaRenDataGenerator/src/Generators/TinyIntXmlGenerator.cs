/*
 * Turns each selected XML text value into an unsigned byte value.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class TinyIntXmlGenerator : BaseXmlFileGenerator<Byte>
    {
        protected override byte GetValue(String item)
        {
            String n = item.Trim();
            try
            {
                // Only 0 through 255 are valid after trimming, so "300" fails.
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
