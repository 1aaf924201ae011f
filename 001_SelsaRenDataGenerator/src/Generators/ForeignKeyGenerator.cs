using System;
using System.Collections;
using System.Xml.Serialization;
using SelsaRen.Common.Scripting;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Values of a foreign key column: the values of the referenced column, through a table generator
    /// that reads them from the referenced table (or, without a connection, from its generator)
    /// </summary>
    [Serializable]
    public class ForeignKeyGenerator : BaseGenerator
    {
        public ForeignKeyGenerator()
        {
        }

        public ForeignKeyGenerator(SqlForeignKey fk, ITableGenerator tableGenerator)
        {
            FK = fk;
            TableGenerator = tableGenerator;
        }

        [XmlIgnore]
        public SqlForeignKey FK { get; set; }

        [XmlIgnore]
        public ITableGenerator TableGenerator { get; set; }

        [XmlIgnore]
        public bool Loop
        {
            get { return TableGenerator.Loop; }
            set { TableGenerator.Loop = value; }
        }

        [XmlIgnore]
        public bool Shuffle
        {
            get { return TableGenerator.Shuffle; }
            set { TableGenerator.Shuffle = value; }
        }

        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            TableGenerator.SelectedColumn = SelectedColumn;
            TableGenerator.Count = count;
            TableGenerator.Unique = unique;
            TableGenerator.Seed = seed;
            TableGenerator.RandomizeByTimeStamp = RandomizeByTimeStamp;
            return TableGenerator.GetGeneratedDataWithoutNulls();
        }

        public override string ToString()
        {
            return "Foreign key";
        }
    }
}
