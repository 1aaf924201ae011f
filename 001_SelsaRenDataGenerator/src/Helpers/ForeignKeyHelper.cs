using System.Collections;
using System.Collections.Generic;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Helpers
{
    public static class ForeignKeyHelper
    {
        /// <summary>
        /// The project's tables, where foreign keys find the generators of the columns they reference
        /// </summary>
        public static List<Table> Tables { get; set; }

        /// <summary>
        /// The first rows of a foreign key's values (preview)
        /// </summary>
        public static IEnumerator GetTopKeyData(ForeignKeyGenerator generator, int rows)
        {
            return generator.GetGeneratedData(rows);
        }
    }
}
