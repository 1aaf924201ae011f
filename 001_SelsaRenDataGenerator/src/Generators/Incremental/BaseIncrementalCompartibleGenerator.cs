using System;

namespace SelsaRen.DataGenerator.Generators.Incremental
{
    /// <summary>
    /// Base class for Incremental Generators which IComparable ( int,long, date, datetime..) to Inc
    /// </summary>
    [Serializable()]
    public abstract class BaseIncrementalCompartibleGenerator<T> : BaseIncrementalGenerator<T, T, T> where T : IComparable
    {
        /// <summary>
        /// Universal method for comparation
        /// </summary>
        /// <param name="a">First value should be compared</param>
        /// <param name="b">Second value to be compared</param>
        /// <returns>Positive if a &gt; b, 0 if a == b, negative if a &lt; b</returns>
        protected override int CompareTo(T a, T b)
        {
            // Uses the non-generic IComparable, so a value-type b is boxed, and a null a throws.
            return a.CompareTo(b);
        }
    }
}
