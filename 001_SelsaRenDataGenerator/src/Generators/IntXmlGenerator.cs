/*
 * Turns each selected XML text value into a 32-bit integer.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class IntXmlGenerator : BaseXmlFileGenerator<Int32>
    {
        protected override int GetValue(String item)
        {
            String n = item.Trim();
            try
            {
                // After trimming, only a sign and digits are accepted. Values beyond Int32 range
                // fail.
                return Int32.Parse(n, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"int\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged and yields 0.
            return 0;
        }
    }
}
