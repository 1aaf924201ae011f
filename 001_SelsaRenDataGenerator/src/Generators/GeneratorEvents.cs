/*
 * Read-only event payloads for generation events: one carries an enumerator of generated data plus
 * a count, the other carries a single generated value. Their constructors are internal, so only
 * this assembly can create them.
 */
using System;
using System.Collections;

namespace SelsaRen.DataGenerator.Generators
{
    public class GenerationEventArgs : EventArgs
    {
        private readonly IEnumerator data;
        private readonly int count;

        internal GenerationEventArgs(IEnumerator _data, int _count)
        {
            data = _data;
            count = _count;
        }
        
        public IEnumerator Data
        { 
            get { return data; }
        }

        public int Count
        { 
            get { return count; }
        }
    }

    public class GenerationValueEventArgs : EventArgs
    {
        private readonly object data;
       
        internal GenerationValueEventArgs(object _data)
        {
            data = _data;
        }
        
        public object Data
        { 
            get { return data; }
        }
    }
}
