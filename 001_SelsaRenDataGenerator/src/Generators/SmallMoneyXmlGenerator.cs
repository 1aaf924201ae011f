/*
 * Turns each selected XML text value into a small money amount held as a single-precision float.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class SmallMoneyXmlGenerator : BaseXmlFileGenerator<Single>
    {
        protected override float GetValue(String item)
        {
            String n = item.Trim();
            try
            {
                // A dot is the decimal separator under invariant culture, so "9.99" parses
                // everywhere.
                return Single.Parse(n, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"float\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged and yields 0.
            return 0;
        }
    }
}
