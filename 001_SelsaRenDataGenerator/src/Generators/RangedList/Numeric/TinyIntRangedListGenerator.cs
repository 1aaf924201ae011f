/*
 * Picks a byte from the lower bound to the upper bound inclusive, for two invariant-culture
 * strings, and yields 0 when parsing or drawing fails.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.RangedList.Numeric
{
  [Serializable]
  public class TinyIntRangedListGenerator : BaseRangedList<byte>
  {
    protected override byte GetValue(String s, String s1, Random random)
    {
      try
      {
        byte from = System.Byte.Parse(s, CultureInfo.InvariantCulture);
        byte to = System.Byte.Parse(s1, CultureInfo.InvariantCulture);
        // to + 1 is computed as an int, so an upper bound of 255 gives 256 and 255 stays
        // reachable.
        return Convert.ToByte(random.Next(from, to + 1), CultureInfo.InvariantCulture);
      }
      catch
      {
        Log.d(String.Format("Error parsing to \"byte\" from \"{0}\"", s), LogLevel.Info);
      }

      return 0;
    }
  }
}
