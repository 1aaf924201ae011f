using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Objects
{
    /// <summary>
    /// A table of the project: its structure (BaseTable), how its rows are generated (Generator) and the
    /// table-wide settings its columns' generators take (nulls, uniqueness, loop, shuffle, seed)
    /// </summary>
    [Serializable]
    public class Table
    {
        public Table()
        {
            Generator = new DbTableGenerator();
            Warnings = new List<LogEventArgs>();
            Checked = true;
            Loop = true;
            Shuffle = true;
            InvalidData = "Stop generation";
            ComplexityLevel = 100;
        }

        public Table(SqlTable baseTable)
            : this()
        {
            BaseTable = baseTable;
            Generator.BaseTable = baseTable;
            Generator.Columns.AddRange(baseTable.Columns.Select(c => new Column(c)));
        }

        /// <summary>
        /// What a live generation does with a row the server refuses, for the table being generated
        /// </summary>
        public static Enums.InvalidData ActionOnError { get; set; }

        [XmlIgnore]
        public SqlTable BaseTable { get; set; }

        public DbTableGenerator Generator { get; set; }

        public bool Checked { get; set; }

        public int CountRows
        {
            get { return Generator.CountRows; }
            set { Generator.CountRows = value; }
        }

        public bool ClearData
        {
            get { return Generator.ClearData; }
            set { Generator.ClearData = value; }
        }

        /// <summary>
        /// NULLs in the columns that allow them, PercentageOfNull percent of the values
        /// </summary>
        public bool AllowNull { get; set; }

        public int PercentageOfNull { get; set; }

        public bool Unique { get; set; }

        public bool Loop { get; set; }

        public bool Shuffle { get; set; }

        public int Seed { get; set; }

        /// <summary>
        /// "Stop generation" or "Skip row"
        /// </summary>
        public string InvalidData { get; set; }

        /// <summary>
        /// Values a generator makes at once
        /// </summary>
        public int ComplexityLevel { get; set; }

        /// <summary>
        /// Seconds the generation of the table may take at most, 0 for no limit
        /// </summary>
        public int MaxGenerationTime { get; set; }

        [XmlIgnore]
        public List<LogEventArgs> Warnings { get; private set; }

        public override string ToString()
        {
            return BaseTable == null ? Generator.TableSchemaName : BaseTable.Owner + "." + BaseTable.Name;
        }
    }
}
