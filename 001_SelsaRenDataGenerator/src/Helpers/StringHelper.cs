/*
 * Builds random strings of the capital letters A to Z, drawing either from a
 * RandomSequenceOfUnique or from a System.Random. Both overloads share one letter table that is
 * built the first time either is called.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace SelsaRen.DataGenerator.Helpers
{
    internal class StringHelper
    {
        /// <summary>
        /// Letter table 'A'..'Z', filled on first use by either overload and then reused.
        /// </summary>
        private static char[] lib;

        public static string RandomString(int size, RandomSequenceOfUnique randomGenerator)
        {
            char[] buffer = new char[size];
            if (lib == null)
            {
                lib = new char[26];
                for (int i = 0; i < 26; i++)
                    lib[i] = Convert.ToChar(Convert.ToInt32(65 + i, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            int n;
            // Each draw fills four letters, taken from the value shifted by 0, 8, 16 and 24 bits.
            // The loop stops while four slots still remain for the tail loop. Example for size 10:
            // draws fill slots 0–3 and 4–7, then the tail writes 6–9 with one draw each,
            // overwriting slots 6 and 7.
            for (n = 0; n < (size - 4); n += 4)
            {
                uint rand = randomGenerator.next();
                uint ridx1 = rand % (uint)26;
                uint ridx2 = (rand >> 8) % (uint)26;
                uint ridx3 = (rand >> 16) % (uint)26;
                uint ridx4 = (rand >> 24) % (uint)26;
                buffer[n] = lib[ridx1];
                buffer[n + 1] = lib[ridx2];
                buffer[n + 2] = lib[ridx3];
                buffer[n + 3] = lib[ridx4]; ;
            }
            // Math.Max keeps the start at 0 for sizes under 4. With size 0 neither loop runs and
            // an empty string is returned.
            for (int i = Math.Max(0, size - 4); i < size; i++)
            {
                int ridx1 = (int)(randomGenerator.next() % (uint)26);
                buffer[i] = lib[ridx1];
            }
            return new String(buffer);
        }

        public static string RandomString(int size, Random randomGenerator)
        {
            const int alphabetSize = 26; // 'A' .. 'Z'
            char[] buffer = new char[size];
            if (lib == null)
            {
                lib = new char[26];
                for (int i = 0; i < 26; i++)
                    lib[i] = Convert.ToChar(Convert.ToInt32(65 + i, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            for (int i = 0; i < size; i++)
            {
                int ridx1 = randomGenerator.Next(alphabetSize);
                buffer[i] = lib[ridx1];
            }
            return new String(buffer);
        }
    }
}
