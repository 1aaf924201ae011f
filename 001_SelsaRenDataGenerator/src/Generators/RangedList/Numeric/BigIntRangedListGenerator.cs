/*
 * Turns a range given as two integer strings into a 64-bit value between them.
 */
using System;
using System.Globalization;
using System.Numerics;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.RangedList.Numeric
{
  [Serializable]
  public class BigIntRangedListGenerator : BaseRangedList<long>
  {
    protected override long GetValue(String s, String s1, Random random)
    {
      try
      {
        long from = long.Parse(s, CultureInfo.InvariantCulture);
        long to = long.Parse(s1, CultureInfo.InvariantCulture);
        // A reversed range, or a difference that wraps negative, uses Int64.MaxValue as the span.
        long delta = to - from < 0 ? Int64.MaxValue : to - from;
        double val = random.NextDouble();
        // Convert.ToInt64 rounds half to even, so from 10, to 20 and a draw of 0.25 give 10 + 2 =
        // 12.
        return from + Convert.ToInt64(val * delta);
      }
      catch
      {
        Log.d(String.Format("Error parsing to \"long\" from \"{0}\"", s), LogLevel.Info);
      }

      return 0;
    }
  }
}
