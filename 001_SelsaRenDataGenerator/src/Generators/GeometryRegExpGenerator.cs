/*
 * Parses each string from the base regex generator into a SqlGeometry; any parse exception is
 * swallowed after an Info-level log, so bad input yields null.
 */
using SelsaRen.DataGenerator.Logging;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Generators
{
    [System.Serializable]
    public class GeometryRegExpGenerator : BaseRegExpGenerator<SqlGeometry>
    {
        protected override SqlGeometry GetValue(string a) {
            try {
                return SqlGeometry.Parse(a);
            }
            catch {
                Log.d(string.Format("Error parsing to \"SqlGeometry\" from \"{0}\"", a), LogLevel.Info);                 
            }
            return null;
        }
    }
}
