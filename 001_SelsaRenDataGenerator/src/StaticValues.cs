/*
 * Shared helpers: the dictionary-file delimiter, seeded in-place shuffles of lists and arrays, and
 * a routine that tiles an array's leading block across the rest.
 */
using System;
using System.Collections.Generic;

namespace SelsaRen.DataGenerator
{

    public static class StaticValues
    {
        /// <summary>
        /// Char is used for delimiting values in the dictionary file 
        /// </summary>
        public static char stringSourceDelimeter = (char)13;

        /// <summary>
        /// Walks n down from the end and swaps each slot with one picked among the lower slots; the
        /// same seed gives the same order.
        /// </summary>
        public static void ShuffleList<T>(ref List<T> list, int seed) {
            Random random = new Random(seed);
            int n = list.Count;
            while (n > 1) {
                byte[] box = new byte[4];
                random.NextBytes(box);
                n--;
                // Builds an int from four random bytes; a top byte above 127 wraps negative, which
                // Math.Abs after the modulo folds back into 0..n-1.
                var next = box[0] + box[1] * 256 + box[2] * 256 * 256 + box[3] * 256 * 256 * 256;
                int k = next % n;
                k = Math.Abs(k);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }        

        public static void ShuffleArray<T>(ref T[] array, int seed) {
            Random random = new Random(seed);
            int n = array.Length;
            while (n > 1) {                
                n--;
                var next = random.Next();
                int k = next % n;
                k = Math.Abs(k);
                T value = array[k];
                array[k] = array[n];
                array[n] = value;
            }
        }

        /// <summary>
        /// Shuffles only the first len elements, capped at the array length; later elements stay
        /// put.
        /// </summary>
        public static void ShuffleArray<T>(ref T[] array, int seed,int len) {
            Random random = new Random(seed);
            int n = (len > array.Length) ? array.Length : len;
            while (n > 1) {
                n--;
                var next = random.Next();
                int k = next % n;
                k = Math.Abs(k);
                T value = array[k];
                array[k] = array[n];
                array[n] = value;
            }
        }        

        /// <summary>
        /// Repeats the first initCount elements across the array: length 7, initCount 3 copies
        /// slots 0-2 to 3-5, then slot 0 to 6.
        /// </summary>
        public static void FillArray<T>(ref T[] array, int initCount) {
            // With zero, len would stay 0 and the loop would never end.
            if (initCount == 0)
                return;
            
            int cur = initCount;
            int total = array.Length;
            while (cur < total) {
                int len = Math.Min(total - cur, initCount);
                Array.Copy(array, 0, array, cur, len);
                cur += len;                
            }
        }
    }

}
