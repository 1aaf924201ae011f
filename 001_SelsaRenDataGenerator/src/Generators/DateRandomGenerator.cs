using System;

namespace SelsaRen.DataGenerator.Generators
{
  /// <summary>
  /// Random generator for Date SQL Server data type.
  /// </summary>
  [Serializable]
  public class DateRandomGenerator : BaseCachedRandomGenerator<string>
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
    protected override int FillValuesLocal(string[] values, int cnt)
    {
      // Both bounds are clamped to the SQL Server datetime range, 1753-01-01 to 9999-12-31, before
      // the span is taken.
      DateTime min = minValue < sqlMin ? sqlMin : minValue;
      DateTime max = maxValue > sqlMax ? sqlMax : maxValue;
      TimeSpan ts = max - min;
      for (int i = 0; i < cnt; i++)
      {
        // Days come from 0..ts.Days, but hours and minutes only go up to the span's own remainder.
        // For example, a span of 10 days 5 hours gives hours 0..5. The current culture's short
        // date drops the time part.
        TimeSpan randomSpan = new TimeSpan(randomGenerator.Next(0, ts.Days + 1), randomGenerator.Next(0, ts.Hours + 1), randomGenerator.Next(0, ts.Minutes + 1), 0, 0);
        values[i] = (min + randomSpan).ToShortDateString();
        // The value is checked against and added to check only when Unique is set or the parsed
        // date is past max.
        if (Unique || Convert.ToDateTime(values[i]) > max)
        {
          while (check.Contains(values[i]))
          {
            randomSpan = new TimeSpan(randomGenerator.Next(0, ts.Days + 1), randomGenerator.Next(0, ts.Hours + 1), randomGenerator.Next(0, ts.Minutes + 1), 0, 0);
            values[i] = (min + randomSpan).ToShortDateString();
          }
          check.Add(values[i]);
        }
      }
      return cnt;
    }

    /// <summary>
    /// Resets generator to initial state.
    /// </summary>
    protected override void Reset()
    {
      base.Reset();

      // With Unique, realCount is capped at the whole days in the range plus one. For example,
      // 2000-01-01 to 2000-01-10 23:59:59 is 10.99 days, so the cap is 11.
      realCount = count;
      if (Unique)
      {
        DateTime min = minValue < sqlMin ? sqlMin : minValue;
        DateTime max = maxValue > sqlMax ? sqlMax : maxValue;
        if (count > (max - min).TotalDays + 1)
        {
          realCount = (int)(max - min).TotalDays + 1;
        }
      }
    }
  }
}
