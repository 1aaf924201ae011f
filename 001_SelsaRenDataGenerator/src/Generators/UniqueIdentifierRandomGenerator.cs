/*
 * Fills a buffer with GUIDs built from 16 random bytes, using a separate Random for each slot
 * seeded from seed + i + ActualCount, so the same seed and position reproduce the same value.
 * Every value is kept distinct through the inherited check set whether or not Unique is set.
 * MinValue and MaxValue are stored and announced but not read while generating.
 */
using System;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class UniqueIdentifierRandomGenerator : BaseCachedRandomGenerator<Guid>
    {
        #region Private vars

        private int minValue = int.MinValue;
        private int maxValue = int.MaxValue;

        #endregion Private vars

        #region Interface

        public int MinValue
        {
            get { return minValue; }
            set 
            { 
                if (minValue != value)
                {
                    minValue = value;
                    RaisePropertyChanged("MinValue");
                }
            }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set
            {
                if (maxValue != value)
                {
                    maxValue = value;
                    RaisePropertyChanged("MaxValue");
                }
            }
        }

        #endregion Interface


        #region Protected methods

        protected override int FillValuesLocal(Guid[] values, int cnt)
        {
            for (int i = 0; i < cnt; ++i)
            {
                Guid CurrentGuid = Guid.Empty;
                // Example: with seed 7 and ActualCount 100, slot 3 is built from a Random seeded
                // with 110.
                Random rnd = new Random(seed + i + ActualCount);
                byte[] bytes = new byte[16];
                rnd.NextBytes(bytes);
                CurrentGuid = new Guid(bytes);

                // On a collision the same per-slot Random keeps drawing, so the replacement is
                // reproducible as well.
                while (check.Contains(CurrentGuid))
                {
                    rnd.NextBytes(bytes);
                    CurrentGuid = new Guid(bytes);
                }
                check.Add(CurrentGuid);

                values[i] = CurrentGuid;
            }
            return cnt;
        }

        #endregion Protected methods

    }
}
