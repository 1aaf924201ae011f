/*
 * Builds one string per row by joining, with single spaces, a value from each source generator, or
 * from a default generator where the source slot is null. The owner subscribes to each source's
 * OnGeneration event, then to the value events of the NullableEnumerator that the source hands
 * over. Each value the source enumerator produces is recorded in m_data so CompositeEnumerator can
 * read it back by position. The row count is the smallest count reported by the sources that have
 * generated. Results are cut to MaxLength.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelsaRen.DataGenerator.Generators.DataSource.Composite
{
    [Serializable]
    public class BaseCompositeGenerator : BaseGenerator
    {
        /// <summary>
        /// The default of Int32.MaxValue means results are never truncated.
        /// </summary>
        public int MaxLength { get; set; } = Int32.MaxValue;

        /// <summary>
        /// Number of rows the composite yields: the minimum of m_sourcesCount, where Int32.MaxValue
        /// marks a source that has not generated yet.
        /// </summary>
        int m_count = Int32.MaxValue;
        /// <summary>
        /// m_sourcesData, m_sourcesCount, m_defaultsData and m_data are parallel to Sources and are
        /// indexed the same way.
        /// </summary>
        List<IEnumerator> m_sourcesData = new List<IEnumerator>();
        List<int> m_sourcesCount = new List<int>();
        List<IEnumerator> m_defaultsData = new List<IEnumerator>();
        private List<List<object>> m_data = new List<List<object>>();

        private List<BaseGenerator> m_sources;
        public List<BaseGenerator> Sources
        {
            get { return m_sources; }
            set
            {
                // The comparison is by reference: assigning the same list instance again after
                // changing its contents does nothing. A new value must not be null, because its
                // Count is read without a check.
                if (m_sources != value)
                {
                    if (m_sources != null)
                    {
                        bool[] dataChanged = new bool[m_sources.Count];
                        for (int i = 0; i < m_sources.Count; i++)
                        {
                            // Example: old sources [A, B, C] and new [A, D] reset index 1 (a
                            // different object) and index 2 (beyond the new list), while A keeps
                            // its recorded data.
                            dataChanged[i] = i >= value.Count || !ReferenceEquals(m_sources[i], value[i]);
                            if (m_sources[i] != null)
                            {
                                // Every old source is unsubscribed before the new list is
                                // subscribed at the end, so an unchanged source is not subscribed
                                // twice.
                                m_sources[i].OnGeneration -= SrcOnGeneration;
                            }
                            if (dataChanged[i])
                            {
                                m_sourcesData[i] = null;
                                m_data[i].Clear();
                                m_sourcesCount[i] = Int32.MaxValue;
                            }
                        }
                    }
                    // one entry a source: new sources start empty, those gone are dropped
                    while (m_sourcesData.Count < value.Count)
                    {
                        m_sourcesData.Add(null);
                        m_data.Add(new List<object>());
                        m_sourcesCount.Add(Int32.MaxValue);
                    }
                    if (m_sourcesData.Count > value.Count)
                    {
                        m_sourcesData.RemoveRange(value.Count, m_sourcesData.Count - value.Count);
                        m_data.RemoveRange(value.Count, m_data.Count - value.Count);
                        m_sourcesCount.RemoveRange(value.Count, m_sourcesCount.Count - value.Count);
                    }
                    m_sources = value;
                    foreach (var source in m_sources)
                    {
                        if (source != null)
                        {
                            source.OnGeneration += SrcOnGeneration;
                        }
                    }

                    // Reset to Int32.MaxValue even though unchanged sources keep their counts,
                    // until a source generates again.
                    m_count = Int32.MaxValue;
                }
            }
        }

        void SrcOnGeneration(object sender, GenerationEventArgs e)
        {
            var srcGen = sender as BaseGenerator;
            // A sender that is not in Sources is ignored.
            int index = m_sources.IndexOf(srcGen);
            if (index >= 0)
            {
                NullableEnumerator nEnum = null;
                if ((nEnum = m_sourcesData[index] as NullableEnumerator) != null)
                {
                    // Unsubscribes the previous enumerator so values from an earlier run stop
                    // being appended to this slot.
                    nEnum.OnGeneration -= ValueOnGeneration;
                }
                m_sourcesData[index] = e.Data;
                m_data[index].Clear();
                if ((nEnum = e.Data as NullableEnumerator) == null)
                {
                    // Only a NullableEnumerator raises the value events this class records, so any
                    // other data type is rejected.
                    throw new NotSupportedException();
                }
                nEnum.OnGeneration += ValueOnGeneration;
                m_sourcesCount[index] = e.Count;
                // Example: counts [100, Int32.MaxValue, 80] give m_count 80.
                m_count = m_sourcesCount.Min();
            }
        }
        void ValueOnGeneration(object sender, GenerationValueEventArgs e)
        {
            var enumb = sender as IEnumerator;
            // The enumerator is found by its position in m_sourcesData, so the value goes into the
            // matching m_data slot.
            int index = m_sourcesData.IndexOf(enumb);
            m_data[index].Add(e.Data);
        }

        /// <summary>
        /// Aligned with Sources by index; an entry is used only where the source at that index is
        /// null.
        /// </summary>
        public List<BaseGenerator> Defaults { get; set; }

        public class CompositeEnumerator : IEnumerator
        {
            BaseCompositeGenerator owner;
            int position = -1;
            string cacheObject = null;

            public CompositeEnumerator(BaseCompositeGenerator _owner)
            {
                this.owner = _owner;

                // At least one source must already have generated through SrcOnGeneration, or
                // construction fails.
                if (owner.m_sourcesData.FirstOrDefault(s => s!=null) == null)
                {
                    throw new ArgumentException("Source data is absent in CompositeGenerator");
                }

                // Resized only when the count differs; entries for null sources are overwritten
                // below in any case.
                if (owner.m_defaultsData.Count != owner.Sources.Count)
                {
                    owner.m_defaultsData.Clear();
                    foreach (var _ in owner.Sources)
                    {
                        owner.m_defaultsData.Add(null);
                    }
                }

                for (int i = 0; i < owner.Sources.Count; i++)
                {
                    if (owner.Sources[i] == null)
                    {
                        if (owner.Defaults == null ||
                            owner.Defaults.Count != owner.Sources.Count ||
                            owner.Defaults[i] == null)
                        {
                            throw new ArgumentException(
                                "Neither source generator nor default generator. Need at least one for correct generation.");
                        }
                    }
                    if (owner.Sources[i] == null)
                    {
                        // The default generator is asked for m_count values, so sources should
                        // have generated before this enumerator is built.
                        owner.m_defaultsData[i] = owner.Defaults[i].GetGeneratedData(owner.m_count);
                    }
                }
            }

            public bool MoveNext()
            {
                cacheObject = null;
                bool result = true;
                for (int i = 0; i < owner.Sources.Count; i++)
                {
                    if (owner.Sources[i] == null)
                    {
                        // Default enumerators advance in step with the row position.
                        result &= owner.m_defaultsData[i].MoveNext();
                    }
                }
                position++;
                // Stops at m_count even if the default enumerators could go on.
                if (position >= owner.m_count)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            public void Reset()
            {
                // Rewinds the position and the defaults but keeps the values recorded in m_data,
                // so the same source values are read again.
                this.cacheObject = null;
                position = -1;

                for (int i = 0; i < owner.Sources.Count; i++)
                {
                    if (owner.Sources[i] == null)
                    {
                        owner.m_defaultsData[i].Reset();
                    }
                }
            }

            public object Current
            {
                get
                {
                    try
                    {
                        // Repeated reads of Current between MoveNext calls reuse the cached
                        // string.
                        if (cacheObject == null)
                        {
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; i < owner.Sources.Count; i++)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append(" ");
                                }
                                if (owner.Sources[i] == null)
                                {
                                    sb.Append(owner.m_defaultsData[i].Current);
                                }
                                else
                                {
                                    // The value at this position must already be recorded; m_data
                                    // is filled only by ValueOnGeneration, as the source's
                                    // enumerator produces values.
                                    sb.Append(owner.m_data[i][position]);
                                }

                                // Stops appending parts once the limit is passed, so later sources
                                // are not read.
                                if (sb.Length > owner.MaxLength)
                                {
                                    break;
                                }
                            }
                            if (sb.Length > owner.MaxLength)
                            {
                                // Example: "John" and "Smith" with MaxLength 6 build "John Smith"
                                // (10 characters), which is cut to "John S".
                                sb.Remove(owner.MaxLength, sb.Length - owner.MaxLength);
                            }
                            cacheObject = sb.ToString();
                        }
                        return cacheObject;
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new CompositeEnumerator on each call; the constructor throws ArgumentException
        /// when no source data or default generator is available.
        /// </summary>
        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            return new CompositeEnumerator(this);
        }
    }
}
