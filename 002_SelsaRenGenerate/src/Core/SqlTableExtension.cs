/*
 * Formats a table as Owner.Name without delimiters; owner dbo and name Orders give dbo.Orders.
 */
using SelsaRen.Common.Scripting;

namespace SelsaRen.Generate.Core
{
    public static class SqlTableExtension
    {
        public static string GetFullNameWithoutSquareBrackets(this SqlTable table)
        {
            return string.Format("{0}.{1}", table.Owner, table.Name);
        }
    }
}
