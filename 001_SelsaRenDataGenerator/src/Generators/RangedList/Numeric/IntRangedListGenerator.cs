/*
 * Picks a whole number from the lower bound to the upper bound inclusive, for a range of two
 * invariant-culture integer strings.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.RangedList.Numeric
{
  [Serializable]
  public class IntRangedListGenerator : BaseRangedList<int>
  {
    protected override int GetValue(String s, String s1, Random random)
    {
      try
      {
        int from; int to = 0;
        from = Int32.Parse(s, CultureInfo.InvariantCulture);
        to = Int32.Parse(s1, CultureInfo.InvariantCulture);
        // The +1 makes the upper bound reachable. When from exceeds to + 1, Next throws and the
        // catch returns 0.
        return random.Next(from, to + 1);
      }
      catch
      {
        Log.d(String.Format("Error parsing to \"int\" from \"{0}\"", s), LogLevel.Info);
      }

      return 0;
    }
  }
}
