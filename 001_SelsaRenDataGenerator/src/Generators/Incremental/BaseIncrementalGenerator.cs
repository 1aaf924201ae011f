/*
 * A base class for generators that count from StartValue by Increment up to a MaxValue boundary,
 * where subclasses supply Add and CompareTo for the value type. Each enumeration first calls
 * reset, then fills a CachedEnumerator buffer batch by batch through fillValues, which records its
 * progress in generatedCount and ActualCount. When the boundary is crossed, the sequence starts
 * again at StartValue if Loop is set, and otherwise it ends.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.Enumerators;
using SelsaRen.DataGenerator.Generators.Incremental;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Common.Dependency;

namespace SelsaRen.DataGenerator.Generators.Incremental
{
    [Serializable]
    public abstract class BaseIncrementalGenerator<T,L,K>: BaseGenerator{
        private T prevValue;
        private int generatedCount = 0;
		private int realCount = 0;
        private T startValue;
        private T maxValue;
		private L increment;
		private bool loop;
		/// <summary>
		/// When false, reset keeps prevValue, so a new enumeration continues from where the
		/// previous one stopped.
		/// </summary>
		private bool m_resetValues = true; //so defaults are the same for new and migrated projects
		
		public bool ResetValues { get { return m_resetValues; } set { m_resetValues = value; } }

		public T StartValue {
            get { return startValue;}
            set {
                if (startValue == null || !startValue.Equals(value))
                {
                    startValue = value;
                    RaisePropertyChanged("StartValue");
                }
            }
		}
		public virtual L Increment
		{
			get{return increment;}
			set
			{
				if (!increment.Equals(value))
				{
					increment = value;
					RaisePropertyChanged("Increment");
				}
			}
		}
		public T MaxValue
		{
		 get{return maxValue;}
			set
			{
				if (maxValue==null||!maxValue.Equals(value))
				{
					maxValue = value;
					RaisePropertyChanged("MaxValue");
				 }
			}
		}
		public bool Loop
		{
			get{return loop;}
			set{if (loop!=value)
				{
				loop = value;
				RaisePropertyChanged("Loop");
				}
			}
		}
		[XmlIgnore]
		public virtual string IncrementValue { get; set; }
		[XmlIgnore]
		public virtual string StartTimeValue { get; set; }
		[XmlIgnore]
		public virtual string EndTimeValue { get; set; }
		protected virtual object GetValue(T obj)
		{
			// Date generators give short date strings without a time; every other subclass returns
			// the value unchanged.
			if (this is DateIncrementalGenerator)
			{
				return (DateTime.Parse(obj.ToString()).ToShortDateString());
			}
			return obj;
		}

		public override IEnumerator GetGeneratedDataWithoutNulls()
		{
			reset();
			return new CachedEnumerator<K>(fillValues,reset);
		}

		public override void SetValuesFromParent(IGenerator generator, Table table, bool isNullable,bool isDbUnique )
		{
			base.SetValuesFromParent(generator,table,isNullable,isDbUnique);
			if (!isDbUnique)
			{
				// A column that is unique in the database keeps its own Loop setting, since
				// looping would repeat values.
				generator.GetType().GetProperty("Loop").SetValue(generator, table.Loop);
			}
		}

		/// <summary>
		/// The value is written before it is incremented, so the first value is StartValue. A batch
		/// holds at most the buffer size and at most the count still remaining. The return value is
		/// the number of valid entries in values.
		/// </summary>
		private int fillValues(K[] values)
		{
			int valuesCount = Math.Min(values.Length, realCount - generatedCount);
			int outValue = valuesCount;
			// A start above the maximum means the values move downward, and the boundary is
			// crossed when a value drops below MaxValue. Example: Start 5, Max 3, Increment -1
			// gives 5, 4, 3, and the next value, 2, crosses the boundary.
			bool willOverflow = CompareTo(StartValue, MaxValue) > 0; //willOverflow == StartValue > MaxValue
			bool doneAllWithoutLoop = false;

			for (int i = 0; i < outValue; i++)
			{
				values[i] = (K)GetValue(prevValue); 
				bool newWillOverflow = false;
				if (doneAllWithoutLoop)
				{
					break;
				}
				try
				{
                    // An increment set on CrossColumnGenerator is taken over once; clearing
                    // IsIncremental keeps it from being applied again.
                    if (CrossColumnGenerator.KeepIncrement != null && CrossColumnGenerator.IsIncremental == true)
                    {
                        Increment = (L)CrossColumnGenerator.KeepIncrement;
                        CrossColumnGenerator.IsIncremental = false;
                    }
					prevValue = Add(prevValue, Increment);
					// Example of the rising case: Start 1, Max 3, Increment 1 gives 1, 2, 3. The
					// next value, 4, is greater than 3 and crosses; with Loop set the sequence
					// goes on 1, 2, 3.
					newWillOverflow = willOverflow ? CompareTo(prevValue, MaxValue) >= 0 : CompareTo(prevValue, MaxValue) > 0;
				}
				catch (OverflowException)
				{
					// past the type's range is past MaxValue: the value starts again or the values stop
					newWillOverflow = !willOverflow;
					if (Loop)
					{
						prevValue = StartValue;
					}
				}
				catch (ArgumentOutOfRangeException)
				{
					// Running outside the type's range, for example past the last date, is treated
					// the same way as the overflow above.
					newWillOverflow = !willOverflow;
					if (Loop)
					{
						prevValue = StartValue;
					}
				}
				if (newWillOverflow != willOverflow)
				{
					if (Loop)
					{
						if (CompareTo(prevValue, MaxValue) > 0 != willOverflow)
						{ // the generator didn't overflow in a corner case of len(x,x+increment)= 0
							prevValue = StartValue;
						}						
					}
					else
					{
						// Example: Start 1, Max 1, without Loop, gives the single value 1 and
						// stops right away.
						if (CompareTo(StartValue, MaxValue) == 0 && newWillOverflow) // increments are not loopy and we have 1,1 as minmax
						{
							valuesCount = i + 1; // we need 1 value source in values
							break; // and stop
						}

						// The value just written is the last one. The next pass writes one more
						// entry past valuesCount and then breaks, and that entry is not counted.
						valuesCount = i+1;
						doneAllWithoutLoop = true; // a corner case where the loop is not set and the generator has just hit the boundry
					}
				}

			}
			// generatedCount moves by the whole batch size even when fewer values were returned.
			generatedCount += outValue;
			ActualCount += valuesCount;
			return valuesCount;
		}

		protected abstract T Add(T a,L b);
		protected abstract int CompareTo(T a, T b);

		private void reset()
		{
			if (ResetValues)
			{
				prevValue = StartValue;
			}
			generatedCount = 0;
			realCount = count;
		}
        public override string ToString()
        {
            return "Incremental";
        }
}
}
