/*
 * Turns a predefined text item into a SqlHierarchyId by trimming it and calling
 * SqlHierarchyId.Parse. Parse errors are caught and logged at Info level in place of being thrown.
 */
using Microsoft.SqlServer.Types;
using System;
using System.Data.SqlTypes;
using System.Linq;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for hierarchyId
    /// </summary>
    [Serializable]
    public class HierarchyIdPredefinedGenerator : Predefined.BasePredefinedGenerator<SqlHierarchyId>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override SqlHierarchyId GetValue(string item)
        {
            string value = item.Trim();

            try
            {
                return SqlHierarchyId.Parse(value);
            }
            catch
            {
                SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"SqlHierarchyId\" from \"{0}\"", value), SelsaRen.DataGenerator.Logging.LogLevel.Info);
            }
            // SqlHierarchyId is a struct, so a failed parse returns its default value and not
            // null.
            return default(SqlHierarchyId);
        }
    }

}
