using System;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for sqlVariant
    /// </summary>
    [Serializable]
    public class SqlVariantPredefinedGenerator : Predefined.BasePredefinedGenerator<object>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override object GetValue(string item)
        {
            int valInt = 0;
            double valDouble = 0;

            // This tries int first, then double, and otherwise keeps the raw string. So "5"
            // becomes an int and "5.5" a double.
            if (int.TryParse(item, out valInt))
                return valInt;

            // These TryParse calls use the current culture, unlike the invariant parsing
            // elsewhere.
            if (double.TryParse(item, out valDouble))
                return valDouble;

            return item;
        }
    }
}
