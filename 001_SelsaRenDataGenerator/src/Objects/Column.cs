/*
 * Binds a schema column to the generator of its values and exposes what the column's structure
 * implies: uniqueness, its own check constraint, and the CLR type its SQL type name maps to.
 * Setting BaseGenerator also points the generator's SelectedColumn back at the column. Changes to
 * Checked, the generator and Warning raise PropertyChanged for bound views. BaseColumn is left out
 * of XML, so a column read back from XML has no structure until one is assigned. Until then it
 * reports an empty name, the string type and no uniqueness.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.SqlServer.Types;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Objects
{
    /// <summary>
    /// A column of the project: its structure (BaseColumn) and the generator of its values
    /// </summary>
    [Serializable]
    public class Column : INotifyPropertyChanged
    {
        /// <summary>
        /// Maps SQL Server native type names to CLR types using the default, case-sensitive
        /// comparer. "int" maps to int, while "INT" or an unlisted name such as "nvarchar" misses,
        /// and CSharpType then falls back to string.
        /// </summary>
        private static readonly Dictionary<string, Type> s_clrTypes = new Dictionary<string, Type>
        {
            { "bigint", typeof(long) }, { "int", typeof(int) }, { "smallint", typeof(short) }, { "tinyint", typeof(byte) },
            { "bit", typeof(bool) }, { "decimal", typeof(decimal) }, { "numeric", typeof(decimal) }, { "money", typeof(decimal) },
            { "smallmoney", typeof(decimal) }, { "float", typeof(double) }, { "real", typeof(float) }, { "date", typeof(DateTime) },
            { "datetime", typeof(DateTime) }, { "datetime2", typeof(DateTime) }, { "smalldatetime", typeof(DateTime) },
            { "datetimeoffset", typeof(DateTimeOffset) }, { "time", typeof(TimeSpan) }, { "binary", typeof(byte[]) },
            { "varbinary", typeof(byte[]) }, { "image", typeof(byte[]) }, { "timestamp", typeof(byte[]) },
            { "uniqueidentifier", typeof(Guid) }, { "xml", typeof(XmlDocument) }, { "geography", typeof(SqlGeography) },
            { "geometry", typeof(SqlGeometry) }, { "hierarchyid", typeof(SqlHierarchyId) }, { "sql_variant", typeof(object) }
        };

        /// <summary>
        /// Starts true, so a new column is checked until something sets it otherwise.
        /// </summary>
        protected bool _checked = true;
        private BaseGenerator m_generator;
        private LogEventArgs m_warning;

        /// <summary>
        /// Marked NonSerialized so that binary serialization, as in a deep copy, doesn't try to
        /// serialize the subscribers. A copy starts with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public Column()
        {
        }

        public Column(SqlColumn baseColumn)
        {
            BaseColumn = baseColumn;
        }

        [XmlIgnore]
        public SqlColumn BaseColumn { get; set; }

        public virtual bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    RaisePropertyChanged("Checked");
                }
            }
        }

        /// <summary>
        /// Interface view of the same field. Assigning casts to BaseGenerator, so another
        /// IGenerator implementation throws InvalidCastException, while null passes through. The
        /// property is kept out of XML because BaseGenerator carries the value.
        /// </summary>
        [XmlIgnore]
        public IGenerator Generator
        {
            get { return m_generator; }
            set { BaseGenerator = (BaseGenerator)value; }
        }

        public BaseGenerator BaseGenerator
        {
            get { return m_generator; }
            // Only a different instance is stored. It gets this column as its SelectedColumn
            // before listeners hear "Generator", so handlers already see the back link in place.
            set
            {
                if (m_generator != value)
                {
                    m_generator = value;
                    if (value != null)
                        value.SelectedColumn = this;
                    RaisePropertyChanged("Generator");
                }
            }
        }

        public DataGeneratorProject.GeneratorType GeneratorType { get; set; }

        /// <summary>
        /// The generator the column is shown with
        /// </summary>
        [XmlIgnore]
        public IGenerator CorrectGenerator
        {
            get { return Generator; }
        }

        /// <summary>
        /// The generator as messages name it
        /// </summary>
        [XmlIgnore]
        public string GeneratorStatement
        {
            get { return Generator == null ? string.Empty : Generator.ToString(); }
        }

        /// <summary>
        /// Whether a unique constraint or index holds the column
        /// </summary>
        public bool IsUnique
        {
            get { return BaseColumn != null && BaseColumn.InUniqueKey; }
        }

        /// <summary>
        /// The check constraint on this column alone, null when there is none
        /// </summary>
        [XmlIgnore]
        public SqlCheckConstraint CheckConstraint
        {
            get
            {
                // Matches by column name, ignoring case, and takes the first match among the
                // parent table's checks. Returns null when BaseColumn is missing or no check
                // matches.
                return BaseColumn == null ? null
                    : BaseColumn.Parent.Checks.FirstOrDefault(c => string.Equals(c.ColumnName, BaseColumn.Name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// The type of the values the column holds
        /// </summary>
        public virtual Type CSharpType
        {
            get
            {
                Type type;
                if (BaseColumn != null && s_clrTypes.TryGetValue(BaseColumn.NativeTypeName, out type))
                    return type;
                return typeof(string);
            }
        }

        [XmlIgnore]
        public LogEventArgs Warning
        {
            get { return m_warning; }
            // Raises "Warning" on every set, even with the same value, whereas Checked raises only
            // on a change.
            set
            {
                m_warning = value;
                RaisePropertyChanged("Warning");
            }
        }

        protected void RaisePropertyChanged(string name)
        {
            // With no subscribers nothing happens.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public override string ToString()
        {
            return BaseColumn == null ? string.Empty : BaseColumn.Name;
        }
    }
}
