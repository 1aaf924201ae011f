/*
 * Picks a decimal between two invariant-culture numbers. If parsing or the arithmetic fails, it
 * logs and returns zero.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.RangedList.Numeric
{
  [Serializable]
  public class DecimalRangedListGenerator : BaseRangedList<Decimal>
  {
    protected override decimal GetValue(String s, String s1, Random random)
    {
      try
      {
        decimal from = decimal.Parse(s, CultureInfo.InvariantCulture);
        decimal to = decimal.Parse(s1, CultureInfo.InvariantCulture);

        // When to is below from, the span is negative, so the value still lands between the two
        // bounds.
        return from + (decimal)random.NextDouble() * (to - from);
      }
      catch
      {
        Log.d(String.Format("Error parsing to \"decimal\" from source"), LogLevel.Info);
      }

      return decimal.Zero;
    }
  }
}
