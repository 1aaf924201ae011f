/*
 * Picks a 16-bit whole number from the lower bound to the upper bound inclusive, for two
 * invariant-culture strings, and returns 0 on any failure.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.RangedList.Numeric
{
  [Serializable]
  public class SmallIntRangedListGenerator : BaseRangedList<short>
  {
    protected override short GetValue(String s, String s1, Random random)
    {
      try
      {
        short from = Int16.Parse(s, CultureInfo.InvariantCulture);
        short to = Int16.Parse(s1, CultureInfo.InvariantCulture);
        // The shorts widen to int, so to + 1 cannot overflow even at Int16.MaxValue, and the drawn
        // value always fits back in a short.
        return Convert.ToInt16(random.Next(from, to + 1), CultureInfo.InvariantCulture);
      }
      catch
      {
        Log.d(String.Format("Error parsing to \"short\" from \"{0}\"", s), LogLevel.Info);
      }

      return 0;
    }
  }
}
