/*
 * Produces typed values from a list of text ranges, each with a weight. Each batch is split among
 * the ranges in proportion to their weights, each value is drawn inside its range by the
 * subclass's GetValue, and the batch may then be shuffled. AddElement, DelElement and ClearValues
 * keep ValuesFrom, ValuesTo and ValuesWeight aligned by index. GetGeneratedDataWithoutNulls calls
 * Reset to fix how many rows a run yields, then gives FillValues and Reset to a CachedEnumerator.
 * Each FillValues call fills one buffer and returns 0 once realCount rows have been made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelsaRen.DataGenerator.Enumerators;

namespace SelsaRen.DataGenerator.Generators.RangedList
{
  [Serializable]
  public abstract class BaseRangedList<T> : BaseGenerator, IRangedList, IGenerator, INotifyPropertyChanged
  {
    private const int WEIGTH_DEFAULT = 10;

    /// <summary>
    /// Rows produced since the last Reset.
    /// </summary>
    protected int generatedCount;
    /// <summary>
    /// Rows one run may yield, set by Reset and compared against generatedCount.
    /// </summary>
    protected int realCount;
    protected List<T> values;
    protected bool shuffle;

    private List<int> m_valuesWeight;
    private List<string> m_valuesFrom;
    private List<string> m_valuesTo;
    protected bool loop = true;

    public BaseRangedList()
    {
      m_valuesWeight = new List<int>();
      // The shuffle field starts false, so this assignment changes it and raises the Shuffle
      // change event.
      Shuffle = true;
      RandomizeSeed();
    }

    #region implement IRangedList
    public List<int> ValuesWeight
    {
      get { return m_valuesWeight; }
      set { m_valuesWeight = value; }
    }

    public List<string> ValuesFrom
    {
      get { return m_valuesFrom; }
      set { m_valuesFrom = value; }
    }

    public List<string> ValuesTo
    {
      get { return m_valuesTo; }
      set { m_valuesTo = value; }
    }

    public bool Shuffle
    {
      get { return shuffle; }
      set
      {
        if (shuffle != value)
        {
          shuffle = value;
          RaisePropertyChanged("Shuffle");
        }
      }
    }

    public bool Loop
    {
      get { return loop; }
      set
      {
        if (loop != value)
        {
          loop = value;
          RaisePropertyChanged("Loop");
        }
      }
    }

    public override System.Collections.IEnumerator GetGeneratedDataWithoutNulls()
    {
      Reset();
      return new CachedEnumerator<T>(
             new CachedEnumerator<T>.FillEnumeratorValues(FillValues),
             new CachedEnumerator<T>.ResetEnumerator(Reset));
    }

    public void RandomizeSeed()
    {
      string hashCodeAsString = this.GetHashCode().ToString();
      int length = (hashCodeAsString.Length - 1);
      // Keeps the first two characters and the last character of the hash code text, so 12345678
      // gives 128.
      int hashCodePart = Int32.Parse(hashCodeAsString.Remove(2, length - 2));

      string ticksAsString = DateTime.Now.Ticks.ToString();
      // Keeps the first two digits of the tick count.
      int timestampPart = Int32.Parse(ticksAsString.Remove(2, ticksAsString.Length - 2));

      // For example, 128 times 63 gives a Seed of 8064.
      Seed = hashCodePart * timestampPart;
    }

    private int FillValues(T[] valuesToFill)
    {
      if (m_valuesFrom == null || m_valuesFrom.Count == 0) return 0;

      // The batch is capped by the buffer size and by the rows still owed in this run.
      int fillCount = Math.Min(valuesToFill.Length, realCount - generatedCount);
      int weightedIndex = 0, fillIndex = 0;
      // Offsetting by generatedCount gives each batch its own sequence, while the same Seed
      // repeats the whole run.
      Random updRandom = new Random(unchecked(Seed + generatedCount));
      // with every weight 0, the weights count as equal
      List<int> weights = ValuesWeight.Any(weight => weight > 0) ? ValuesWeight : ValuesWeight.ConvertAll(weight => 1);
      double totalWeight = weights.Sum();

      while (fillIndex < fillCount)
      {
        // This range's share of the batch: with weights 10 and 30 and 8 rows, the first range gets
        // round(8 / 4) = 2 and the second gets round(8 / (40 / 30)) = 6.
        double values = Math.Round(fillCount / (totalWeight / weights[weightedIndex]));

        for (int index1 = 0; index1 < values && fillIndex < fillCount; fillIndex++, index1++)
        {
          valuesToFill[fillIndex] = GetValue(m_valuesFrom[weightedIndex], m_valuesTo[weightedIndex], updRandom);
        }
        weightedIndex++;

        // With weights 10, 10 and 10 and 10 rows, each range gets round(3.33) = 3. The last range
        // then has a share of the whole batch, which covers the 1 row left.
        if (weightedIndex >= weights.Count)
        {
          // the rows left over after rounding all go to the last range that has a weight
          weightedIndex = weights.FindLastIndex(weight => weight > 0);
          totalWeight = weights[weightedIndex];
        }
      }

      // Only the first fillCount entries are passed on, so stale buffer entries stay in place.
      if (shuffle)
      {
        if (RandomizeByTimeStamp)
        {
          StaticValues.ShuffleArray(ref valuesToFill, Timestamp, fillCount);
        }
        else
        {
          StaticValues.ShuffleArray(ref valuesToFill, Seed, fillCount);
        }
      }

      generatedCount += fillCount;
      ActualCount += fillCount;

      return fillCount;
    }

    private void Reset()
    {
      generatedCount = 0;
      int valuesCount = ValuesFrom == null ? 0 : ValuesFrom.Count;
      // With 3 ranges and a count of 100, a run yields 3 rows when Loop is off and 100 when it is
      // on.
      realCount = (valuesCount > base.count ? base.count : valuesCount);

      if (realCount < base.count && loop)
      {
        realCount = base.count;
      }
    }

    public void AddElement(object element1, object element2)
    {
      if (values == null)
      {
        values = new List<T>();
      }
      if (ValuesTo == null)
      {
        ValuesTo = new List<string>();
      }
      if (ValuesFrom == null)
      {
        ValuesFrom = new List<string>();
      }
      // Bounds are stored as text and parsed by GetValue each time a value is drawn.
      m_valuesFrom.Add(element1.ToString());
      m_valuesTo.Add(element2.ToString());
      m_valuesWeight.Add(WEIGTH_DEFAULT);
    }

    public void DelElement(int idx)
    {
      // Negative or out-of-range indexes are ignored, and the same index is removed from all three
      // lists.
      if (idx >= 0 && m_valuesFrom != null && m_valuesTo != null)
      {
        if (idx < m_valuesFrom.Count)
        {
          m_valuesFrom.RemoveAt(idx);
          m_valuesTo.RemoveAt(idx);
          m_valuesWeight.RemoveAt(idx);
        }
      }
    }

    public void ClearValues()
    {
      // With the bounds set to null, FillValues returns 0 and Reset gives a realCount of 0 until
      // AddElement makes new lists.
      m_valuesFrom = null;
      m_valuesTo = null;
      m_valuesWeight.Clear();
    }

    public override string ToString()
    {
      return "Weighted list (ranged)";
    }
    #endregion

    #region Abstract
    protected abstract T GetValue(string s, string s1, Random random);
    #endregion
  }
}
