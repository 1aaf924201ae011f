/*
 * Defines incremental generators for date, time and bigint columns, each setting a default start,
 * maximum and increment in its constructor and supplying the Add and CompareTo operations used by
 * its base class. Where Increment is hidden from XML, it is stored as text through IncrementValue;
 * the time generator does the same for its start and end values through StartTimeValue and
 * EndTimeValue. Text is written with TimeSpan's default string form and read back with
 * TimeSpan.TryParse.
 */
using System;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class DateIncrementalGenerator : BaseIncrementalGenerator<DateTime, TimeSpan, string>
    {
        public DateIncrementalGenerator()
        {
            StartValue = new DateTime(1957, 1, 1);
            // The default upper bound is the moment of construction, so it differs from one
            // instance to the next.
            MaxValue = DateTime.Now;
            // Default step of one day.
            Increment = new TimeSpan(1, 0, 0, 0);
        }

        protected override DateTime Add(DateTime a, TimeSpan b)
        {
            return a + b;
        }

        protected override int CompareTo(DateTime a, DateTime b)
        {
            return a.CompareTo(b);
        }

        /// <summary>
        /// Hidden from XML serialization; IncrementValue stores it as text instead.
        /// </summary>
        [XmlIgnore]
        public override TimeSpan Increment
        {
            get
            {
                return base.Increment;
            }
            set
            {
                base.Increment = value;
            }
        }

        public override string IncrementValue
        {
            get
            {
                // TimeSpan's default format gives, for example, "1.00:00:00" for one day, which
                // TryParse reads back.
                return this.Increment.ToString();
            }
            set
            {
                if (value != null)
                {
                    TimeSpan val;
                    // The TryParse result is not checked, so text that does not parse leaves val
                    // at TimeSpan.Zero and zero becomes the increment; null leaves Increment
                    // unchanged.
                    TimeSpan.TryParse(value, out val);
                    Increment = val;
                }
            }
        }
    }

    [Serializable]
    public class DateTime2IncrementalGenerator : BaseIncrementalGenerator<DateTime, TimeSpan, DateTime>
    {
        public DateTime2IncrementalGenerator()
        {
            StartValue = new DateTime(1957, 1, 1);
            MaxValue = DateTime.Now;
            // Default step of one hour.
            Increment = new TimeSpan(0, 1, 0, 0);
        }

        protected override DateTime Add(DateTime a, TimeSpan b)
        {
            return a + b;
        }

        protected override int CompareTo(DateTime a, DateTime b)
        {
            return a.CompareTo(b);
        }
    }

    [Serializable]
    public class TimeIncrementalGenerator : BaseIncrementalGenerator<TimeSpan, TimeSpan, TimeSpan>
    {
        public TimeIncrementalGenerator()
        {
            StartValue = new TimeSpan(0, 0, 0);
            // Defaults cover one day, from midnight to its last whole second.
            MaxValue = new TimeSpan(23, 59, 59);
            Increment = new TimeSpan(0, 1, 0, 0);
        }

        protected override TimeSpan Add(TimeSpan a, TimeSpan b)
        {
            return a + b;
        }

        protected override int CompareTo(TimeSpan a, TimeSpan b)
        {
            return a.CompareTo(b);
        }

        [XmlIgnore]
        public override TimeSpan Increment
        {
            get
            {
                return base.Increment;
            }
            set
            {
                base.Increment = value;
            }
        }

        public override string IncrementValue
        {
            get
            {
                return this.Increment.ToString();
            }
            set
            {
                if (value != null)
                {
                    TimeSpan val;
                    TimeSpan.TryParse(value, out val);
                    Increment = val;
                }
            }
        }

        public override string StartTimeValue
        {
            get
            {
                return this.StartValue.ToString();
            }

            set
            {
                if (value != null)
                {
                    TimeSpan val;
                    // As with IncrementValue, text that does not parse sets StartValue to
                    // TimeSpan.Zero.
                    TimeSpan.TryParse(value, out val);
                    StartValue = val;
                }
            }
        }

        public override string EndTimeValue
        {
            get
            {
                return this.MaxValue.ToString();
            }

            set
            {
                if (value != null)
                {
                    TimeSpan val;
                    // Text that does not parse sets MaxValue to TimeSpan.Zero; null leaves it
                    // unchanged.
                    TimeSpan.TryParse(value, out val);
                    MaxValue = val;
                }
            }
        }
    }

    /// <summary>
    /// Counts from 0 by 1 by default; only Add is supplied here, because comparison comes from the
    /// BaseIncrementalCompartibleGenerator base.
    /// </summary>
    [Serializable]
    public class BigIntIncrementalGenerator : BaseIncrementalCompartibleGenerator<long>
    {
        public BigIntIncrementalGenerator()
        {
            StartValue = 0L;
            MaxValue = 100000000000000000L;
            Increment = 1L;
        }

        protected override long Add(long a, long b)
        {
            return a + b;
        }
    }
}
