/*
 * Parses each string from the base regex generator into a SqlHierarchyId; on failure it logs at
 * Info level and returns a default-constructed value.
 */
using SelsaRen.DataGenerator.Logging;
using Microsoft.SqlServer.Types;
using System;

namespace SelsaRen.DataGenerator.Generators
{
    [System.Serializable]
    public class HierarchyIdRegExpGenerator : BaseRegExpGenerator<SqlHierarchyId>
    {
        protected override SqlHierarchyId GetValue(string a) {
            try {
                return SqlHierarchyId.Parse(a);
            }
            catch {
                Log.d(String.Format("Error parsing to \"SqlHierarchyId\" from \"{0}\"", a), LogLevel.Info);
            }

            // The result is a struct and cannot be null, so failure returns the default instance.
            return new SqlHierarchyId();
        }        
    }
}
