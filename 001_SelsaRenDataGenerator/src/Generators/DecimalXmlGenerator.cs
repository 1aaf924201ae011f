/*
 * Turns each selected XML text value into a SQL decimal value.
 */
using System;
using System.Data.SqlTypes;
using System.Numerics;
using System.Security;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class DecimalXmlGenerator : BaseXmlFileGenerator<SqlDecimal>
    {
        protected override SqlDecimal GetValue(String item)
        {
            String n = item.Trim();
            try
            {
                // The text is trimmed first, and no culture is passed to the parser.
                return SqlDecimal.Parse(n);
            }
            catch
            {
                Log.d(String.Format("Error parsing to \"SqlDecimal\" from \"{0}\"", n), LogLevel.Info);
            }
            // A failed parse is logged and yields SQL NULL rather than zero.
            return SqlDecimal.Null;
        }
    }
}
