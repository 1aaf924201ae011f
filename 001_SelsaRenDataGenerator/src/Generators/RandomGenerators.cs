/*
 * Random value generators for column types and data formats. Each is a
 * BaseCachedRandomGenerator<T> subclass whose FillValuesLocal fills the first cnt slots of values
 * and returns how many it filled. When Unique is on, generators record given values in the shared
 * check set and redraw on collisions. Generators with few possible values override Reset to cap
 * realCount at that number, so the redraw loops can always find a new value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.Types;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Random strings of letters and digits, of Length characters or, with VariableLength, MinLength to MaxLength
    /// </summary>
    [Serializable]
    public class VarCharRandomGenerator : BaseCachedRandomGenerator<string>
    {
        /// <summary>
        /// The 62 characters drawn from: upper case letters, lower case letters and digits.
        /// </summary>
        private const string CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        private int length = 50;
        private int minLength = 1;
        private int maxLength = 50;
        private int maxDbLength = 8000;
        private bool variableLength = true;

        /// <summary>
        /// Characters the column takes; Length and MaxLength follow it
        /// </summary>
        public int MaxDbLength
        {
            get { return maxDbLength; }
            set
            {
                maxDbLength = value;
                // Setting the column length also resets Length and MaxLength to it. Callers
                // wanting a shorter MaxLength must set it afterwards.
                Length = MaxLength = value;
            }
        }

        public int Length
        {
            get { return length; }
            set
            {
                if ((length != value) && (value > maxDbLength))
                    Log.d("MaxLength bigger than Length of the column", LogLevel.Warning, null);
                if (length != value)
                {
                    length = value;
                    RaisePropertyChanged("Length");
                }
            }
        }

        public int MinLength
        {
            get { return minLength; }
            set
            {
                if (minLength != value)
                {
                    minLength = value;
                    RaisePropertyChanged("MinLength");
                }
            }
        }

        public int MaxLength
        {
            get { return maxLength; }
            set
            {
                if (maxLength != value)
                {
                    maxLength = value;
                    RaisePropertyChanged("MaxLength");
                }
            }
        }

        public bool VariableLength
        {
            get { return variableLength; }
            set
            {
                if (variableLength != value)
                {
                    variableLength = value;
                    RaisePropertyChanged("VariableLength");
                }
            }
        }

        /// <summary>
        /// With Unique on, each value gets up to 100 draws. If all of them collide, filling stops
        /// early and the return value is less than cnt.
        /// </summary>
        protected override int FillValuesLocal(string[] values, int cnt)
        {
            int i = 0;
            for (; i < cnt; i++)
            {
                int tries = 0;
                do
                {
                    // The Min keeps the lower bound from exceeding the upper one when MinLength is
                    // above MaxLength. Example: MinLength 1 and MaxLength 50 give sizes 1 to 50.
                    int size = variableLength ? randomGenerator.Next(Math.Min(minLength, maxLength), maxLength + 1) : length;
                    var sb = new StringBuilder(size);
                    for (int j = 0; j < size; j++)
                        sb.Append(CHARACTERS[randomGenerator.Next(CHARACTERS.Length)]);
                    values[i] = sb.ToString();
                } while (Unique && check.Contains(values[i]) && ++tries < 100);
                // A value is added to check only after a successful draw, so the failed value from
                // the hundredth try is never recorded.
                if (Unique)
                {
                    if (tries >= 100)
                        break;
                    check.Add(values[i]);
                }
            }
            return i;
        }
    }

    /// <summary>
    /// Random true/false. With Unique on, the first value is random, the second is its opposite,
    /// and Reset allows no more than two.
    /// </summary>
    [Serializable]
    public class BitRandomGenerator : BaseCachedRandomGenerator<bool>
    {
        protected override int FillValuesLocal(bool[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                // Once check holds a value, the result is false if true has already been given,
                // and true otherwise.
                values[i] = Unique && check.Count > 0 ? !check.Contains(true) : randomGenerator.Next(2) == 1;
                if (Unique)
                    check.Add(values[i]);
            }
            return cnt;
        }

        protected override void Reset()
        {
            base.Reset();
            if (Unique && count > 2)
                realCount = 2;
        }
    }

    [Serializable]
    public class TinyIntRandomGenerator : BaseCachedRandomGenerator<byte>
    {
        private byte minValue = 0;
        private byte maxValue = 255;

        public byte MinValue
        {
            get { return minValue; }
            set
            {
                if (minValue != value)
                {
                    minValue = value;
                    RaisePropertyChanged("MinValue");
                }
            }
        }

        public byte MaxValue
        {
            get { return maxValue; }
            set
            {
                if (maxValue != value)
                {
                    maxValue = value;
                    RaisePropertyChanged("MaxValue");
                }
            }
        }

        protected override int FillValuesLocal(byte[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                // MaxValue + 1 is computed as an int, so the range includes MaxValue. With 255 the
                // call is Next(0, 256).
                values[i] = (byte)randomGenerator.Next(minValue, maxValue + 1);
                if (Unique)
                {
                    // This retries until a free value appears. It only ends because Reset caps the
                    // count at the size of the range.
                    while (check.Contains(values[i]))
                        values[i] = (byte)randomGenerator.Next(minValue, maxValue + 1);
                    check.Add(values[i]);
                }
            }
            return cnt;
        }

        protected override void Reset()
        {
            base.Reset();
            // Example: MinValue 10, MaxValue 20 and a requested count of 50 give realCount 11.
            if (Unique && count > maxValue - minValue + 1)
                realCount = maxValue - minValue + 1;
        }
    }

    [Serializable]
    public class DateTimeOffsetRandomGenerator : BaseCachedRandomGenerator<DateTimeOffset>
    {
        private DateTime minValue = new DateTime(1753, 1, 1);
        /// <summary>
        /// The default upper bound is the last second of the current year, read when the generator
        /// is created.
        /// </summary>
        private DateTime maxValue = new DateTime(DateTime.Now.Year, 12, 31, 23, 59, 59);

        public DateTime MinValue
        {
            get { return minValue; }
            set
            {
                if (minValue != value)
                {
                    minValue = value;
                    RaisePropertyChanged("MinValue");
                }
            }
        }

        public DateTime MaxValue
        {
            get { return maxValue; }
            set
            {
                if (maxValue != value)
                {
                    maxValue = value;
                    RaisePropertyChanged("MaxValue");
                }
            }
        }

        /// <summary>
        /// A moment between MinValue and MaxValue, in a zone between -14:00 and +14:00 in quarter hours
        /// </summary>
        protected override int FillValuesLocal(DateTimeOffset[] values, int cnt)
        {
            // The span is truncated to whole seconds, so the times have no fractions.
            long seconds = (long)(maxValue - minValue).TotalSeconds;
            for (int i = 0; i < cnt; i++)
            {
                do
                {
                    DateTime moment = minValue.AddSeconds((long)(randomGenerator.NextDouble() * seconds));
                    // Next(-56, 57) gives -56 to 56. Multiplied by 15 minutes this yields offsets
                    // from -14:00 to +14:00 in quarter hours.
                    values[i] = new DateTimeOffset(moment, TimeSpan.FromMinutes(15 * randomGenerator.Next(-56, 57)));
                } while (Unique && check.Contains(values[i]));
                if (Unique)
                    check.Add(values[i]);
            }
            return cnt;
        }
    }

    /// <summary>
    /// rowversion values: 8 random bytes
    /// </summary>
    [Serializable]
    public class TimeStampRandomGenerator : BaseCachedRandomGenerator<byte[]>
    {
        /// <summary>
        /// No uniqueness check is made, even with Unique on.
        /// </summary>
        protected override int FillValuesLocal(byte[][] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                values[i] = new byte[8];
                randomGenerator.NextBytes(values[i]);
            }
            return cnt;
        }
    }

    [Serializable]
    public class ImageRandomGenerator : VarBinaryRandomGenerator
    {
    }

    [Serializable]
    public class GeographyRandomGenerator : BaseCachedRandomGenerator<SqlGeography>
    {
        public double MinLatitude { get; set; } = -90;

        public double MaxLatitude { get; set; } = 90;

        public double MinLongitude { get; set; } = -180;

        public double MaxLongitude { get; set; } = 180;

        protected override int FillValuesLocal(SqlGeography[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                double latitude = MinLatitude + randomGenerator.NextDouble() * (MaxLatitude - MinLatitude);
                double longitude = MinLongitude + randomGenerator.NextDouble() * (MaxLongitude - MinLongitude);
                // Well-known text puts longitude before latitude. The invariant culture keeps the
                // decimal point a dot.
                values[i] = SqlGeography.Parse(string.Format(CultureInfo.InvariantCulture, "POINT({0} {1})", longitude, latitude));
            }
            return cnt;
        }
    }

    [Serializable]
    public class GeometryRandomGenerator : BaseCachedRandomGenerator<SqlGeometry>
    {
        public double MinX { get; set; } = 0;

        public double MaxX { get; set; } = 1000;

        public double MinY { get; set; } = 0;

        public double MaxY { get; set; } = 1000;

        protected override int FillValuesLocal(SqlGeometry[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                double x = MinX + randomGenerator.NextDouble() * (MaxX - MinX);
                double y = MinY + randomGenerator.NextDouble() * (MaxY - MinY);
                values[i] = SqlGeometry.Parse(string.Format(CultureInfo.InvariantCulture, "POINT({0} {1})", x, y));
            }
            return cnt;
        }
    }

    /// <summary>
    /// Random positions one to four levels deep, /3/1/7/
    /// </summary>
    [Serializable]
    public class HierarchyIdRandomGenerator : BaseCachedRandomGenerator<SqlHierarchyId>
    {
        protected override int FillValuesLocal(SqlHierarchyId[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                int depth = randomGenerator.Next(1, 5);
                // Depth is 1 to 4, and each level is a number from 1 to 10, so "/3/1/7/" has depth
                // 3.
                values[i] = SqlHierarchyId.Parse("/" + string.Concat(Enumerable.Range(0, depth).Select(_ => randomGenerator.Next(1, 11) + "/")));
            }
            return cnt;
        }
    }

    /// <summary>
    /// Domain names: a word of letters and a top-level domain
    /// </summary>
    [Serializable]
    public class DomainNameRandomGenerator : BaseCachedRandomGenerator<string>
    {
        private static readonly string[] s_topLevel = { "com", "net", "org", "info", "biz", "io", "co.uk", "de" };

        protected override int FillValuesLocal(string[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                do
                {
                    var sb = new StringBuilder();
                    // The word is 4 to 12 lower case letters, followed by one of the listed
                    // top-level domains.
                    int size = randomGenerator.Next(4, 13);
                    for (int j = 0; j < size; j++)
                        sb.Append((char)('a' + randomGenerator.Next(26)));
                    values[i] = sb + "." + s_topLevel[randomGenerator.Next(s_topLevel.Length)];
                } while (Unique && check.Contains(values[i]));
                if (Unique)
                    check.Add(values[i]);
            }
            return cnt;
        }
    }

    /// <summary>
    /// MAC addresses, 00:1A:2B:3C:4D:5E
    /// </summary>
    [Serializable]
    public class MacAddressRandomGenerator : BaseCachedRandomGenerator<string>
    {
        protected override int FillValuesLocal(string[] values, int cnt)
        {
            // One buffer serves every value. Each value is turned into a new string before the
            // next draw, so sharing the buffer is harmless.
            var bytes = new byte[6];
            for (int i = 0; i < cnt; i++)
            {
                do
                {
                    randomGenerator.NextBytes(bytes);
                    values[i] = string.Join(":", bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
                } while (Unique && check.Contains(values[i]));
                if (Unique)
                    check.Add(values[i]);
            }
            return cnt;
        }
    }

    /// <summary>
    /// MongoDB ObjectIDs: 24 hex digits, a timestamp, random bytes and a counter
    /// </summary>
    [Serializable]
    public class MongoDBIdRandomGenerator : BaseCachedRandomGenerator<string>
    {
        protected override int FillValuesLocal(string[] values, int cnt)
        {
            var random = new byte[5];
            for (int i = 0; i < cnt; i++)
            {
                // The timestamp is seconds since 1970, drawn up to the current moment and written
                // as 8 hex digits.
                int seconds = randomGenerator.Next(0, (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
                randomGenerator.NextBytes(random);
                // The layout is 8 hex digits of time, 10 of random bytes, and a 6-digit counter
                // from ActualCount plus the index. The counter is masked to 24 bits, so it wraps
                // after 16777215.
                values[i] = seconds.ToString("x8", CultureInfo.InvariantCulture)
                    + string.Concat(random.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)))
                    + ((ActualCount + i) & 0xFFFFFF).ToString("x6", CultureInfo.InvariantCulture);
            }
            return cnt;
        }
    }

    /// <summary>
    /// Strings that often break software: empty, blanks, quotes, markup, SQL, unicode, long and special numbers
    /// </summary>
    [Serializable]
    public class NaughtyStringRandomGenerator : BaseCachedRandomGenerator<string>
    {
        /// <summary>
        /// Values are drawn only from this array, so uniqueness is limited to its number of
        /// entries.
        /// </summary>
        private static readonly string[] s_strings =
        {
            "", " ", "undefined", "null", "NULL", "nil", "true", "false", "0", "-1", "1E+02", "0x0", "-0", "1/0", "NaN", "Infinity",
            "' OR '1'='1", "'; DROP TABLE users; --", "\"", "''", "\\", "<script>alert(1)</script>", "<b>bold</b>", "&amp;",
            "%s%s%s%s", "{0}", "${7*7}", "\t", "\r\n", "ÅÍÎÏ˝ÓÔ", "田中さんにあげて下さい", "Ω≈ç√∫˜µ≤≥÷", "😀", "‮right-to-left",
            "\u200B", "99999999999999999999", "-9223372036854775809", "../../../../etc/passwd", "COM1", "CON"
        };

        protected override int FillValuesLocal(string[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                do
                    values[i] = s_strings[randomGenerator.Next(s_strings.Length)];
                while (Unique && check.Contains(values[i]));
                if (Unique)
                    check.Add(values[i]);
            }
            return cnt;
        }

        protected override void Reset()
        {
            base.Reset();
            // This caps a unique run at the number of strings, so the redraw loop above always
            // finds an unused one.
            if (Unique && count > s_strings.Length)
                realCount = s_strings.Length;
        }
    }

    /// <summary>
    /// JSON arrays of one to ten integers between MinValue and MaxValue
    /// </summary>
    [Serializable]
    public class JSONArrayRandomGenerator : BaseCachedRandomGenerator<string>
    {
        public int MinValue { get; set; } = 0;

        public int MaxValue { get; set; } = 100;

        protected override int FillValuesLocal(string[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                // Each array holds 1 to 10 integers, drawn with the range including MaxValue and
                // written in invariant form.
                int size = randomGenerator.Next(1, 11);
                values[i] = "[" + string.Join(",", Enumerable.Range(0, size).Select(_ => randomGenerator.Next(MinValue, MaxValue + 1).ToString(CultureInfo.InvariantCulture))) + "]";
            }
            return cnt;
        }
    }
}
