/*
 * Fills a buffer with random byte arrays, either all of Length bytes or, with VariableLength on,
 * of a random size from MinLength to MaxLength. Its check set is a HashSet built with a
 * ByteArrayComparer instead of default array equality, created in the constructor and again in
 * ResetUniqueHash. When OwnerTypeId is 173, arrays shorter than MaxDbLength are zero-padded to
 * exactly that size. Setting MaxDbLength also sets Length and MaxLength to it, and those two
 * setters log a warning when changed to a value above MaxDbLength. In unique mode, more than 100
 * collisions on one slot end the fill early.
 */
using System;
using System.Data.SqlTypes;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class VarBinaryRandomGenerator : BaseCachedRandomGenerator<byte[]>
    {
        #region Private vars
        
        /// <summary>
        /// Fixed size used when VariableLength is off, and the fallback when a variable size cannot
        /// be drawn.
        /// </summary>
        private int length = 8000;
        
        private int maxLength = 131072;
        
        private int minLength = 1;

        /// <summary>
        /// Starts at int.MaxValue, so the warnings in Length and MaxLength cannot fire until
        /// MaxDbLength is lowered.
        /// </summary>
        private int maxDbLength = Int32.MaxValue;

        
        private bool variableLength = true;
        #endregion Private vars

        #region Constructor

        public VarBinaryRandomGenerator()
        {
            check = new System.Collections.Generic.HashSet<byte[]>(new ByteArrayComparer());
        }

        #endregion Constructor

        #region Properties

        public int MaxDbLength
        {
            get { return this.maxDbLength; }
            set 
            {
                this.maxDbLength = value;
                // Both properties raise their change notifications, and because they now equal
                // maxDbLength, no warning is logged.
                Length = MaxLength = value;
            }
        }

        #endregion Properties
       
        #region Interface

        public int Length
        {
            get { return length; }
            set 
            {
                if ((this.length != value) && (value > this.maxDbLength))
                    Log.d("MaxLength bigger than Length of the column", LogLevel.Warning, null);
                if (this.length != value)
                {
                    length = value;
                    RaisePropertyChanged("Length");
                }
            }
        }

        public bool VariableLength
        {
            get { return variableLength; }
            set 
            {
                if (variableLength != value)
                {
                    variableLength = value;
                    RaisePropertyChanged("VariableLength");
                }
            }
        }

        public int MinLength
        {
            get { return minLength; }
            set 
            {
                if (minLength != value)
                {
                    minLength = value;
                    RaisePropertyChanged("MinLength");
                }
            }
        }
        
        public int MaxLength
        {
            get { return maxLength; }
            set 
            {
                if ((this.maxLength != value) && (value > this.maxDbLength))
                    Log.d("MaxLength bigger than Length of the column", LogLevel.Warning, null);
                if (maxLength != value)
                {
                    maxLength = value;
                    RaisePropertyChanged("MaxLength");
                }
            }
        }

        #endregion Interface

        #region Protected methods

        protected override int FillValuesLocal(byte[][] values, int cnt)
        {
            int i = 0;
            // Computed once per call and applied to every array produced below, retries included.
            bool doFix = this.OwnerTypeId == 173;//binary
            for (; i < cnt; ++i)
            {
                int Length = length;
                if (variableLength)
                {
                    // Next(min, max + 1) includes maxLength, e.g. 1 and 10 give 1 to 10; if
                    // minLength exceeds maxLength, or maxLength + 1 overflows at int.MaxValue,
                    // Next throws and the fixed length is kept.
                    try { Length = randomGenerator.Next(minLength, maxLength + 1); }
                    catch { }
                }
                values[i] = new Byte[Length];
                randomGenerator.NextBytes(values[i]);
                // Example: MaxDbLength 16 and a drawn length of 5 give a 16-byte array whose first
                // 5 bytes are random and last 11 are zero; arrays already at or above MaxDbLength
                // are left as they are.
                if (doFix && values[i].Length < MaxDbLength)
                {
                    Byte[] temp = values[i];
                    values[i] = new Byte[MaxDbLength];
                    Array.Copy(temp, values[i], temp.Length);
                    for (int j = temp.Length; j < values[i].Length; ++j)
                        values[i][j] = 0;
                }

                if (Unique)
                {
                    // This local shadows the count field read in Reset and counts redraws for the
                    // current slot only.
                    int count = 0;
                    while (check.Contains(values[i]))
                    {
                        Length = length;
                        if (variableLength)
                        {
                            try { Length = randomGenerator.Next(minLength, maxLength + 1); }
                            catch { }
                        }
                        values[i] = new Byte[Length];
                        randomGenerator.NextBytes(values[i]);
                        if (doFix && values[i].Length < MaxDbLength)
                        {
                            Byte[] temp = values[i];
                            values[i] = new Byte[MaxDbLength];
                            Array.Copy(temp, values[i], temp.Length);
                            for (int j = temp.Length; j < values[i].Length; ++j)
                                values[i][j] = 0;
                        }
                        ++count;
                        // Once the counter passes 100 the redraw loop stops, and the outer check
                        // ends the fill, returning i so the slot being worked on is neither
                        // counted nor added to check.
                        if (count > 100)
                            break;
                    }
                    if (count > 100)
                        break;
                    check.Add(values[i]);
                }
            }
            return i;
        }

        protected override void Reset()
        {
            base.Reset();
            // realCount follows count with no cap, since the number of possible arrays is not
            // limited the way the time range is.
            realCount = count;
        }

        public override void ResetUniqueHash()
        {
            // Rebuilding with the same comparer keeps uniqueness based on the comparer rather than
            // on array references after a reset.
            check = new System.Collections.Generic.HashSet<byte[]>(new ByteArrayComparer());
        }

        #endregion Protected methods


    }
}
