using System.Collections.Generic;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.Generate.Core
{
    /// <summary>
    /// The rows of the main grid: one for each column of each table
    /// </summary>
    public class Catalog
    {
        private static Catalog s_instance;

        public Catalog()
        {
            s_instance = this;
        }

        public static Catalog Instance
        {
            get { return s_instance ?? new Catalog(); }
        }

        public List<CatalogObject> Objects { get; } = new List<CatalogObject>();
    }

    /// <summary>
    /// A row of the main grid: a column of a table with what the grid shows of it
    /// </summary>
    public class CatalogObject
    {
        public Table Table { get; set; }

        public Column Column { get; set; }

        public string DatabaseName { get; set; }

        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public string DataType { get; set; }

        public string Keys { get; set; }

        public string Generator { get; set; }

        public bool Identity { get; set; }

        public bool Unique { get; set; }

        public bool AllowNull { get; set; }

        public bool CheckConstraints { get; set; }

        public bool InsertTriggers { get; set; }

        public bool Defaults { get; set; }

        public bool Invalid { get; set; }

        /// <summary>
        /// The column's warning, if any
        /// </summary>
        public string Warnings
        {
            get { return Column == null || Column.Warning == null ? string.Empty : Column.Warning.Msg; }
        }
    }

    /// <summary>
    /// A table that depends on another, or that another depends on, with the name of the relation
    /// </summary>
    public class DependencyCatalog
    {
        public DependencyCatalog(Table table, string name)
        {
            Table = table;
            Name = name;
        }

        public Table Table { get; private set; }

        public string Name { get; private set; }
    }
}
