/*
 * Streams values by refilling a fixed-size buffer through a caller-supplied filler delegate, so a
 * large source is never held in memory all at once. The filler writes into the array and returns
 * how many slots it used; a return of 0 ends enumeration. Reset calls the reset delegate and then
 * refills from the start.
 */
using System;
using System.Collections;

namespace SelsaRen.DataGenerator.Enumerators
{
    public class CachedEnumerator<T> : IEnumerator
    {
        protected T[] values;
        protected int valuesCount = 0;
        protected int position = -1;

        /// <summary>
        /// Must write at most values.Length items starting at index 0 and return how many it wrote.
        /// </summary>
        public delegate int FillEnumeratorValues(T[] values);

        public delegate void ResetEnumerator();

        public CachedEnumerator(FillEnumeratorValues _filler, ResetEnumerator _reset)
        {
            filler = _filler;
            reset = _reset;
            // A CacheSize of 0 is replaced with 100 and written back to the shared static setting,
            // which affects every later enumerator too.
            DataGeneratorProject.CacheSize = DataGeneratorProject.CacheSize == 0 ? 100 : DataGeneratorProject.CacheSize;
            values = new T[DataGeneratorProject.CacheSize];
            // The first batch is fetched in the constructor, before any MoveNext.
            valuesCount = filler(values);
        }

        public virtual bool MoveNext()
        {
            position++;
            if (position >= valuesCount)
            {
                // Clearing first stops a shorter batch from leaving old items in its unused slots.
                Array.Clear(values, 0, values.Length);
                valuesCount = filler(values);
                if (valuesCount > 0)
                {
                    // Starting a new batch at 0 makes its first item current right away.
                    position = 0;
                    return true;
                }
                else
                {
                    Array.Clear(values, 0, values.Length);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        public virtual void Reset()
        {
            reset();
            position = -1;
            // The reset delegate runs first so that the filler starts over when it is called here.
            valuesCount = filler(values);
        }

        public virtual object Current
        {
            get
            {
                try
                {
                    // Before the first MoveNext, position is -1, and the resulting exception
                    // becomes InvalidOperationException as IEnumerator expects.
                    return values[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public int ActualCount
        {
            get
            {
                return valuesCount;
            }
            set
            {
                // Overrides the number of valid items in the current batch; a lower value makes
                // MoveNext fetch the next batch sooner.
                this.valuesCount = value;
            }
        }

        private FillEnumeratorValues filler;
        private ResetEnumerator reset;
    }
}
