/*
 * Fills a buffer with random times of day at whole-second resolution between MinValue and MaxValue
 * inclusive, by default 00:00:00 to 23:59:59. When Unique is set, FillValuesLocal redraws until a
 * time is absent from the inherited check set, and Reset lowers realCount to the number of
 * distinct seconds in the range.
 */
using System;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class TimeRandomGenerator : BaseCachedRandomGenerator<TimeSpan>
    {
        #region Private vars
        
        private TimeSpan minValue = new TimeSpan(0, 0, 0);
        
        private TimeSpan maxValue = new TimeSpan(23, 59, 59);

        #endregion Private vars

        #region Interface

        public TimeSpan MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public TimeSpan MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }  

        #endregion Interface

        #region Protected methods

        protected override int FillValuesLocal(TimeSpan[] values, int cnt)
        {
            TimeSpan DiffTimes = maxValue - minValue;

            for (int i = 0; i < cnt; ++i)
            {
                // Next's upper bound is exclusive, so the +1 makes MaxValue reachable; with the
                // defaults the span is 86399 seconds and offsets run 0 to 86399. Fractions of a
                // second in the span are dropped by the int cast.
                TimeSpan CurrentTime = new TimeSpan(0, 0, randomGenerator.Next(0, (int)DiffTimes.TotalSeconds + 1));
                values[i] = minValue + CurrentTime;

                if (Unique)
                {
                    while (check.Contains(values[i]))
                    {
                        CurrentTime = new TimeSpan(0, 0, randomGenerator.Next(0, (int)DiffTimes.TotalSeconds + 1));
                        values[i] = minValue + CurrentTime;
                    }
                    check.Add(values[i]);
                }
            }

            return cnt;
        }

        protected override void Reset()
        {
            base.Reset();
            realCount = count;
            if (Unique)
            {
                // Example: Min 10:00:00 and Max 10:00:09 give 9 + 1 = 10 distinct times, so a
                // request for 25 unique values is cut to 10.
                if (count > (maxValue - minValue).TotalSeconds + 1)
                {
                    realCount = (int)(maxValue - minValue).TotalSeconds + 1;
                }
            }
        }

        #endregion Protected methods
    }
}
