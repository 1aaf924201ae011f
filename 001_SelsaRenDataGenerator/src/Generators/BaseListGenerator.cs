/*
 * Produces column values from a list the user enters. Values and ValuesWeight are parallel lists,
 * and Weight uses DefaultWeight for any position past the end of ValuesWeight. NestedValues and
 * SerializableValues carry the list to and from text through Format and Parse; subclasses override
 * Parse for types Convert.ChangeType cannot build. GetGeneratedDataWithoutNulls resets the
 * position and the random source, then gives FillValues and Reset to a CachedEnumerator.
 * FillValues either walks the list in order, wrapping round when Loop is set, or makes weighted
 * random picks when Shuffle is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.Enumerators;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Values from a list the user enters. In the list's order (again from the start when Loop is set), or,
    /// with Shuffle, picked at random with the values' weights (DefaultWeight where none is given).
    /// </summary>
    [Serializable]
    public class BaseListGenerator<T> : BaseGenerator, IListGenerator
    {
        private List<T> m_values = new List<T>();
        private bool m_loop = true;
        private bool m_shuffle;
        /// <summary>
        /// Not serialized; Reset makes a new one before any values are generated.
        /// </summary>
        [NonSerialized]
        private Random m_random;
        /// <summary>
        /// Position in the list for the in-order walk, and the count of values given since Reset.
        /// </summary>
        private int m_generated;

        public BaseListGenerator()
        {
            ValuesWeight = new List<double>();
            DefaultWeight = 1;
            NestedDelimiter = ',';
            NestedFilePath = new Dictionary<int, string>();
        }

        public List<T> Values
        {
            get { return m_values; }
            // Raises PropertyChanged on every assignment, even of the same list.
            set
            {
                m_values = value;
                RaisePropertyChanged("Values");
            }
        }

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

        /// <summary>
        /// Weight of each value, in the order of Values
        /// </summary>
        public List<double> ValuesWeight { get; set; }

        public double DefaultWeight { get; set; }

        /// <summary>
        /// The values as (texts, their weights, position in the list)
        /// </summary>
        [XmlIgnore]
        public List<Tuple<List<string>, List<int>, int>> NestedValues
        {
            // Each value becomes a one-text entry. Its weight is truncated to int, so 2.7 shows as
            // 2.
            get
            {
                return m_values.Select((v, i) => Tuple.Create(new List<string> { Format(v) },
                    new List<int> { (int)Weight(i) }, i)).ToList();
            }
            set
            {
                // Each text takes the weight at its own position in Item2, or DefaultWeight. For
                // example, (["a","b"], [3], 0) gives weights [3, DefaultWeight]. Item3 is ignored.
                ValuesWeight = value.SelectMany(t => t.Item1.Select((s, k) => k < t.Item2.Count ? t.Item2[k] : DefaultWeight)).ToList();
                Values = value.SelectMany(t => t.Item1).Select(s => Parse(s)).ToList();
            }
        }

        public string FilePath { get; set; }

        [XmlIgnore]
        public Dictionary<int, string> NestedFilePath { get; set; }

        public int NestedColumnIndex { get; set; }

        public char NestedDelimiter { get; set; }

        public int ColumnIndex { get; set; }

        /// <summary>
        /// The setter flattens and parses the texts but leaves ValuesWeight as it is.
        /// </summary>
        public List<List<string>> SerializableValues
        {
            get { return NestedValues.Select(t => t.Item1).ToList(); }
            set { Values = value.SelectMany(v => v).Select(s => Parse(s)).ToList(); }
        }

        public List<List<int>> SerializableNestedWeight { get; set; }

        public List<int> SerializableItemWeight { get; set; }

        [XmlIgnore]
        public List<int> SerializableWeights { get; set; }

        public List<string> SerializableNestedFilepaths { get; set; }

        private double Weight(int i)
        {
            return i < ValuesWeight.Count ? ValuesWeight[i] : DefaultWeight;
        }

        /// <summary>
        /// byte[] becomes hex with no dashes, so {0x0A, 0xFF} gives "0AFF". Other values use the
        /// invariant culture.
        /// </summary>
        private static string Format(T v)
        {
            object o = v;
            if (o is byte[])
                return BitConverter.ToString((byte[])o).Replace("-", "");
            if (o is XmlDocument)
                return ((XmlDocument)o).OuterXml;
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A value of the list's type from its text
        /// </summary>
        protected virtual T Parse(string text)
        {
            // Unwraps Nullable<T>, so int? parses as int.
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Guid, SqlDecimal, TimeSpan and DateTimeOffset have their own Parse methods, because
            // Convert.ChangeType cannot produce them from a string.
            if (type == typeof(Guid))
                return (T)(object)new Guid(text);
            if (type == typeof(SqlDecimal))
                return (T)(object)SqlDecimal.Parse(text);
            if (type == typeof(TimeSpan))
                return (T)(object)TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(DateTimeOffset))
                return (T)(object)DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            // For object (sql_variant) the text itself is the value.
            if (type == typeof(object))
                return (T)(object)text;
            // The invariant culture makes "1.5" read the same under every locale.
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        public void AddElement(object element)
        {
            // A string is parsed unless T is string, and anything else is cast. No weight is
            // added, so the new value gets DefaultWeight unless ValuesWeight already has an entry
            // at that position.
            Values.Add(element is string && typeof(T) != typeof(string) ? Parse((string)element) : (T)element);
            RaisePropertyChanged("Values");
        }

        public void DelElement(int idx)
        {
            Values.RemoveAt(idx);
            // Removes the matching weight so later values keep their own weights.
            if (idx < ValuesWeight.Count)
                ValuesWeight.RemoveAt(idx);
            RaisePropertyChanged("Values");
        }

        public void ClearValues()
        {
            Values = new List<T>();
            ValuesWeight.Clear();
        }

        /// <summary>
        /// The list itself
        /// </summary>
        public IEnumerator GetListData()
        {
            // The raw list, with no Count, Loop or Shuffle applied.
            return Values.GetEnumerator();
        }

        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            Reset();
            return new CachedEnumerator<T>(FillValues, Reset);
        }

        private void Reset()
        {
            m_generated = 0;
            // The same seed repeats the same shuffled picks on each reset; RandomizeByTimeStamp
            // takes the tick count instead.
            m_random = new Random(RandomizeByTimeStamp ? Timestamp : seed);
        }

        private int FillValues(T[] values)
        {
            // With 3 values and count 10, Loop gives 10 and no Loop gives 3. An empty list gives
            // 0, so the modulo below is never reached.
            int total = m_values.Count == 0 ? 0 : m_loop ? count : Math.Min(count, m_values.Count);
            int n = Math.Max(0, Math.Min(values.Length, total - m_generated));
            // Computed again for each batch, because Values and weights can change between runs.
            double sum = Enumerable.Range(0, m_values.Count).Sum(Weight);
            for (int i = 0; i < n; i++)
                values[i] = m_shuffle ? m_values[Pick(sum)] : m_values[(m_generated + i) % m_values.Count];
            m_generated += n;
            ActualCount += n;
            return n;
        }

        /// <summary>
        /// Walks the weights until the random point passes one. With weights [1,3] the sum is 4; at
        /// = 2.5 minus 1 is 1.5, minus 3 is -1.5, so index 1 is chosen.
        /// </summary>
        private int Pick(double sum)
        {
            double at = m_random.NextDouble() * sum;
            for (int i = 0; i < m_values.Count; i++)
            {
                at -= Weight(i);
                if (at < 0)
                    return i;
            }
            // Reached when at never drops below zero, as when all weights are 0: 0 - 0 stays 0,
            // and the last value is picked.
            return m_values.Count - 1;
        }

        public override string ToString()
        {
            return "List";
        }
    }

    [Serializable]
    public class BigIntListGenerator : BaseListGenerator<long>
    {
    }

    [Serializable]
    public class BitListGenerator : BaseListGenerator<bool>
    {
    }

    [Serializable]
    public class DateTimeListGenerator : BaseListGenerator<DateTime>
    {
    }

    [Serializable]
    public class DateTimeOffsetListGenerator : BaseListGenerator<DateTimeOffset>
    {
    }

    [Serializable]
    public class DecimalListGenerator : BaseListGenerator<SqlDecimal>
    {
    }

    [Serializable]
    public class FloatListGenerator : BaseListGenerator<double>
    {
    }

    [Serializable]
    public class GeographyListGenerator : BaseListGenerator<Microsoft.SqlServer.Types.SqlGeography>
    {
        /// <summary>
        /// Geography, geometry and hierarchyid text goes through each type's own Parse.
        /// </summary>
        protected override Microsoft.SqlServer.Types.SqlGeography Parse(string text)
        {
            return Microsoft.SqlServer.Types.SqlGeography.Parse(text);
        }
    }

    [Serializable]
    public class GeometryListGenerator : BaseListGenerator<Microsoft.SqlServer.Types.SqlGeometry>
    {
        protected override Microsoft.SqlServer.Types.SqlGeometry Parse(string text)
        {
            return Microsoft.SqlServer.Types.SqlGeometry.Parse(text);
        }
    }

    [Serializable]
    public class HierarchyIdListGenerator : BaseListGenerator<Microsoft.SqlServer.Types.SqlHierarchyId>
    {
        protected override Microsoft.SqlServer.Types.SqlHierarchyId Parse(string text)
        {
            return Microsoft.SqlServer.Types.SqlHierarchyId.Parse(text);
        }
    }

    [Serializable]
    public class ImageListGenerator : BaseListGenerator<byte[]>
    {
        protected override byte[] Parse(string text)
        {
            // Goes through VarBinaryCSVGenerator.FromHex, since Convert.ChangeType has no
            // conversion from string to byte[].
            return VarBinaryCSVGenerator.FromHex(text);
        }
    }

    [Serializable]
    public class IntListGenerator : BaseListGenerator<int>
    {
    }

    [Serializable]
    public class MoneyListGenerator : BaseListGenerator<double>
    {
    }

    [Serializable]
    public class RealListGenerator : BaseListGenerator<float>
    {
    }

    [Serializable]
    public class SmallIntListGenerator : BaseListGenerator<short>
    {
    }

    [Serializable]
    public class SmallMoneyListGenerator : BaseListGenerator<float>
    {
    }

    /// <summary>
    /// Parse keeps each entered text as a string value.
    /// </summary>
    [Serializable]
    public class SqlVariantListGenerator : BaseListGenerator<object>
    {
    }

    [Serializable]
    public class TimeListGenerator : BaseListGenerator<TimeSpan>
    {
    }

    [Serializable]
    public class TinyIntListGenerator : BaseListGenerator<byte>
    {
    }

    [Serializable]
    public class UniqueIdentifierListGenerator : BaseListGenerator<Guid>
    {
    }

    [Serializable]
    public class VarBinaryListGenerator : BaseListGenerator<byte[]>
    {
        protected override byte[] Parse(string text)
        {
            return VarBinaryCSVGenerator.FromHex(text);
        }
    }

    [Serializable]
    public class VarCharListGenerator : BaseListGenerator<string>
    {
    }

    [Serializable]
    public class XmlListGenerator : BaseListGenerator<XmlDocument>
    {
        protected override XmlDocument Parse(string text)
        {
            var document = new XmlDocument();
            // LoadXml throws if the text is not well-formed XML.
            document.LoadXml(text);
            return document;
        }
    }
}
