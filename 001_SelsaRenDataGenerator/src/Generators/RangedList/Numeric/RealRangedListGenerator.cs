/*
 * Picks a single-precision value between two invariant-culture float strings. On any failure it
 * logs the lower bound and returns 0.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.RangedList.Numeric
{
  [Serializable]
  public class RealRangedListGenerator : BaseRangedList<float>
  {
    protected override float GetValue(String s, String s1, Random random)
    {
      try
      {
        float from = float.Parse(s, CultureInfo.InvariantCulture);
        float to = float.Parse(s1, CultureInfo.InvariantCulture);
        // A difference that overflows float becomes infinity, so float.MaxValue is used in its
        // place.
        float delta = Single.IsInfinity(to - from) ? float.MaxValue : to - from;

        // The draw is cast to float so the whole calculation stays in single precision.
        float val = (float)random.NextDouble();
        return from + val * delta;
      }
      catch
      {
        Log.d(String.Format("Error parsing to \"float\" from \"{0}\"", s), LogLevel.Info);
      }

      return 0;
    }
  }
}
