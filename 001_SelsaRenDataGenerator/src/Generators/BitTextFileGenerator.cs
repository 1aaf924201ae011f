/*
 * Turns each line of the text file into a boolean.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class BitTextFileGenerator : BaseTextFileGenerator<Boolean>
    {
        protected override bool GetValue(String item)
        {
            String input = item.Trim();
            try
            {
                Int32 result;
                // Numeric text wins: "0" becomes false and any other integer becomes true.
                // Non-numeric text must read "True" or "False", in any case.
                return Int32.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ?
                       Convert.ToBoolean(result,CultureInfo.InvariantCulture) :
                       Convert.ToBoolean(input, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"bool\" from \"{0}\"", input), LogLevel.Info);
            }
            // Unrecognised text such as "yes" is logged and becomes false.
            return false;
        }
    }
}
