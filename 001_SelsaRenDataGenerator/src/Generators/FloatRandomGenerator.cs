using System;

namespace SelsaRen.DataGenerator.Generators
{
  /// <summary>
  /// Random generator for Real SQL Server data type.
  /// </summary>
  [Serializable]
  public class RealRandomGenerator : BaseCachedRandomGenerator<float>
  {
    private float m_minValue;

    /// <summary>
    /// Lower bound for generated value
    /// </summary>
    public float MinValue
    {
      get { return m_minValue; }
      set
      {
        if (m_minValue != value)
        {
          m_minValue = value;
          RaisePropertyChanged("MinValue");
        }
      }
    }

    private float m_maxValue = 0.1E+18f;

    /// <summary>
    /// Upper bound
    /// </summary>
    public float MaxValue
    {
      get { return m_maxValue; }
      set
      {
        if (m_maxValue != value)
        {
          m_maxValue = value;
          RaisePropertyChanged("MaxValue");
        }
      }
    }

    private int m_decimals = 2;

    /// <summary>
    /// Number of decimal places
    /// </summary>
    public int Decimals
    {
      get { return m_decimals; }
      set
      {
        if (m_decimals != value)
        {
          m_decimals = value;
          RaisePropertyChanged("Decimals");
        }
      }
    }

    /// <summary>
    /// Fill a specified array with SQL Server float values.
    /// </summary>
    /// <param name="values">Array to fill.</param>
    /// <param name="cnt">Element count in values to fill.</param>
    /// <returns>Elements count filled in values</returns>
    protected override int FillValuesLocal(float[] values, int cnt)
    {
      float middle = 0;
      // If MaxValue - MinValue overflows to infinity, the span is capped at float.MaxValue.
      if (float.IsInfinity(MaxValue - MinValue))
      {
        middle = float.MaxValue;
      }
      else
      {
        middle = MaxValue - MinValue;
      }

      for (int i = 0; i < cnt; i++)
      {
        float rnum = (float)randomGenerator.NextDouble();
        // Math.Round throws if Decimals is outside 0..15.
        values[i] = (float)Math.Round((MinValue + rnum * middle), Decimals);
        // Rounding can push the value below MinValue, so it is clamped to MinValue rounded the
        // same way.
        if (values[i] < MinValue)
        {
          values[i] = (float)Math.Round(m_minValue, Decimals);
        }
        if (Unique)
        {
          int attempts = 0;
          while (check.Contains(values[i]))
          {
            // Retries stop after 10 * (check.Count + 1) attempts, and only the first i values
            // count as filled. For example, with 4 stored values the 51st retry returns.
            if (++attempts > 10 * (check.Count + 1))
            {
              return i;
            }
            values[i] = (float)Math.Round(MinValue + randomGenerator.NextDouble() * middle, Decimals);
            if (values[i] < MinValue)
            {
              values[i] = (float)Math.Round(m_minValue, Decimals);
            }
          }
          // The rounded value is stored so that later Contains checks compare like with like.
          float sval = (float)Math.Round(values[i], Decimals);
          check.Add(sval);
        }
      }
      return cnt;
    }
  }

  /// <summary>
  /// Random generator for Float SQL Server data type.
  /// </summary>
  [Serializable]
  public class FloatRandomGenerator : BaseCachedRandomGenerator<double>
  {
    private double m_minValue;

    /// <summary>
    /// Lower bound for generated value
    /// </summary>
    public double MinValue
    {
      get { return m_minValue; }
      set
      {
        if (m_minValue != value)
        {
          m_minValue = value;
          RaisePropertyChanged("MinValue");
        }
      }
    }

    private double m_maxValue = 0.1E+18;

    /// <summary>
    /// Upper bound
    /// </summary>
    public double MaxValue
    {
      get { return m_maxValue; }
      set
      {
        if (m_maxValue != value)
        {
          m_maxValue = value;
          RaisePropertyChanged("MaxValue");
        }
      }
    }

    private int m_decimals = 2;

    /// <summary>
    /// Number of decimal places
    /// </summary>
    public int Decimals
    {
      get { return m_decimals; }
      set
      {
        if (m_decimals != value)
        {
          m_decimals = value;
          RaisePropertyChanged("Decimals");
        }
      }
    }

    /// <summary>
    /// Fill a specified array with SQL Server float values.
    /// </summary>
    /// <param name="values">Array to fill.</param>
    /// <param name="cnt">Element count in values to fill.</param>
    /// <returns>Elements count filled in values</returns>
    protected override int FillValuesLocal(double[] values, int cnt)
    {
      double middle = 0;
      // If MaxValue - MinValue overflows to infinity, the span is capped at double.MaxValue.
      if (double.IsInfinity(MaxValue - MinValue))
      {
        middle = double.MaxValue;
      }
      else
      {
        middle = MaxValue - MinValue;
      }

      for (int i = 0; i < cnt; i++)
      {
        // Math.Round throws if Decimals is outside 0..15.
        values[i] = Math.Round((MinValue + randomGenerator.NextDouble() * middle), Decimals);
        // Rounding can push the value below MinValue, so it is clamped to MinValue rounded the
        // same way.
        if (values[i] < MinValue)
        {
          values[i] = Math.Round(m_minValue, Decimals);
        }
        if (Unique)
        {
          int attempts = 0;
          while (check.Contains(values[i]))
          {
            // Retries stop after 10 * (check.Count + 1) attempts, returning i so the caller sees
            // only the filled prefix.
            if (++attempts > 10 * (check.Count + 1))
            {
              return i;
            }
            values[i] = Math.Round(MinValue + randomGenerator.NextDouble() * middle, Decimals);
            if (values[i] < MinValue)
            {
              values[i] = Math.Round(m_minValue, Decimals);
            }
          }
          check.Add(Math.Round(values[i], Decimals));
        }
      }
      return cnt;
    }
  }
}
