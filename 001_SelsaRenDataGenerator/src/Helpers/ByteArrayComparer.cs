/*
 * Lets byte arrays serve as dictionary or set keys by content rather than by reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace SelsaRen.DataGenerator.Helpers
{
    /// <summary>
    /// Compares byte arrays by content
    /// </summary>
    public class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] x, byte[] y)
        {
            return x == y || x != null && y != null && x.SequenceEqual(y);
        }

        public int GetHashCode(byte[] obj)
        {
            // The hash starts at 17 and folds in each byte as hash*31+b, so {1,2} gives
            // (17*31+1)*31+2 = 16370.
            return obj.Aggregate(17, (hash, b) => hash * 31 + b);
        }
    }
}
