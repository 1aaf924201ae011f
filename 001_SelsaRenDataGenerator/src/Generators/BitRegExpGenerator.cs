/*
 * Turns each generated string into a bool with Boolean.Parse, so only "true" or "false" in any
 * letter case succeeds; anything else, such as "1", is logged and becomes false.
 */
using System;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class BitRegExpGenerator : BaseRegExpGenerator<Boolean>
    {
        protected override Boolean GetValue(string a)
        {
            try
            {
                return Boolean.Parse(a);
            }
            catch
            {
                Log.d(string.Format("Error parsing to \"bool\" from \"{0}\"", a), LogLevel.Info);
            }
            return false;
        }
    }
}
