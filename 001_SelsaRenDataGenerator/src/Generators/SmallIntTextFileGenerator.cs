/*
 * Turns each line of the text file into a 16-bit integer.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class SmallIntTextFileGenerator : BaseTextFileGenerator<Int16>
    {
        protected override short GetValue(String item)
        {
            String n = item.Trim();
            try
            {
                // The range is -32768 to 32767, so a trimmed line such as "40000" fails.
                return Int16.Parse(n, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"short\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged and yields 0.
            return 0;
        }
    }
}
