/*
 * Parses each string from the base regex generator into a Guid; malformed input is logged at Info
 * level and yields a default Guid.
 */
using SelsaRen.DataGenerator.Logging;
using System;

namespace SelsaRen.DataGenerator.Generators
{
    [System.Serializable]
    public class UniqueIdentifierRegExpGenerator : BaseRegExpGenerator<Guid>
    {
        protected override Guid GetValue(string a) {
            try {
                return new Guid(a);
            }
            catch {
                Log.d(String.Format("Error parsing to \"Guid\" from \"{0}\"", a), LogLevel.Info);
            }

            return new Guid();
        }
    }
}
