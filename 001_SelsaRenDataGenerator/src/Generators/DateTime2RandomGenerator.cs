using System;

namespace SelsaRen.DataGenerator.Generators
{
  /// <summary>
  /// Random generator for DateTime2 SQL Server data type.
  /// </summary>
  [Serializable]
  public class DateTime2RandomGenerator : BaseCachedRandomGenerator<DateTime>
  {
    private static DateTime sqlMin = new DateTime(1753, 1, 1, 0, 0, 0, 0);
    private static DateTime sqlMax = new DateTime(9999, 12, 31, 23, 59, 59, 0);
    private DateTime minValue = new DateTime(1753, 1, 1, 0, 0, 0, 0);
    private DateTime maxValue = new DateTime(DateTime.Now.Year, 12, 31, 23, 59, 59, 0);

    /// <summary>
    /// Lower bound for generated value
    /// </summary>
    public DateTime MinValue
    {
      get { return minValue; }
      set
      {
        if (minValue != value)
        {
          minValue = value;
          RaisePropertyChanged("MinValue");
        }
      }
    }

    /// <summary>
    /// Upper bound for range
    /// </summary>
    public DateTime MaxValue
    {
      get { return maxValue; }
      set
      {
        if (maxValue != value)
        {
          maxValue = value;
          RaisePropertyChanged("MaxValue");
        }
      }
    }


    /// <summary>
    /// Fill a specified array with SQL Server date values.
    /// </summary>
    /// <param name="values">Array to fill.</param>
    /// <param name="cnt">Element count in values to fill.</param>
    /// <returns>Elements count filled in values</returns>
    protected override int FillValuesLocal(DateTime[] values, int cnt)
    {
      // Both bounds are clamped to the range 1753-01-01 to 9999-12-31 before the span is taken.
      DateTime min = minValue < sqlMin ? sqlMin : minValue;
      DateTime max = maxValue > sqlMax ? sqlMax : maxValue;
      TimeSpan ts = max - min;

      for (int i = 0; i < cnt; i++)
      {
        values[i] = min + RandomSpan(ts);
        if (Unique)
        {
          // The value is retried until it is new and not past max, and only then added to check.
          while (check.Contains(values[i]) || values[i] > max)
          {
            values[i] = min + RandomSpan(ts);
          }
          check.Add(values[i]);
        }
      }
      return cnt;
    }

    /// <summary>
    /// A random span of whole days and milliseconds within ts
    /// </summary>
    private TimeSpan RandomSpan(TimeSpan ts)
    {
      // Any day before the last gets a full 86,400,000 ms. On the last day the milliseconds are
      // limited to ts's remainder, so min + span never passes max. For example, if ts is 3 days 2
      // hours and days is 3, the milliseconds fall in 0..7,200,000.
      int days = randomGenerator.Next(0, ts.Days + 1);
      return TimeSpan.FromDays(days) + TimeSpan.FromMilliseconds(randomGenerator.Next(0, days == ts.Days ? (int)(ts - TimeSpan.FromDays(ts.Days)).TotalMilliseconds + 1 : 86400000));
    }

    /// <summary>
    /// Resets generator to initial state.
    /// </summary>
    protected override void Reset()
    {
      base.Reset();

      if (Unique)
      {
        // With Unique, realCount is capped at the whole seconds between MinValue and MaxValue plus
        // one.
        if (count > (maxValue - minValue).TotalSeconds + 1)
        {
          realCount = (int)(long)(maxValue - minValue).TotalSeconds + 1;
        }
      }
    }
  }
}
