using System;

namespace SelsaRen.DataGenerator.Generators
{
    [System.Serializable]
    public class SqlVariantRegExpGenerator : BaseRegExpGenerator<object>
    {
        /// <summary>
        /// Value is not string so it is needed to replace
        /// </summary>
        protected override object GetValue(String a) {
            // Int is tried before double so "5" stays an int. Whole numbers beyond the int range
            // fall through to double. Anything else is returned unchanged as a string.
            int intVal = 0;
            double doubleVal = 0;
            if (Int32.TryParse(a, out intVal)) {//int
                return intVal;
            }
            if (Double.TryParse(a, out doubleVal)) {//double
                return doubleVal;
            }
            return (String)a;//string
        }
    }
}
