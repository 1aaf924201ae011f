/*
 * Turns logged warnings into flat rows that hold the message, level, table, column and the table's
 * qualified name. TransformFromCatalog builds a new list in input order and reads no state of the
 * instance it is called on; an empty input gives an empty list.
 */
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using System.Collections.Generic;

namespace SelsaRen.Generate.Core
{
    public class WarningsCatalog
    {
        public string Description { get; set; }

        public LogLevel WarningType { get; set; }

        public Table Table { get; set; }

        public string TableName { get; set; }

        public Column Column { get; set; }

        /// <summary>
        /// TableName is null when a warning has no table or that table has no base table.
        /// </summary>
        public IEnumerable<WarningsCatalog> TransformFromCatalog(IEnumerable<LogEventArgs> warningCollection)
        {
            List<WarningsCatalog> values = new List<WarningsCatalog>();

            foreach (LogEventArgs item in warningCollection)
            {      
                 values.Add(
                    new WarningsCatalog()
                    {
                        Description = item.Msg,
                        WarningType = item.Level,
                        Table = item.Table,
                        Column = item.Column,
                        TableName = item.Table?.BaseTable?.QualifiedName
                    });
            }

            return values;
        }
    }
}
