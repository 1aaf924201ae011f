/*
 * Fills a buffer of random float amounts between MinValue and MaxValue, rounded to Decimals
 * places, for the cached generator base. The bounds start from double constants converted to float
 * with the invariant culture. When Unique is set, each value is redrawn until it is absent from
 * the inherited check set and then recorded there; each call reports all cnt slots as filled.
 */
using System;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class SmallMoneyRandomGenerator : BaseCachedRandomGenerator<float>
    {
        #region Private vars

        public const double MIN_VALUE = 0.0;

        /// <summary>
        /// This upper limit is exactly representable as a float, so the conversion below keeps it
        /// unchanged.
        /// </summary>
        public const double MAX_VALUE = 214748.359375;

        private float minValue = Convert.ToSingle(MIN_VALUE, CultureInfo.InvariantCulture);

        private float maxValue = Convert.ToSingle(MAX_VALUE, CultureInfo.InvariantCulture);

        /// <summary>
        /// Number of decimal places passed to Math.Round; two by default.
        /// </summary>
        private int m_decimals = 2;

        #endregion Private vars

        #region Interface

        public float MinValue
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

        public float MaxValue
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

        public int Decimals
        {
            get
            {
                return this.m_decimals;
            }
            set
            {
                if (this.m_decimals != value)
                {
                    this.m_decimals = value;
                    RaisePropertyChanged("Decimals");
                }
            }
        }

        #endregion Interface

        #region Protected methods

        protected override int FillValuesLocal(float[] values, int cnt)
        {
            for (int i = 0; i < cnt; ++i)
            {
                // The scaled draw is computed in double, converted to float, then widened again
                // for Math.Round; e.g. Min 0, Max 100 and a draw of 0.25678 give 25.678, rounded
                // to 25.68 and cast back to float.
                values[i] = (float)Math.Round(Convert.ToSingle(randomGenerator.NextDouble()
                                            * (maxValue - minValue) + minValue, CultureInfo.InvariantCulture), this.Decimals);
                
                if (Unique)
                {
                    // Unlike the double amount generator there is no attempt cap here, so
                    // redrawing continues until a value not yet in check appears.
                    while (check.Contains(values[i]))
                    {
                        values[i] = (float)Math.Round(Convert.ToSingle(randomGenerator.NextDouble() 
                                                    * (maxValue - minValue) + minValue, CultureInfo.InvariantCulture), this.Decimals);
                    }
                    check.Add(values[i]);
                }
            }
            return cnt;
        }

        #endregion Protected methods
    }
}
