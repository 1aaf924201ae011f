/*
 * Enumerates a fixed array with position starting before the first element. Current throws
 * InvalidOperationException when it is read outside the array.
 */
using System;
using System.Collections;

namespace SelsaRen.DataGenerator.Enumerators
{
    public class Enumerator<T> : IEnumerator
    {
        protected readonly T[] values;
        protected int position = -1;

        public Enumerator(T[] list)
        {
            // The array reference is stored, not copied, so changes to the caller's array show
            // through during enumeration.
            this.values = list;
        }

        public virtual bool MoveNext()
        {
            position++;
            return (position < values.Length);
        }

        public virtual void Reset()
        {
            position = -1;
        }

        public virtual object Current
        {
            get
            {
                try
                {
                    return values[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
