using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SelsaRen.Common.Scripting
{
    /// <summary>
    /// Kinds of object the scripting module can load (Options.Load)
    /// </summary>
    public enum SqlObjClass
    {
        Table,
        Tables,
        Type,
        Column,
        View,
        Default,
        Based,
        Edge,
        Node,
        Trigger
    }

    /// <summary>
    /// Class of a column's system type. Callers written against different taxonomies share one value per class.
    /// </summary>
    public enum ClassOfNativeType
    {
        Numeric = 1,
        Int = 1,
        ExactNumericClass = 1,
        ST_NT_NUMERIC = 1,
        ApproximateNumericClass = 2,
        DateTime = 3,
        TimeClass = 3,
        CONST_DATE_TIME_MANIPULATION = 3,
        StringCharacter = 4,
        String = 4,
        StringClass = 4,
        StringUnicode = 5,
        StringBinary = 6,
        BinaryClass = 6,
        SystemTypes = 7,
        Special = 7,
        Udt = 8,
        Others = 9
    }

    /// <summary>
    /// Script formatting options
    /// </summary>
    public class FormatOptions
    {
        public FormatOptions()
        {
            Load = new LoadOptions();
        }

        /// <summary>
        /// Which object classes Reload loads
        /// </summary>
        public LoadOptions Load { get; private set; }

        public bool IgnoreCaseInNames { get; set; }

        /// <summary>
        /// Leaves COLLATE clauses out of creation scripts
        /// </summary>
        public bool IgnoreCollations { get; set; }

        public bool AlwaysLoadUsersAndSchemas { get; set; }

        public bool AddWithEncryption { get; set; }
    }

    public class LoadOptions
    {
        private readonly HashSet<SqlObjClass> m_checked = new HashSet<SqlObjClass>((SqlObjClass[])Enum.GetValues(typeof(SqlObjClass)));

        public bool this[SqlObjClass objClass]
        {
            get { return m_checked.Contains(objClass); }
            set
            {
                if (value)
                    m_checked.Add(objClass);
                else
                    m_checked.Remove(objClass);
            }
        }

        public void UncheckAll()
        {
            m_checked.Clear();
        }
    }

    public class FormatProvider
    {
        public FormatProvider()
        {
            Options = new FormatOptions();
        }

        public FormatOptions Options { get; private set; }
    }

    /// <summary>
    /// A database (name and server) the metadata was read from
    /// </summary>
    public class SqlDatabase
    {
        public string Name { get; set; }

        public string ServerName { get; set; }
    }

    public interface ISqlObject
    {
        string Owner { get; }

        string Name { get; }

        FormatProvider Formater { get; }

        void ScriptCreate(out string script);
    }

    /// <summary>
    /// A table and everything the generator needs to know of it
    /// </summary>
    public class SqlTable : ISqlObject
    {
        public SqlTable(SqlDatabase db, string owner, string name, FormatProvider formater)
        {
            Db = db;
            Owner = owner;
            Name = name;
            Formater = formater;
            Columns = new List<SqlColumn>();
            ForeignKeys = new List<SqlForeignKey>();
            References = new List<SqlReference>();
            Triggers = new List<SqlTrigger>();
            Checks = new List<SqlCheckConstraint>();
        }

        public SqlDatabase Db { get; private set; }

        public string Owner { get; private set; }

        public string Name { get; private set; }

        public FormatProvider Formater { get; private set; }

        public string QualifiedName
        {
            get { return SqlLexer.Quote(Owner) + "." + SqlLexer.Quote(Name); }
        }

        public List<SqlColumn> Columns { get; private set; }

        /// <summary>
        /// Foreign keys of this table
        /// </summary>
        public List<SqlForeignKey> ForeignKeys { get; private set; }

        /// <summary>
        /// Foreign keys of any table (this one too) that point at this table
        /// </summary>
        public List<SqlReference> References { get; private set; }

        public List<SqlTrigger> Triggers { get; private set; }

        public List<SqlCheckConstraint> Checks { get; private set; }

        public bool HasTriggers
        {
            get { return Triggers.Count > 0; }
        }

        public bool HasChecks
        {
            get { return Checks.Count > 0; }
        }

        public bool HasReferences
        {
            get { return References.Count > 0; }
        }

        public bool HasIdentity
        {
            get { return Columns.Any(c => c.IsIdentity); }
        }

        /// <summary>
        /// Rows the table holds now; 0 for a table read from a script
        /// </summary>
        public long RowCount { get; set; }

        public SqlColumn FindColumn(string name)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The CREATE TABLE statement of the table, with its keys and checks
        /// </summary>
        public void ScriptCreate(out string script)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("CREATE TABLE {0}\r\n(\r\n", QualifiedName);
            var lines = new List<string>();
            foreach (SqlColumn c in Columns)
            {
                string line = "\t" + SqlLexer.Quote(c.Name) + " ";
                if (c.IsComputed && c.ComputedText != null)
                {
                    lines.Add(line + "AS " + c.ComputedText);
                    continue;
                }
                line += c.TypeStatement;
                if (c.IsIdentity)
                    line += string.Format(CultureInfo.InvariantCulture, " IDENTITY({0}, {1})", c.IdentSeed, c.IdentIncr);
                line += c.IsNullable ? " NULL" : " NOT NULL";
                if (c.DefaultValue != null)
                    line += " DEFAULT " + c.DefaultValue;
                lines.Add(line);
            }
            var pk = Columns.Where(c => c.InPrimaryKey).Select(c => SqlLexer.Quote(c.Name)).ToList();
            if (pk.Count > 0)
                lines.Add("\tPRIMARY KEY (" + string.Join(", ", pk) + ")");
            foreach (SqlForeignKey fk in ForeignKeys)
            {
                lines.Add(string.Format("\tCONSTRAINT {0} FOREIGN KEY ({1}) REFERENCES {2} ({3})", SqlLexer.Quote(fk.Name),
                    string.Join(", ", fk.FKColumns.Select(c => SqlLexer.Quote(c.Name))), fk.RefTable.QualifiedName,
                    string.Join(", ", fk.RefColumns.Select(c => SqlLexer.Quote(c.Name)))));
            }
            foreach (SqlCheckConstraint check in Checks)
                lines.Add(string.Format("\tCONSTRAINT {0} CHECK {1}", SqlLexer.Quote(check.Name), check.Body));
            sb.Append(string.Join(",\r\n", lines));
            sb.Append("\r\n)");
            var graph = this as Sql2017Table;
            if (graph != null && (graph.IsNode || graph.IsEdge))
                sb.Append(graph.IsNode ? " AS NODE" : " AS EDGE");
            sb.Append("\r\n");
            script = sb.ToString();
        }

        public override string ToString()
        {
            return QualifiedName;
        }
    }

    public class Sql2016Table : SqlTable
    {
        public Sql2016Table(SqlDatabase db, string owner, string name, FormatProvider formater)
            : base(db, owner, name, formater)
        {
        }

        public bool IsSystemVersioned { get; set; }
    }

    public class Sql2017Table : Sql2016Table
    {
        public Sql2017Table(SqlDatabase db, string owner, string name, FormatProvider formater)
            : base(db, owner, name, formater)
        {
        }

        public bool IsNode { get; set; }

        public bool IsEdge { get; set; }
    }

    /// <summary>
    /// A column: names are raw, TypeStatement as SQL Server writes it ([nvarchar](50))
    /// </summary>
    public class SqlColumn
    {
        public SqlTable Parent { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Lower-case system base type (alias types resolved)
        /// </summary>
        public string NativeTypeName { get; set; }

        public string TypeStatement { get; set; }

        /// <summary>
        /// The type's name as declared: the system type or the alias type
        /// </summary>
        public string UnqualifiedUserTypeName { get; set; }

        public ClassOfNativeType ClassOfThisNativeType { get; set; }

        /// <summary>
        /// sys.types.system_type_id of the base type
        /// </summary>
        public int SystemTypeId { get; set; }

        /// <summary>
        /// Declared length of character and binary types, -1 for (max)
        /// </summary>
        public int Length { get; set; }

        public int Precision { get; set; }

        public int Scale { get; set; }

        public bool IsNullable { get; set; }

        public bool IsIdentity { get; set; }

        public decimal IdentSeed { get; set; }

        public decimal IdentIncr { get; set; }

        public bool IsComputed { get; set; }

        /// <summary>
        /// The expression of a computed column
        /// </summary>
        public string ComputedText { get; set; }

        public bool IsTimestamp { get; set; }

        public bool InPrimaryKey { get; set; }

        /// <summary>
        /// Part of a unique constraint or unique index
        /// </summary>
        public bool InUniqueKey { get; set; }

        /// <summary>
        /// The default's expression, null when there is none
        /// </summary>
        public string DefaultValue { get; set; }

        public string ParentName
        {
            get { return Parent.Name; }
        }

        public string ParentOwnerName
        {
            get { return Parent.Owner; }
        }

        public string QualifiedName
        {
            get { return Parent.QualifiedName + "." + SqlLexer.Quote(Name); }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Sql2016Column : SqlColumn
    {
        /// <summary>
        /// 0 none, 1 AS ROW START, 2 AS ROW END (sys.columns.generated_always_type)
        /// </summary>
        public int GeneratedAlwaysType { get; set; }
    }

    public class SqlForeignKey
    {
        public SqlForeignKey()
        {
            FKColumns = new List<SqlColumn>();
            RefColumns = new List<SqlColumn>();
        }

        public string Name { get; set; }

        public SqlTable Table { get; set; }

        /// <summary>
        /// The referenced table
        /// </summary>
        public SqlTable RefTable { get; set; }

        /// <summary>
        /// The columns of this table, in key order
        /// </summary>
        public List<SqlColumn> FKColumns { get; private set; }

        /// <summary>
        /// The referenced columns, in key order
        /// </summary>
        public List<SqlColumn> RefColumns { get; private set; }
    }

    /// <summary>
    /// A foreign key seen from the table it references
    /// </summary>
    public class SqlReference
    {
        public SqlReference(SqlForeignKey key)
        {
            Key = key;
        }

        public SqlForeignKey Key { get; private set; }

        public string Name
        {
            get { return Key.Name; }
        }

        /// <summary>
        /// The referencing table
        /// </summary>
        public SqlTable FKTable
        {
            get { return Key.Table; }
        }
    }

    public class SqlTrigger
    {
        public string Name { get; set; }

        public string Owner { get; set; }

        public SqlTable Table { get; set; }

        public string QualifiedName
        {
            get { return SqlLexer.Quote(Owner) + "." + SqlLexer.Quote(Name); }
        }

        public string ParentName
        {
            get { return Table.Name; }
        }

        public bool IsInsert { get; set; }

        public bool IsDelete { get; set; }
    }

    public class SqlColumnConstraint
    {
        /// <summary>
        /// The constraint's expression as SQL Server keeps it, e.g. ([Age]&gt;=(18))
        /// </summary>
        public string Body { get; set; }
    }

    public class SqlCheckConstraint : SqlColumnConstraint
    {
        public string Name { get; set; }

        /// <summary>
        /// The one column the check reads, null when it reads several
        /// </summary>
        public string ColumnName { get; set; }
    }

    public class SqlView
    {
        public string Owner { get; set; }

        public string Name { get; set; }

        public string QualifiedName
        {
            get { return SqlLexer.Quote(Owner) + "." + SqlLexer.Quote(Name); }
        }

        public override string ToString()
        {
            return QualifiedName;
        }
    }
}
