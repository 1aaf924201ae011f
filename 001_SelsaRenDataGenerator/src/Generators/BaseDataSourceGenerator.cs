using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Enumerators;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Values taken from a source (a file, a table, a script ...): FillSrcValues reads the source,
    /// GetValue turns one source item into a value. At the end of the source it starts again when Loop is set.
    /// </summary>
    [Serializable]
    public abstract class BaseDataSourceGenerator<T, TSource> : BaseGenerator
    {
        [NonSerialized]
        protected TSource[] srcValues;

        protected bool m_loop = true;
        protected bool m_shuffle;
        protected int m_realCount;
        protected int m_generatedCount;
        private int m_srcIndex;

        [NonSerialized]
        private HashSet<T> m_given;

        public bool Loop
        {
            get { return m_loop; }
            set
            {
                if (m_loop != value)
                {
                    m_loop = value;
                    RaisePropertyChanged("Loop");
                }
            }
        }

        public bool Shuffle
        {
            get { return m_shuffle; }
            set
            {
                if (m_shuffle != value)
                {
                    m_shuffle = value;
                    RaisePropertyChanged("Shuffle");
                }
            }
        }

        protected abstract T GetValue(TSource item);

        protected abstract void FillSrcValues();

        /// <summary>
        /// The source's items, in a random order when Shuffle is set
        /// </summary>
        protected TSource[] ProcessShuffle(IEnumerable<TSource> items)
        {
            TSource[] result = items.ToArray();
            if (m_shuffle)
                StaticValues.ShuffleArray(ref result, RandomizeByTimeStamp ? Timestamp : seed, result.Length);
            return result;
        }

        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            Reset();
            return new CachedEnumerator<T>(FillValues, Reset);
        }

        private void Reset()
        {
            m_generatedCount = 0;
            m_srcIndex = 0;
            m_given = new HashSet<T>();
            FillSrcValues();
            int available = srcValues == null ? 0 : srcValues.Length;
            m_realCount = m_loop && !unique && available > 0 ? count : Math.Min(count, available);
        }

        /// <summary>
        /// The next values of the source; when Unique, each value once and the source read only once
        /// </summary>
        private int FillValues(T[] values)
        {
            int n = 0;
            while (n < values.Length && m_generatedCount + n < m_realCount && (!unique || m_srcIndex < srcValues.Length))
            {
                T value = GetValue(srcValues[m_srcIndex++ % srcValues.Length]);
                if (!unique || m_given.Add(value))
                    values[n++] = value;
            }
            m_generatedCount += n;
            ActualCount += n;
            return n;
        }
    }
}
