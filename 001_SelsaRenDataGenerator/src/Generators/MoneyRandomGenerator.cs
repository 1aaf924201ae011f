/*
 * Fills a buffer of random double amounts spread over MinValue to MaxValue and rounded to Decimals
 * places, for the cached generator base that calls FillValuesLocal with an array and a requested
 * count. The three properties raise a change notification only when the assigned value differs.
 * With Unique set, each value is checked against the inherited check set, and the fill can stop
 * early, returning how many slots it completed.
 */
using System;
using System.Data.SqlTypes;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class MoneyRandomGenerator : BaseCachedRandomGenerator<double>
    {
        #region Private vars

        public const double MIN_VALUE = 0;

        public const double MAX_VALUE = 1E14;

        private double minValue = MIN_VALUE;

        private double maxValue = MAX_VALUE;

        /// <summary>
        /// Number of decimal places passed to Math.Round; two by default.
        /// </summary>
        private int m_decimals = 2;

        #endregion Private vars

        #region Interface

        public double MinValue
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

        public double MaxValue 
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

        protected override int FillValuesLocal(double[] values, int cnt)
        {
            // If the span overflows, for example MinValue -1E308 and MaxValue 1E308 giving
            // infinity, it is capped at double.MaxValue instead.
            var diff = double.IsInfinity(this.MaxValue - this.MinValue) ? double.MaxValue : this.MaxValue - this.MinValue;
            for (int i = 0; i < cnt; ++i)
            {
                // NextDouble is in [0, 1), so the value lies in [MinValue, MinValue + diff); e.g.
                // Min 10, Max 20 and a draw of 0.4567 give 14.567, which rounds to 14.57 with two
                // decimals.
                var value = this.MinValue + randomGenerator.NextDouble() * diff;
                // Rounding goes through decimal, and Convert.ToDecimal throws OverflowException
                // for magnitudes beyond the decimal range; the default maximum of 1E14 fits.
                values[i] = (double)Math.Round(Convert.ToDecimal(value), this.Decimals);

                if (Unique)
                {
                    int attempts = 0;
                    while (check.Contains(values[i]))
                    {
                        // The retry budget grows with the values already taken: with 4 in check,
                        // up to 50 redraws are allowed before returning i, so the current slot is
                        // not counted.
                        if (++attempts > 10 * (check.Count + 1))
                        {
                            return i;
                        }
                        values[i] = Math.Round(this.MinValue + randomGenerator.NextDouble() * diff, this.Decimals);
                    }
                    check.Add(values[i]);
                }

                // Rounding can land just outside the range: with Max 20.009 a value of 20.0087
                // rounds to 20.01, which is pulled back to 20.009, and the same applies at the
                // lower bound.
                if (values[i] > MaxValue)
                {
                    values[i] = MaxValue;
                }
                if (values[i] < MinValue)
                {
                    values[i] = MinValue;
                }
            }
            return cnt;
        }

        #endregion Protected methods
    }
}
