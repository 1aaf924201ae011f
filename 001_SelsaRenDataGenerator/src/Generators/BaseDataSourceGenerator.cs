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
            FillSrcValues();
            int available = srcValues == null ? 0 : srcValues.Length;
            m_realCount = m_loop && available > 0 ? count : Math.Min(count, available);
        }

        private int FillValues(T[] values)
        {
            int n = Math.Min(values.Length, m_realCount - m_generatedCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(srcValues[(m_generatedCount + i) % srcValues.Length]);
            m_generatedCount += Math.Max(n, 0);
            ActualCount += Math.Max(n, 0);
            return Math.Max(n, 0);
        }
    }
}
