using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Root of all generators: count, seed, uniqueness and the share of NULLs a column's values get
    /// </summary>
    [Serializable]
    public abstract partial class BaseGenerator : IGenerator
    {
        protected int count = 100;
        protected int seed;
        protected bool unique;
        protected bool randomizeByTimeStamp;
        private int m_nulls;
        private bool m_nullsEnabled;
        private bool m_dbNullsEnabled;
        private bool m_dbUnique;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event EventHandler<GenerationEventArgs> OnGeneration;

        public virtual int Count
        {
            get { return count; }
            set
            {
                if (count != value)
                {
                    count = value;
                    RaisePropertyChanged("Count");
                }
            }
        }

        public virtual int Seed
        {
            get { return seed; }
            set
            {
                if (seed != value)
                {
                    seed = value;
                    RaisePropertyChanged("Seed");
                }
            }
        }

        public virtual bool Unique
        {
            get { return unique; }
            set
            {
                if (unique != value)
                {
                    unique = value;
                    RaisePropertyChanged("Unique");
                }
            }
        }

        /// <summary>
        /// Percentage of NULLs among the values when NullsEnabled
        /// </summary>
        public int Nulls
        {
            get { return m_nulls; }
            set
            {
                if (m_nulls != value)
                {
                    m_nulls = value;
                    RaisePropertyChanged("Nulls");
                }
            }
        }

        public bool NullsEnabled
        {
            get { return m_nullsEnabled; }
            set
            {
                if (m_nullsEnabled != value)
                {
                    m_nullsEnabled = value;
                    RaisePropertyChanged("NullsEnabled");
                }
            }
        }

        /// <summary>
        /// Whether the column allows NULL
        /// </summary>
        public bool DbNullsEnabled
        {
            get { return m_dbNullsEnabled; }
            set { m_dbNullsEnabled = value; }
        }

        /// <summary>
        /// Whether the database wants the column's values unique (primary key, unique constraint)
        /// </summary>
        public bool DbUnique
        {
            get { return m_dbUnique; }
            set { m_dbUnique = value; }
        }

        public bool RandomizeByTimeStamp
        {
            get { return randomizeByTimeStamp; }
            set
            {
                if (randomizeByTimeStamp != value)
                {
                    randomizeByTimeStamp = value;
                    RaisePropertyChanged("RandomizeByTimeStamp");
                }
            }
        }

        /// <summary>
        /// Values generated since the generation started
        /// </summary>
        public int ActualCount { get; set; }

        [NonSerialized]
        private Column m_selectedColumn;

        /// <summary>
        /// The column the values go to (not part of a copy of the generator)
        /// </summary>
        [XmlIgnore]
        public Column SelectedColumn
        {
            get { return m_selectedColumn; }
            set { m_selectedColumn = value; }
        }

        /// <summary>
        /// Length of the column the values go to
        /// </summary>
        public int ColumnLength { get; set; }

        /// <summary>
        /// sys.types.system_type_id of the column the values go to
        /// </summary>
        [XmlIgnore]
        public int OwnerTypeId
        {
            get { return SelectedColumn != null && SelectedColumn.BaseColumn != null ? SelectedColumn.BaseColumn.SystemTypeId : 0; }
        }

        /// <summary>
        /// A seed that changes with the time
        /// </summary>
        protected int Timestamp
        {
            get { return Environment.TickCount; }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// i values (Count when -1), NULL in place of Nulls percent of them when NullsEnabled
        /// </summary>
        public virtual IEnumerator GetGeneratedData(int i = -1)
        {
            int saved = count;
            if (i >= 0)
                count = i;
            IEnumerator data;
            try
            {
                ActualCount = 0;
                data = GetGeneratedDataWithoutNulls();
            }
            finally
            {
                count = saved;
            }
            if (NullsEnabled && Nulls > 0)
                data = new NullableEnumerator(data, Nulls, RandomizeByTimeStamp ? Timestamp : seed);
            OnGeneration?.Invoke(this, new GenerationEventArgs(data, i >= 0 ? i : count));
            return data;
        }

        public abstract IEnumerator GetGeneratedDataWithoutNulls();

        /// <summary>
        /// Takes the table's settings: row count, NULLs where the column allows them, uniqueness
        /// </summary>
        public virtual void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique)
        {
            generator.Count = table.CountRows;
            generator.DbNullsEnabled = isNullable;
            generator.DbUnique = isDbUnique;
            generator.NullsEnabled = isNullable && table.AllowNull;
            generator.Nulls = table.PercentageOfNull;
            generator.Unique = isDbUnique || table.Unique;
        }

        public void SaveAsUserDefined(string name, string type, bool share, List<string> shareDestinations)
        {
            new UserDefinedHelper().Save(this, name, type, share, shareDestinations);
        }

        public virtual void RunBeforeGeneration(IConnection connection)
        {
        }

        public virtual void RunAfterGeneration()
        {
        }
    }

    /// <summary>
    /// Values of another enumerator, with NULL (DBNull) in place of a share of them
    /// </summary>
    public class NullableEnumerator : IEnumerator
    {
        private readonly IEnumerator m_data;
        private readonly int m_nulls;
        private readonly int m_seed;
        private Random m_random;
        private object m_current;

        public NullableEnumerator(IEnumerator data, int nullsPercent, int seed)
        {
            m_data = data;
            m_nulls = nullsPercent;
            m_seed = seed;
            m_random = new Random(seed);
        }

        public event EventHandler<GenerationValueEventArgs> OnGeneration;

        public object Current
        {
            get { return m_current; }
        }

        public bool MoveNext()
        {
            if (!m_data.MoveNext())
                return false;
            m_current = m_random.Next(100) < m_nulls ? DBNull.Value : m_data.Current;
            OnGeneration?.Invoke(this, new GenerationValueEventArgs(m_current));
            return true;
        }

        public void Reset()
        {
            m_data.Reset();
            m_random = new Random(m_seed);
        }
    }

    /// <summary>
    /// Random values
    /// </summary>
    [Serializable]
    public abstract class BaseRandomGenerator : BaseGenerator, IRandomGenerator
    {
        public BaseRandomGenerator()
        {
            RandomizeSeed();
        }

        public void RandomizeSeed()
        {
            Seed = new Random().Next();
        }

        public override string ToString()
        {
            return "Random";
        }
    }

    /// <summary>
    /// Random values made in batches by FillValuesLocal; check holds the values given so far when Unique
    /// </summary>
    [Serializable]
    public abstract class BaseCachedRandomGenerator<T> : BaseRandomGenerator
    {
        [NonSerialized]
        protected Random randomGenerator;

        [NonSerialized]
        protected HashSet<T> check = new HashSet<T>();

        /// <summary>
        /// How many values the generation gives; a subclass lowers it when its range holds fewer unique values
        /// </summary>
        protected int realCount;

        private int m_generated;

        /// <summary>
        /// Fills up to cnt values; returns how many it filled
        /// </summary>
        protected abstract int FillValuesLocal(T[] values, int cnt);

        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            Reset();
            return new Enumerators.CachedEnumerator<T>(FillValues, Reset);
        }

        private int FillValues(T[] values)
        {
            int wanted = Math.Min(values.Length, realCount - m_generated);
            if (wanted <= 0)
                return 0;
            int filled = FillValuesLocal(values, wanted);
            m_generated += filled;
            ActualCount += filled;
            return filled;
        }

        protected virtual void Reset()
        {
            randomGenerator = new Random(RandomizeByTimeStamp ? Timestamp : seed);
            ResetUniqueHash();
            realCount = count;
            m_generated = 0;
        }

        public virtual void ResetUniqueHash()
        {
            check = new HashSet<T>();
        }
    }
}
