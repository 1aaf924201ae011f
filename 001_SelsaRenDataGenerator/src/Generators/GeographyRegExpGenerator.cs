/*
 * Parses each string from the base regex generator into a SqlGeography; any parse exception is
 * caught, logged at Info level, and turned into a null value.
 */
using SelsaRen.DataGenerator.Logging;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Generators
{
    [System.Serializable]
    public class GeographyRegExpGenerator : BaseRegExpGenerator<SqlGeography>
    {
        protected override SqlGeography GetValue(string a) {
            try {
                return SqlGeography.Parse(a);
            }
            catch {
                Log.d(string.Format("Error parsing to \"SqlGeography\" from \"{0}\"", a), LogLevel.Info);
            }
            return null;
        }
    }
}
