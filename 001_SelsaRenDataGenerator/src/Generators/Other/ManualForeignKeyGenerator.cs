using System;
using System.ComponentModel;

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

        /// <summary>
        /// The parent's table and column (the table generator), as a project file keeps them
        /// </summary>
        [Browsable(false)]
        public BaseGenerator ParentSource
        {
            get { return TableGenerator as BaseGenerator; }
            set { TableGenerator = (ITableGenerator)value; }
        }

        public override string ToString()
        {
            return "Manual foreign key";
        }
    }
}
