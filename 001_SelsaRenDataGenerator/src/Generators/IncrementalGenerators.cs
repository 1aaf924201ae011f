/*
 * Counters for date, GUID, binary and string columns. Each class fixes the value, step and bound
 * types, sets default StartValue, MaxValue and Increment, and overrides Add and CompareTo for its
 * type. Add throws OverflowException when a step no longer fits the value's shape, and CompareTo
 * defines the order used against MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Adds nothing to the datetime2 counter it derives from.
    /// </summary>
    [Serializable]
    public class DateTimeIncrementalGenerator : DateTime2IncrementalGenerator
    {
    }

    /// <summary>
    /// smalldatetime: whole minutes from 1900 to 2079
    /// </summary>
    [Serializable]
    public class SmallDateIncrementalGenerator : BaseIncrementalGenerator<DateTime, TimeSpan, DateTime>
    {
        public SmallDateIncrementalGenerator()
        {
            // By default the counter steps one day at a time from 1957 up to the last day
            // smalldatetime can hold.
            StartValue = new DateTime(1957, 1, 1);
            MaxValue = new DateTime(2079, 6, 6);
            Increment = new TimeSpan(1, 0, 0, 0);
        }

        protected override DateTime Add(DateTime a, TimeSpan b)
        {
            // The step is rounded to whole minutes to keep smalldatetime's minute precision; for
            // example, 90 seconds adds 2 minutes and 20 seconds adds none.
            return a + TimeSpan.FromMinutes(Math.Round(b.TotalMinutes));
        }

        protected override int CompareTo(DateTime a, DateTime b)
        {
            return a.CompareTo(b);
        }
    }

    [Serializable]
    public class DateTimeOffsetIncrementalGenerator : BaseIncrementalGenerator<DateTimeOffset, TimeSpan, DateTimeOffset>
    {
        public DateTimeOffsetIncrementalGenerator()
        {
            StartValue = new DateTimeOffset(1957, 1, 1, 0, 0, 0, TimeSpan.Zero);
            // The upper bound is the local clock time when the generator is created.
            MaxValue = DateTimeOffset.Now;
            Increment = new TimeSpan(0, 1, 0, 0);
        }

        protected override DateTimeOffset Add(DateTimeOffset a, TimeSpan b)
        {
            return a + b;
        }

        protected override int CompareTo(DateTimeOffset a, DateTimeOffset b)
        {
            return a.CompareTo(b);
        }
    }

    /// <summary>
    /// GUIDs counting up from StartValue: the GUID's last 12 hex digits are a number Increment is added to
    /// </summary>
    [Serializable]
    public class UniqueIdentifierIncrementalGenerator : BaseIncrementalGenerator<Guid, long, Guid>
    {
        /// <summary>
        /// 2^48, one more than the largest number 12 hex digits can hold.
        /// </summary>
        private const long NODE_LIMIT = 0x1000000000000;

        public UniqueIdentifierIncrementalGenerator()
        {
            StartValue = Guid.Empty;
            MaxValue = new Guid("00000000-0000-0000-0000-ffffffffffff");
            Increment = 1;
        }

        private static long Node(Guid g)
        {
            // The last 12 characters of the 32-digit N form are the final GUID group, read as hex;
            // a GUID ending in 00000000002a gives 42.
            return Convert.ToInt64(g.ToString("N").Substring(20), 16);
        }

        protected override Guid Add(Guid a, long b)
        {
            long node = Node(a) + b;
            // The sum must stay within 0 to 2^48-1; going below zero or carrying past 12 digits
            // throws instead of changing the other groups.
            if (node < 0 || node >= NODE_LIMIT)
                throw new OverflowException();
            // The first 20 digits are kept, and the sum is written back as 12 lowercase hex
            // digits; 42 plus 1 ends in 00000000002b.
            return new Guid(a.ToString("N").Substring(0, 20) + node.ToString("x12"));
        }

        protected override int CompareTo(Guid a, Guid b)
        {
            // Ordinal comparison of equal-length N strings orders GUIDs by their hex digits from
            // left to right.
            return string.CompareOrdinal(a.ToString("N"), b.ToString("N"));
        }
    }

    /// <summary>
    /// Binary values counting up from StartValue (a big-endian number Increment is added to)
    /// </summary>
    [Serializable]
    public class VarBinaryIncrementalGenerator : BaseIncrementalGenerator<byte[], int, byte[]>
    {
        public VarBinaryIncrementalGenerator()
        {
            StartValue = new byte[] { 0, 0, 0, 0 };
            MaxValue = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            Increment = 1;
        }

        protected override byte[] Add(byte[] a, int b)
        {
            // Works on a copy, so the array passed in is not changed.
            var result = (byte[])a.Clone();
            int carry = b;
            // Adds from the last byte and carries the excess, stopping once nothing is carried;
            // {0,0,0,0xFF} plus 1 gives {0,0,1,0}. A negative sum shifts to a carry of -1, so
            // negative increments borrow.
            for (int i = result.Length - 1; i >= 0 && carry != 0; i--)
            {
                int sum = result[i] + carry;
                result[i] = (byte)(sum & 0xFF);
                carry = sum >> 8;
            }
            // A leftover carry means the number would need another byte or would drop below zero;
            // the length never changes, so it throws rather than wrap.
            if (carry != 0)
                throw new OverflowException();
            return result;
        }

        protected override int CompareTo(byte[] a, byte[] b)
        {
            // Shorter arrays sort first, and arrays of equal length compare byte by byte as
            // big-endian unsigned numbers.
            if (a.Length != b.Length)
                return a.Length.CompareTo(b.Length);
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            return 0;
        }
    }

    /// <summary>
    /// Strings counting like an odometer whose digits are the characters StartBound to EndBound
    /// (then Series2StartBound to Series2EndBound for hex counters); Increment 1 counts up, -1 down.
    /// Without a MaxValue the counter runs until it has used all its digits.
    /// </summary>
    [Serializable]
    public class VarCharIncrementalGenerator : BaseIncrementalGenerator<string, int, string>
    {
        public VarCharIncrementalGenerator()
        {
            StartValue = "A";
            StartBound = 'A';
            EndBound = 'Z';
            Increment = 1;
        }

        public char StartBound { get; set; }

        public char EndBound { get; set; }

        public char Series2StartBound { get; set; }

        public char Series2EndBound { get; set; }

        /// <summary>
        /// The digits are the two series (0-9 then A-F)
        /// </summary>
        public bool IsHexIncremental { get; set; }

        private List<char> Digits
        {
            get
            {
                // Digits run low to high even when the bounds are given reversed, followed by the
                // second series for hex counters; 'A' to 'Z' gives 26 digits.
                var digits = Range(StartBound, EndBound);
                if (IsHexIncremental)
                    digits.AddRange(Range(Series2StartBound, Series2EndBound));
                return digits;
            }
        }

        private static List<char> Range(char a, char b)
        {
            char low = a < b ? a : b;
            char high = a < b ? b : a;
            return Enumerable.Range(low, high - low + 1).Select(c => (char)c).ToList();
        }

        protected override string Add(string a, int b)
        {
            List<char> digits = Digits;
            // Each character becomes its position among the digits, and IndexOf takes the first
            // match if a character appears in both series.
            var value = a.Select(c => digits.IndexOf(c)).ToArray();
            if (value.Any(i => i < 0))
                throw new ArgumentOutOfRangeException(nameof(a), a, "The value holds characters outside the counter's bounds");
            int carry = b;
            for (int i = value.Length - 1; i >= 0 && carry != 0; i--)
            {
                int sum = value[i] + carry;
                // A positive sum carries its quotient, and a negative sum borrows one while the
                // digit wraps. With A to Z, "AZ" plus 1 makes Z 26, which becomes A with carry 1,
                // giving "BA"; "BA" minus 1 gives "AZ".
                carry = sum < 0 ? -1 : sum / digits.Count;
                value[i] = ((sum % digits.Count) + digits.Count) % digits.Count;
            }
            // Carrying past the first character throws, so "Z" plus 1 overflows instead of growing
            // to "AA".
            if (carry != 0)
                throw new OverflowException();
            return new string(value.Select(i => digits[i]).ToArray());
        }

        /// <summary>
        /// Compares as the counter counts; no MaxValue is no bound
        /// </summary>
        protected override int CompareTo(string a, string b)
        {
            // A null bound (no MaxValue) is never reached, because every value compares below it.
            if (b == null)
                return -1;
            if (a == null)
                return 1;
            List<char> digits = Digits;
            for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
            {
                int result = digits.IndexOf(a[i]).CompareTo(digits.IndexOf(b[i]));
                if (result != 0)
                    return Increment < 0 ? -result : result;
            }
            // When one string is a prefix of the other, the shorter one sorts first.
            return a.Length.CompareTo(b.Length);
        }
    }
}
