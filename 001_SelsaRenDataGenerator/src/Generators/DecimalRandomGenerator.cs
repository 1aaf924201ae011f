using System;
using System.Data.SqlTypes;

namespace SelsaRen.DataGenerator.Generators
{
  /// <summary>
  /// Random generator for Decimal SQL Server data type.
  /// </summary>
  [Serializable]
  public class DecimalRandomGenerator : BaseCachedRandomGenerator<SqlDecimal>
  {
    private SqlDecimal minValue = new SqlDecimal(0);

    /// <summary>
    /// Lower bound
    /// </summary>
    public SqlDecimal MinValue
    {
      get { return minValue; }
      set { minValue = value; }
    }

    private SqlDecimal maxValue = new SqlDecimal(100000000000000);

    /// <summary>
    /// Upper bound
    /// </summary>
    public SqlDecimal MaxValue
    {
      get { return maxValue; }
      set { maxValue = value; }
    }

    /// <summary>
    /// Fill a specified array with SQL Server decimal values.
    /// </summary>
    /// <param name="values">Array to fill.</param>
    /// <param name="cnt">Element count in values to fill.</param>
    /// <returns>Elements count filled in values</returns>
    protected override int FillValuesLocal(SqlDecimal[] values, int cnt)
    {
      double middle;
      try
      {
        // The midpoint is computed in SqlDecimal. If it overflows, the ArithmeticException makes
        // middle fall back to 0.
        middle = ((maxValue + minValue) / 2).ToDouble();
      }
      catch (ArithmeticException)
      {
        middle = 0;
      }
      double medianVal = (maxValue.ToDouble() - minValue.ToDouble()) / 2;
      for (int i = 0; i < cnt; i++)
      {
        // rnum is in [-0.5, 0.5), so the values spread around middle by half the range. For
        // example, min 0 and max 100 give middle 50 and medianVal 50, so the values fall in [0,
        // 100).
        double rnum = randomGenerator.NextDouble() - 0.5;
        values[i] = new SqlDecimal(rnum * 2 * medianVal + middle);
      }
      return cnt;
    }
  }
}
