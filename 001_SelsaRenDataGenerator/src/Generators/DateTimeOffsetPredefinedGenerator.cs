/*
 * Turns each predefined source string into a date, time and offset, parsed with invariant-culture
 * rules.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Generators.DataSource;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class DateTimeOffsetPredefinedGenerator : BasePredefinedGenerator<DateTimeOffset>
    {
        protected override DateTimeOffset GetValue(String item)
        {
            var item1 = item.Trim();
            try
            {
                return DateTimeOffset.Parse(item1, CultureInfo.InvariantCulture);
            }
            catch
            {
                // The first placeholder is the type of item1, so the message always starts with
                // "String value".
                var exceptionText = String.Format("{0} value from Predefined file (e.g. \"{1}\") cannot be converted to datetime data type", item1.GetType().Name, item1.ToString());
                Log.d(exceptionText, LogLevel.Info);
                // The failure is also recorded in Parsing.DataException, besides being logged.
                Parsing.DataException = new Exception(exceptionText);
            }
            // A bad value becomes the current moment, so each failure yields a different time.
            return DateTimeOffset.Now;
        }
    }
}
