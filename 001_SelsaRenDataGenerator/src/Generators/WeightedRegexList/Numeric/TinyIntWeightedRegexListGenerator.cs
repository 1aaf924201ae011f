/*
 * Parses each regex-generated string as an unsigned byte under invariant culture.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
    [Serializable]
    public class TinyIntWeightedRegexListGenerator : BaseWeightedRegexListGenerator<byte>
    {
        protected override byte GetValue(string s)
        {
            try
            {
                return byte.Parse(s, CultureInfo.InvariantCulture);
            }
            catch
            {
                Log.d($"Error parsing to \"byte\" from \"{s}\"");
            }
            // Only whole numbers from 0 to 255 parse; "256", "-1" or any non-numeric text is
            // logged and yields 0 instead.
            return 0;
        }
    }
}
