/*
 * Picks a double in [from, from + span) for a range given as two invariant-culture strings. Any
 * failure logs the lower bound and yields 0.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.RangedList.Numeric
{
  [Serializable]
  public class FloatRangedListGenerator : BaseRangedList<Double>
  {
    protected override double GetValue(String s, String s1, Random random)
    {
      try
      {
        double from = Double.Parse(s, CultureInfo.InvariantCulture);
        double to = Double.Parse(s1, CultureInfo.InvariantCulture);
        // A difference that overflows to infinity is replaced by Double.MaxValue, for example from
        // -1e308 to 1e308.
        double delta = Double.IsInfinity(to - from) ? Double.MaxValue : to - from;
        return from + random.NextDouble() * delta;
      }
      catch
      {
        Log.d(String.Format("Error parsing to \"double\" from \"{0}\"", s), LogLevel.Info);
      }

      return 0;
    }
  }
}
