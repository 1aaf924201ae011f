/*
 * Groups ForeignKeyGenerator columns so that settings apply to all of them together. Setting
 * Count, Shuffle, Loop, NullsEnabled or Nulls stores the value and copies it to every column's
 * TableGenerator. Seed, Unique and DbUnique stay on the group only. Columns added after a setting
 * was applied don't receive it until that property is set again.
 */
using System.Collections.Generic;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.DataSource.ForeignKey
{
    public class ForeignKeyGroup
    {
        public ForeignKeyGroup()
        {
            this.Columns = new List<ForeignKeyGenerator>();
        }

        public List<ForeignKeyGenerator> Columns { get; set; }

        protected bool m_shuffle;
        protected int m_seed;
        protected int m_count;
        protected bool m_nullsEnabled;
        protected int m_nulls;
        protected bool m_unique;
        protected bool m_dbUnique = false;
        /// <summary>
        /// Defaults to true here, but the value reaches the column generators only when Loop is
        /// assigned.
        /// </summary>
        protected bool m_loop = true;
        
        public int Count
        {
            get
            {
                return m_count;
            }
            set
            {
                m_count = value;
                foreach (ForeignKeyGenerator foreignKeyGenerator in Columns)
                {
                    // Each column must have a non-null TableGenerator, or this loop throws.
                    foreignKeyGenerator.TableGenerator.Count = value;
                }
            }
        }

        public bool Shuffle
        {
            get
            {
                return m_shuffle;
            }
            set
            {
                m_shuffle = value;
                foreach (ForeignKeyGenerator foreignKeyGenerator in Columns)
                {
                    foreignKeyGenerator.TableGenerator.Shuffle = value;
                }
            }
        }

        public bool Loop
        {
            get
            {
                return m_loop;
            }
            set
            {
                m_loop = value;
                foreach (ForeignKeyGenerator foreignKeyGenerator in Columns)
                {
                    foreignKeyGenerator.TableGenerator.Loop = value;
                }
            }
        }

        public bool NullsEnabled
        {
            get
            {
                return m_nullsEnabled;
            }
            set
            {
                m_nullsEnabled = value;
                foreach (ForeignKeyGenerator foreignKeyGenerator in Columns)
                {
                    foreignKeyGenerator.TableGenerator.NullsEnabled = value;
                }
            }
        }

        public int Nulls
        {
            get
            {
                return m_nulls;
            }
            set
            {
                m_nulls = value;
                foreach (ForeignKeyGenerator foreignKeyGenerator in Columns)
                {
                    foreignKeyGenerator.TableGenerator.Nulls = value;
                }
            }
        }

        public int Seed
        {
            get
            {
                return m_seed;
            }
            set
            {
                // Unlike the other settings, Seed is not copied to the columns.
                m_seed = value;
            }
        }

        public bool Unique
        {
            get
            {
                return m_unique;
            }
            set
            {
                // Warns only on a change from true to false while DbUnique is set.
                if (m_dbUnique && value == false && m_unique)
                {
                    Log.d("Field has UNIQUE constraints but it were UNCHECKED!", LogLevel.Warning);
                }

                if (m_unique != value)
                {
                    m_unique = value;
                }
            }
        }

        public bool DbUnique
        {
            get
            {
                return m_dbUnique;
            }
            set
            {
                m_dbUnique = value;
                // m_dbUnique is assigned before Unique, so clearing DbUnique also clears Unique
                // without logging the warning.
                this.Unique = value;
            }
        }
    }
}
