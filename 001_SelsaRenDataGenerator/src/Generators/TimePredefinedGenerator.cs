/*
 * Turns each predefined source string into a time span.
 */
using System;
using SelsaRen.DataGenerator.Generators.DataSource;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class TimePredefinedGenerator : BasePredefinedGenerator<TimeSpan>
    {
        protected override TimeSpan GetValue(String item)
        {
            var item1 = item.Trim();
            try
            {
                // No culture is given, so the current culture applies. For example, "02:30" gives
                // 2 hours 30 minutes and "1.02:30" adds one day.
                return TimeSpan.Parse(item1);
            }
            catch
            {
                var exceptionText = String.Format("{0} value from Predefined file (e.g. \"{1}\") cannot be converted to datetime data type", item1.GetType().Name, item1.ToString());
                Log.d(exceptionText, LogLevel.Info);
                // The failure is logged and also recorded in Parsing.DataException.
                Parsing.DataException = new Exception(exceptionText);
            }
            // A bad value becomes a zero-length span.
            return new TimeSpan();
        }
    }
}
