/*
 * Turns each line of the text file into a money amount held as a double.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class MoneyTextFileGenerator : BaseTextFileGenerator<Double>
    {
        protected override double GetValue(String item)
        {
            String n = item.Trim();
            try
            {
                // A dot is the decimal separator under invariant culture, so "12.50" gives 12.5.
                return Double.Parse(n, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"double(money)\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged, and new Double() is 0.
            return new Double();
        }
    }
}
