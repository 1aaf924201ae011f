/*
 * Produces unique 32-bit values in scrambled order by passing a counter through a permutation
 * built from quadratic residues modulo a prime, seeded by two values fixed at construction.
 */
using System.Security.Cryptography;

namespace SelsaRen.DataGenerator.Helpers
{
    class RandomSequenceOfUnique
    {
        /// <summary>
        /// Counter advanced by each next call. It wraps after 2^32 calls, after which the values
        /// repeat.
        /// </summary>
        uint m_index;
        uint m_intermediateOffset;

        static uint permuteQPR(uint x)
        {
            const uint prime = 4294967291;
            if (x >= prime)
                return x; // The 5 integers out of range are mapped to themselves.
            uint residue = (uint)(((ulong)x * (ulong)x) % (ulong)prime);
            // Because the prime leaves remainder 3 when divided by 4, squaring plus mirroring the
            // upper half is one-to-one on 0..prime-1, so distinct counters give distinct outputs.
            return (x <= prime / 2) ? residue : prime - residue;
        }

        public RandomSequenceOfUnique(uint seedBase, uint seedOffset = 0)
        {
            m_index = permuteQPR(permuteQPR(seedBase) + 0x682F0161);
            m_intermediateOffset = permuteQPR(permuteQPR(seedOffset) + 0x46790905);
        }

        public uint next()
        {
            return permuteQPR((permuteQPR(m_index++) + m_intermediateOffset) ^ 0x5BF03635);
        }
    }
}
