using System;
using System.Data.SqlTypes;

namespace SelsaRen.DataGenerator.Generators
{
  /// <summary>
  /// Random generator for BigInt SQL Server data type.
  /// </summary>
  [Serializable]
  public class BigIntRandomGenerator : BaseCachedRandomGenerator<long>
  {
    private long minValue = 0;

    /// <summary>
    /// Lower bound for generated value
    /// </summary>
    public long MinValue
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

    private long maxValue = 100000000000000000;

    /// <summary>
    /// Upper bound
    /// </summary>
    public long MaxValue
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
    /// Fill a specified array with SQL Server bigint values.
    /// </summary>
    /// <param name="values">Array to fill.</param>
    /// <param name="cnt">Element count in values to fill.</param>
    /// <returns>Elements count filled in values</returns>
    protected override int FillValuesLocal(long[] values, int cnt)
    {
      // If MaxValue - MinValue is negative, either from overflow or from MaxValue below MinValue,
      // the span becomes long.MaxValue.
      long middle = MaxValue - MinValue < 0 ? long.MaxValue : MaxValue - MinValue;

      for (int i = 0; i < cnt; i++)
      {
        double rnum = randomGenerator.NextDouble();
        // Convert.ToInt64 rounds the double to the nearest long, so MaxValue itself can be
        // produced. With wide spans, double precision means not every long can appear.
        values[i] = Convert.ToInt64(MinValue + rnum * middle);
        // Clamps any result that comes out below MinValue back to MinValue.
        if (values[i] < MinValue)
        {
          values[i] = minValue;
        }
        if (Unique)
        {
          // This retry loop has no attempt limit. Only the realCount cap set in Reset bounds how
          // many distinct values are asked for.
          while (check.Contains(values[i]))
          {
            values[i] = Convert.ToInt64(MinValue + randomGenerator.NextDouble()*middle);
            if (values[i] < MinValue)
            {
              values[i] = minValue;
            }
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

      long middle = MaxValue - MinValue < 0 ? long.MaxValue : MaxValue - MinValue;
      if (Unique)
      {
        // count is an int, so when count exceeds middle the cast of middle to int cannot overflow.
        if (count > middle)
        {
          realCount = (int)middle;
        }
      }
    }
  }

  /// <summary>
  /// Random generator for Small Int SQL Server data type.
  /// </summary>
  [Serializable]
  public class SmallIntRandomGenerator : BaseCachedRandomGenerator<Int16>
  {
    private short minValue = 0;

    /// <summary>
    /// Lower bound for generated value
    /// </summary>
    public short MinValue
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

    private Int16 maxValue = 32767;

    /// <summary>
    /// Upper bound
    /// </summary>
    public Int16 MaxValue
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
    /// Fill a specified array with SQL Server smallint values.
    /// </summary>
    /// <param name="values">Array to fill.</param>
    /// <param name="cnt">Element count in values to fill.</param>
    /// <returns>Elements count filled in values</returns>
    protected override int FillValuesLocal(Int16[] values, int cnt)
    {
      for (int i = 0; i < cnt; i++)
      {
        // Random.Next excludes its upper bound, so maxValue + 1 makes MaxValue reachable. The sum
        // is computed as int, so 32767 + 1 does not wrap.
        values[i] = Convert.ToInt16(randomGenerator.Next(minValue, maxValue+1), System.Globalization.CultureInfo.InvariantCulture);
        if (Unique)
        {
          // This retry loop has no attempt limit. It relies on Reset capping realCount at the
          // number of distinct values.
          while (check.Contains(values[i]))
          {
            values[i] = Convert.ToInt16(randomGenerator.Next(minValue, maxValue + 1), System.Globalization.CultureInfo.InvariantCulture);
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

      if (Unique)
      {
        // There are max - min + 1 distinct values, computed in long. For example, the range 0..9
        // holds 10 values, so a count of 12 becomes 10.
        if (count > ((long)maxValue - (long)minValue))
        {
          realCount = (int) ((long)maxValue - (long)minValue) + 1;
        }
      }
    }
  }


  /// <summary>
  /// Random generator for Int SQL Server data type.
  /// </summary>
  [Serializable]
  public class IntRandomGenerator : BaseCachedRandomGenerator<Int32>
  {
    private int minValue = 0;

    /// <summary>
    /// Lower bound for generated value
    /// </summary>
    public int MinValue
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

    private int maxValue = 1000000;

    /// <summary>
    /// Upper bound
    /// </summary>
    public int MaxValue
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
    /// Fill a specified array with SQL Server int values.
    /// </summary>
    /// <param name="values">Array to fill.</param>
    /// <param name="cnt">Element count in values to fill.</param>
    /// <returns>Elements count filled in values</returns>
    protected override int FillValuesLocal(Int32[] values, int cnt)
    {
      for (int i = 0; i < cnt; i++)
      {
        // Here maxValue + 1 would overflow int. The value is instead scaled from NextDouble over a
        // long span, so MaxValue stays reachable.
        if (maxValue == Int32.MaxValue)
          values[i] = (int)(minValue + (long)(randomGenerator.NextDouble() * ((long)maxValue - minValue + 1)));
        else
          values[i] = randomGenerator.Next(minValue, maxValue + 1);
        if (Unique)
        {
          // The retry loop has no attempt limit. Reset caps realCount so the distinct values are
          // not exhausted.
          while (check.Contains(values[i]))
          {
            if (maxValue == Int32.MaxValue)
              values[i] = (int)(minValue + (long)(randomGenerator.NextDouble() * ((long)maxValue - minValue + 1)));
            else
              values[i] = randomGenerator.Next(minValue, maxValue + 1);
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

      if (Unique)
      {
        // There are max - min + 1 distinct values, computed in long so that extreme bounds do not
        // overflow.
        if (count > ((long)maxValue - (long)minValue))
        {
          realCount = (int)((long)maxValue - (long)minValue) + 1;
        }
      }
    }
  }
}
