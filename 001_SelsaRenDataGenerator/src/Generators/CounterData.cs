/*
 * Holds the settings for the counter suffix that BaseRegExpGenerator appends to generated values:
 * the counter kind, the number of characters, start and end bound characters, and a second pair of
 * bounds used by the hexadecimal kinds. It also holds whether the counter loops.
 * GetGeneratedSequentialData turns these settings into a sequence, and the hexadecimal decrement
 * swaps both pairs of bounds.
 */
using System;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class CounterData
    {
        public char StartBound { get; set; }
        public char EndBound { get; set; }

        public char Series2StartBound { get; set; }
        public char Series2EndBound { get; set; }

        public int NoOfChar { get; set; }

        private SuffixCounter counterType;

        public SuffixCounter CounterType
        {
            get { return counterType; }
            set { counterType = value; }
        }
        public bool Loop { get; set; }
        public string CounterValue { get; set; }

        public CounterData() { }

        public CounterData(SuffixCounter counterType, int noOfChar, char startBound, char endBound, char hexStartBound, char hexEndBound, bool loop, string counterValue)
        {
            this.CounterType = counterType;
            this.CounterValue = counterValue;
            this.NoOfChar = noOfChar;
            this.StartBound = startBound;
            this.EndBound = endBound;
            this.Series2StartBound = hexStartBound;
            this.Series2EndBound = hexEndBound;
            this.Loop = loop;
        }
    }
}
