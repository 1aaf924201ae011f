/*
 * Parses a trimmed predefined item into a Guid with the Guid string constructor, which accepts the
 * hyphenated and braced forms among others.
 */
using System;
using System.Linq;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for uniqueIdentifier
    /// </summary>
    [Serializable]
    public class UniqueIdentifierPredefinedGenerator : Predefined.BasePredefinedGenerator<Guid>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override Guid GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                return new Guid(value);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"Guid\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            // Unparsable text is logged and replaced by the default Guid.
            return default(Guid);
        }
    }
}
