/*
 * Returns generated text unchanged as the column value, and can give a column a default pattern
 * sized from its type.
 */
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Objects;
using System;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class VarCharRegExpGenerator : BaseRegExpGenerator<string>
    {
        /// <summary>
        /// Used by the RegExp setter's length warning and as the padding width in FillValues.
        /// </summary>
        private int maxDbLength = 8000;

        public int MaxDbLength
        {
            get { return maxDbLength; }
            set { maxDbLength = value; }
        }
        protected override string GetValue(string a)
        {
            return a;
        }
        /// <summary>
        /// Assigns a new VarCharRegExpGenerator to c.Generator and leaves this instance unchanged,
        /// taking Unique from this instance's DbUnique. Exact numerics get "[0-9]{n}", while
        /// approximate numerics and strings get "[A-Z0-9]{n}". For example, a string column of
        /// length 10 gets "[A-Z0-9]{10}". Time, binary and other classes get an empty pattern,
        /// which the RegExp setter stores without checking.
        /// </summary>
        internal void Set(Column c)
        {
            int length = GetLength(c);
            string regExp = "";
            switch (c.BaseColumn.ClassOfThisNativeType)
            {
                case ClassOfNativeType.ExactNumericClass:
                    regExp = "[0-9]{%}".Replace("%", length.ToString());
                    break;
                case ClassOfNativeType.ApproximateNumericClass:
                case ClassOfNativeType.StringClass:
                    regExp = "[A-Z0-9]{%}".Replace("%", length.ToString());
                    break;
                case ClassOfNativeType.TimeClass:
                    {
                        break;
                    }
                case ClassOfNativeType.BinaryClass:
                    {
                        break;
                    }
                default:
                    break;
            }

            c.Generator = new VarCharRegExpGenerator()
            {
                RegExp = regExp,
                Unique = DbUnique
            };
        }

        /// <summary>
        /// Precision for both numeric classes, Length for strings, and 0 for every other class.
        /// </summary>
        private int GetLength(Column c)
        {
            int length = 0;
            if (c.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.ApproximateNumericClass)
            {
                length = c.BaseColumn.Precision;
            }
            else if (c.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.StringClass)
            {
                length = c.BaseColumn.Length;
            }
            else if (c.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.ExactNumericClass)
            {
                length = c.BaseColumn.Precision;
            }
            return length;
        }
    }
}
