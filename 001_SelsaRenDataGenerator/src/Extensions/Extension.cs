using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;

using System;
using System.Collections.Generic;

namespace SelsaRen.DataGenerator.Extensions
{
    /// <summary>
    /// public functions for other parts of the app
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// Repeats a string [<paramref name="repeatCount"/>] times
        /// <para>Used for brackets</para>
        /// </summary>
        /// <param name="startStr">single bracket</param>
        /// <param name="repeatCount">how many time to repeat</param>
        /// <returns>string with brackets</returns>
        public static string
            GetRepeatString(this string startStr, int repeatCount)
        {
            // Appends the input to itself so it appears repeatCount times, e.g. "(" with 3 gives
            // "(((". A count of 1, 0 or less returns the input unchanged.
            var s = startStr;
            for (int i = 0; i < repeatCount - 1; i++) startStr += s;
            return startStr;
        }

        /// <summary>
        /// Check if incoming string is in a desc sequence
        /// </summary>
        public static bool
            IsInDescSequence(this string str)
        {
            // An empty string is not a sequence, but any single character is.
            if (str.Length == 0) return false;

            for (int i = 1; i < str.Length; i++)
            {
                // Each character must be exactly one code unit below the one before it, e.g. "cba"
                // or "321". Repeats such as "cca" fail.
                if (str[i - 1] != str[i] + 1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Check if incoming string is in a asc sequence
        /// </summary>
        public static bool
            IsInAscSequence(this string str)
        {
            // An empty string is not a sequence, but any single character is.
            if (str.Length == 0) return false;

            for (int i = 0; i < str.Length - 1; i++)
            {
                // Each character must be exactly one code unit above the one before it, e.g. "abc"
                // or "123".
                if (str[i] + 1 != str[i + 1])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Calculate a factorial mathematical operation
        /// </summary>
        /// <param name="number">incoming number to find factorial</param>
        /// <returns>factorial</returns>
        public static ulong
            GetFactorial(this int number)
        {
            // Multiplies number by every integer below it down to 1, e.g. 5 gives 120. Results
            // past 20! no longer fit in a ulong.
            ulong fact = (ulong) number;

            for (int i = number - 1; i >= 1; i--)
            {
                fact = fact * ((ulong) i);
            }

            return fact;
        }

        /// <summary>
        /// find ordered arrangements of <paramref name="number2"/> out of <paramref name="number1"/> numbers
        /// <para>for <paramref name="number1"/> = 5 and <paramref name="number2"/> = 2</para>
        /// <para>can make 20 arrangements</para>
        /// </summary>
        /// <param name="number1"> n - size of the set </param>
        /// <param name="number2"> k - elements taken </param>
        /// <returns></returns>
        public static int
            GetCombinatorial(this int number1, int number2)
        {
            int k = number1;

            // index equals number2, so the loop multiplies by number2 - 1 descending factors, e.g.
            // (5, 2) gives 5 * 4 = 20 and (5, 3) gives 5 * 4 * 3 = 60.
            for (int index = (number1 - (number1 - number2)), i = 0; i < (index - 1); i++)
            {
                int f = --k;
                number1 *= f;
            }

            return number1;
        }

        /// <summary>
        /// Return whether the c# type is a sequence type: [long, int, short, byte, float, double, decimal, byte[], string, char]
        /// </summary>
        /// <param name="cSharpType">The C# type name</param>
        /// <returns>Whether the type is a sequence type</returns>
        public static bool
            IsSequencialType(this Type cSharpType)
        {
            List<Type> numericTypes = new List<Type>()
            {
                typeof(long),
                typeof(int),
                typeof(short),
                typeof(byte),
                typeof(float),
                typeof(double),
                typeof(decimal),
                typeof(byte[]),
                typeof(string),
                typeof(char)
            };

            // Matches the exact type only, so int? or uint is not a sequence type.
            return numericTypes.Contains(cSharpType);
        }
    }
}
