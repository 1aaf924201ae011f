using System;

namespace SelsaRen.DataGenerator.Generators.Other
{
    /// <summary>
    /// A foreign key the user sets up by hand: the referenced table and column are chosen, not read from a constraint
    /// </summary>
    [Serializable]
    public class ManualForeignKeyGenerator : ForeignKeyGenerator
    {
        public ManualForeignKeyGenerator()
        {
        }

        public ManualForeignKeyGenerator(ITableGenerator tableGenerator)
            : base(null, tableGenerator)
        {
        }

        public override string ToString()
        {
            return "Manual foreign key";
        }
    }
}
