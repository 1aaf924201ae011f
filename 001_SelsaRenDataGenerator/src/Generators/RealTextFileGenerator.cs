/*
 * Turns each line of the text file into a single-precision number.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class RealTextFileGenerator : BaseTextFileGenerator<Single>
    {
        protected override float GetValue(String item)
        {
            String n = item.Trim();
            try
            {
                // The parse uses invariant culture, so "1.5" works regardless of machine settings.
                // Precision is about seven significant digits.
                return Single.Parse(n, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Log.d(String.Format("Error parsing to \"float\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged, and new Single() is 0.
            return new Single();
        }
    }
}
