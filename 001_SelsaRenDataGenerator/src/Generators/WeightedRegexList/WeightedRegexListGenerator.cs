using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.Enumerators;
using SelsaRen.DataGenerator.Fare;
using SelsaRen.DataGenerator.Generators;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList
{
	/// <summary>
	/// Expands each regex in Values through Xeger, giving each one a share of rows in proportion to
	/// its weight. Subclasses convert the generated text to T.
	/// </summary>
	[Serializable]
	public abstract class BaseWeightedRegexListGenerator<T> : BaseGenerator, IWeightedRegexListGenerator
	{
		#region Fields
		private bool m_isIncorrectSyntax;

		protected int generatedCount;
		protected int realCount;
		private const int WEIGTH_DEFAULT = 10;

		/// <summary>
		/// Backing field for <see cref="Loop"/> property
		/// </summary>
		protected bool loop = true;

		/// <summary>
		/// Backing field for <see cref="Shuffle"/> property
		/// </summary>
		protected bool shuffle;
        
        /// <summary>
        /// Backing field for <see cref="Values"/> property
        /// </summary>
        protected List<string> values;

		/// <summary>
		/// Backing field for <see cref="ValuesWeight"/> property
		/// </summary>
		private List<int> m_valuesWeight;
		#endregion

		#region Events
		/// <summary>
		/// Occurs when an incorrect regex syntax is used.
		/// </summary>
		public event EventHandler<RegexEventArgs> OnIncorrectSyntaxOccured;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets a value indicating whether to shuffle.
		/// </summary>
		/// <value><c>true</c> if shuffle; otherwise, <c>false</c>.</value>
		public bool Shuffle
		{
			get { return shuffle; }
			set
			{
				if (shuffle != value)
				{
					shuffle = value;
					RaisePropertyChanged(nameof(Shuffle));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to loop.
		/// </summary>
		/// <value><c>true</c> if loop; otherwise, <c>false</c>.</value>
		public bool Loop
		{
			get { return loop; }
			set
			{
				if (loop != value)
				{
					loop = value;
					RaisePropertyChanged(nameof(Loop));
				}
			}
		}

		/// <summary>
		/// Gets or sets the values.
		/// </summary>
		/// <value>The values.</value>
		public List<string> Values
		{
			get { return values; }
			set { values = value; }
		}

		/// <summary>
		/// Gets or sets the values weight.
		/// </summary>
		/// <value>The values.</value>
		public List<int> ValuesWeight
		{
			get { return m_valuesWeight; }
			set { m_valuesWeight = value; }
		}

		/// <summary>
		/// Gets or sets the file path.
		/// </summary>
		/// <value></value>
		/// <exception cref="NotImplementedException">As part of the <see cref="IWeightedRegexListGenerator"/> interface.</exception>
		[XmlIgnore]
		public string FilePath
		{
			// Both accessors throw. The XmlIgnore attribute keeps XmlSerializer from calling them.
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Gets or sets the index of the column.
		/// </summary>
		/// <value></value>
		/// <exception cref="NotImplementedException">As part of the <see cref="IWeightedRegexListGenerator"/> interface.</exception>
		[XmlIgnore]
		public int ColumnIndex
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="BaseWeightedRegexListGenerator{T}"/> class.
		/// </summary>
		public BaseWeightedRegexListGenerator()
		{
			ValuesWeight = new List<int>();
			Shuffle = true;
			// Each new instance gets its own seed.
			RandomizeSeed();
		}
		#endregion

        /// <summary>
        /// Multiplies the hash code's first two and last characters by the first two digits of
        /// Ticks. For example, hash 123456789 gives 129, ticks starting 63 give 63, and Seed
        /// becomes 8127.
        /// </summary>
        public void RandomizeSeed()
        {
            var guidInt = this.GetHashCode().ToString();
            var k = guidInt.Length - 1;
            var n = int.Parse(guidInt.Remove(2, k - 2));

            var time = System.DateTime.Now.Ticks.ToString();
            var o = time.Length - 2;
            var timePart = int.Parse(time.Remove(2, o));
                
            Seed = n * timePart;
        }

        private int FillValues(T[] valuesToFill)
        {
            if (values == null || values.Count == 0)
            {
                return 0;
            }

            // Never writes past the buffer or beyond realCount. For example, a buffer of 100 with
            // 30 rows left fills 30.
            int generateToCount = Math.Min(valuesToFill.Length, realCount - generatedCount);

            int tmpIdx = 0;
            int valuesGenerated = 0;
            // with every weight 0, the weights count as equal
            List<int> weights = ValuesWeight.Any(weight => weight > 0) ? ValuesWeight : ValuesWeight.ConvertAll(weight => 1);
            int valuesSum = weights.Sum();

            while (valuesGenerated < generateToCount)
            {
                // Each value gets round(rows × weight / sum) rows. With weights 10 and 30 and 8
                // rows, that is 2, then 6. A zero weight gives 0 rows.
                double times = Math.Round((double)generateToCount / (valuesSum / (double)weights[tmpIdx]));
                int last = 0;

                // Every regex uses a Random seeded with the same Seed, so output repeats for equal
                // seeds.
                Xeger regexGen = new Xeger(values[tmpIdx].ToString(), new Random(Seed), ref m_isIncorrectSyntax);
                OnIncorrectSyntaxOccured?.Invoke(this, new RegexEventArgs(m_isIncorrectSyntax));
                
                while (last < times && valuesGenerated < generateToCount)
                {
                    string s = regexGen.Generate();
                    valuesToFill[valuesGenerated] = GetValue(s);
                    valuesGenerated++;
                    last++;
                }

                tmpIdx++;

                if (tmpIdx >= weights.Count)
                {
                    // the rows left over after rounding all go to the last value that has a weight
                    tmpIdx = weights.FindLastIndex(weight => weight > 0);
                    // With valuesSum set to that single weight, times equals all rows, so the
                    // remainder is filled from that value.
                    valuesSum = weights[tmpIdx];
                }
            }

            // Only the filled part of the buffer is shuffled.
            if (shuffle)
            {
                if (RandomizeByTimeStamp)
                {
                    StaticValues.ShuffleArray(ref valuesToFill, Timestamp, generateToCount);
                }
                else
                {
                    StaticValues.ShuffleArray(ref valuesToFill, Seed, generateToCount);
                }
            }

            generatedCount += generateToCount;
            ActualCount += generateToCount;

            return generateToCount;
        }

        protected abstract T GetValue(string s);

		private void Reset()
		{
			generatedCount = 0;
			// realCount is the smaller of the value count and count, and becomes count when Loop
			// is on. For example, 3 values with count 10 give 10 with Loop and 3 without.
			realCount = (values?.Count ?? 0) > count ? count : (values?.Count ?? 0);
			if (realCount < count && loop)
			{
				realCount = count;
			}
		}
        
        /// <summary>
        /// Add element to collection.
        /// </summary>
        /// <param name="element">Element text representations of which to add.</param>
        public void AddElement(object element)
        {
            if(values == null)
            {
                values = new List<string>();
            }
            // Values and ValuesWeight stay index-aligned. Each added element gets the default
            // weight of 10.
            values.Add(element.ToString());
			ValuesWeight.Add(WEIGTH_DEFAULT);
		}

        /// <summary>
        /// Delete element from collection.
        /// </summary>
        /// <param name="idx">Index of element to delete.</param>
        public void DelElement(int idx)
        {
            if (idx >= 0 && values != null && idx < values.Count)
            {
                values.RemoveAt(idx);
                ValuesWeight.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Clears the values list.
        /// </summary>
        public void ClearValues()
        {
            // A null list makes FillValues produce nothing and GetListData return null.
            values = null;
	        ValuesWeight.Clear();
        }

		/// <summary>
		/// Returns an enumerator.
		/// </summary>
		/// <returns>Instance of <see cref="Enumerator{T}"/></returns>
		public IEnumerator GetListData()
		{
			if (values == null)
			{
				return null;
			}

			return new Enumerator<string>(values.ToArray());
		}

		/// <summary>
		/// Returns an generated values enumerator without nulls.
		/// </summary>
		/// <returns>Instance of <see cref="IEnumerator"/></returns>
		public override IEnumerator GetGeneratedDataWithoutNulls()
		{
			// Reset runs first so each enumeration starts from zero. The enumerator receives
			// FillValues and Reset as callbacks.
			Reset();
			return new CachedEnumerator<T>(FillValues, Reset);
		}

		/// <summary>
		/// Returns name of weighted list generator
		/// </summary>
		/// <returns>String name</returns>
		public override string ToString()
		{
			return "Weighted list (regex)";
		}
	}

	[Serializable]
	public class VarCharWeightedRegexList : BaseWeightedRegexListGenerator<string>
	{
		/// <summary>
		/// Regex output is used as is.
		/// </summary>
		protected override string GetValue(string s)
		{
			return s;
		}
	}
}
