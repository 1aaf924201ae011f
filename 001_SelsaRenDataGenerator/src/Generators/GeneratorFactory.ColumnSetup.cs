/*
 * Chooses and configures the generator for every column of a table. SetupTable runs first and
 * works down the columns: server-assigned values get none, identity and single integer key columns
 * get incremental generators, and other columns try their check constraint, then a predefined data
 * set, then a random generator from the type maps. SetupTableFk then replaces foreign key columns
 * with a ForeignKeyGenerator. That generator reads either what the parent table's generator
 * produces or, on a live SQL connection, the parent's existing rows. RefreshTable and
 * SetupTableForUnique rebuild key generators from the database before live runs. GetMaxUniqueCount
 * tells callers how many distinct values a column can receive.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using SelsaRen.Common.Dependency;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Generators.GraphTable;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Picks and sets up the generator of each column
    /// </summary>
    public partial class GeneratorFactory
    {
        /// <summary>
        /// Native SQL Server type names, compared exactly and case-sensitively. A name in upper
        /// case or with a size such as "varchar(10)" matches none of them.
        /// </summary>
        private static readonly string[] s_numericTypes = { "bigint", "int", "smallint", "tinyint", "bit", "decimal", "numeric", "money", "smallmoney", "float", "real" };
        private static readonly string[] s_charTypes = { "char", "varchar", "text", "nchar", "nvarchar", "ntext" };
        private static readonly string[] s_dateTimeTypes = { "date", "datetime", "datetime2", "smalldatetime", "datetimeoffset", "time" };
        /// <summary>
        /// The only comparison operators a check constraint may use for its bound to be applied to
        /// a generator.
        /// </summary>
        private static readonly string[] s_comparators = { ">", ">=", "<", "<=" };

        /// <summary>
        /// Shared instance. SetupTable also writes the table being set up to the static field
        /// table, so two setups running at once would overwrite each other's value.
        /// </summary>
        public static GeneratorFactory Instance { get; } = new GeneratorFactory();

        /// <summary>
        /// Returns the map from native type name to generator class for the given kind, or null for
        /// kinds with no map (GT_GRAPH is handled separately in GetGenerator).
        /// </summary>
        private static Dictionary<string, Type> Mapper(DataGeneratorProject.GeneratorType type)
        {
            switch (type)
            {
                case DataGeneratorProject.GeneratorType.GT_RANDOM: return TYPE_TO_RANDOM_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_INCREMENTAL: return TYPE_TO_INC_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_LIST: return TYPE_TO_LIST_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_TABLE: return TYPE_TO_TABLE_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_QUERY: return TYPE_TO_QUERY_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_CSV: return TYPE_TO_CSV_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_DIRECTORY: return TYPE_TO_DIR_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_REGEXP: return TYPE_TO_REGEXP_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_PREDEFINED: return TYPE_TO_PREDEFINED_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_CROSS_COLUMN: return TYPE_TO_CROSS_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_TEXT: return TYPE_TO_TEXT_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_MANUAL_FK: return TYPE_TO_MANUAL_FK_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_LIST_REGEX: return TYPE_TO_LIST_REGEX_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_IRONPYTHON: return TYPE_TO_IRONPYTHON_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_RANGED_LIST: return TYPE_TO_RANGED_LIST_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_TEXT_FILE: return TYPE_TO_TEXTFILE_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_EXCEL_FILE: return TYPE_TO_EXCEL_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_JSON_FILE: return TYPE_TO_JSON_MAPPER;
                case DataGeneratorProject.GeneratorType.GT_XML_FILE: return TYPE_TO_XML_MAPPER;
                default: return null;
            }
        }

        /// <summary>
        /// A new generator of the given kind for the column's type, fitted to the column; null where the kind
        /// has none for the type, and for server-assigned values
        /// </summary>
        public IGenerator GetGenerator(Column c, DataGeneratorProject.GeneratorType type)
        {
            string nativeType = c.BaseColumn.NativeTypeName;
            BaseGenerator generator = null;
            Type generatorType;
            // Graph columns do not go through a type map: only an EdgeColumn receives a generator,
            // and any other column gets null.
            if (type == DataGeneratorProject.GeneratorType.GT_GRAPH)
                generator = c is EdgeColumn ? new EdgeColumnGenerator() : null;
            else if (Mapper(type) != null && Mapper(type).TryGetValue(nativeType, out generatorType))
                generator = (BaseGenerator)Activator.CreateInstance(generatorType);
            // Null covers a kind without a map, a type missing from the kind's map, and a graph
            // kind on a column that is not an edge.
            if (generator == null)
                return null;
            generator.SelectedColumn = c;
            generator.ColumnLength = c.BaseColumn.Length;
            // Fitting runs after ColumnLength is set, so the generator already knows its column
            // when its limits are narrowed.
            FitToColumn(generator, c.BaseColumn);
            return generator;
        }

        /// <summary>
        /// Keeps the generator's values inside what the column takes: its length and its numeric range
        /// </summary>
        private static void FitToColumn(BaseGenerator generator, SqlColumn column)
        {
            // A negative length is treated as 8000 characters or bytes. For example, a column
            // reporting -1 gives MaxDbLength 8000, and text generators then get MaxLength 50.
            int length = column.Length < 0 ? 8000 : column.Length;
            var text = generator as VarCharRandomGenerator;
            if (text != null)
            {
                text.MaxDbLength = length;
                // This must follow the MaxDbLength assignment, because that setter also sets
                // MaxLength to the full column length. Swapping the two lines would leave
                // MaxLength at, for example, 4000 instead of 50.
                text.MaxLength = Math.Min(length, 50);
                // Fixed-length types such as char and nchar lose VariableLength, so every value
                // fills the whole column length. varchar, nvarchar, text and ntext keep it.
                text.VariableLength = column.NativeTypeName.Contains("var") || column.NativeTypeName.Contains("text");
            }
            if (generator is VarBinaryRandomGenerator)
            {
                ((VarBinaryRandomGenerator)generator).MaxDbLength = length;
                // Set by property name, so this only has an effect if the generator exposes
                // VariableLength. Only "binary" counts as fixed length.
                PropertyControlHelper.SetValueEx(generator, "VariableLength", column.NativeTypeName != "binary");
            }
            if (generator is VarCharRegExpGenerator)
                ((VarCharRegExpGenerator)generator).MaxDbLength = length;
            // The range is set only when precision exceeds scale, meaning the type has integer
            // digits.
            if (generator is DecimalRandomGenerator && column.Precision > column.Scale)
            {
                // The bound is all nines in the integer digits, capped at 28 digits to stay within
                // decimal. Example: decimal(5,2) gives 10^3 - 1 = 999, so values fall between -999
                // and 999.
                decimal limit = (decimal)Math.Pow(10, Math.Min(column.Precision - column.Scale, 28)) - 1;
                ((DecimalRandomGenerator)generator).MinValue = new System.Data.SqlTypes.SqlDecimal(-limit);
                ((DecimalRandomGenerator)generator).MaxValue = new System.Data.SqlTypes.SqlDecimal(limit);
            }
        }

        /// <summary>
        /// Gives every column of the table its generator: none for server-assigned values, an incremental one from
        /// the seed for identity and integer primary keys, the check constraint's bounds where it has one, else a
        /// predefined data set its name suggests, else random values
        /// </summary>
        public void SetupTable(Table table, IConnection connection, IScripting scripting)
        {
            // The table is stored in the static field before any column is handled, for the
            // constraint and predefined code that runs below.
            GeneratorFactory.table = table;
            foreach (Column c in table.Generator.Columns)
            {
                SqlColumn column = c.BaseColumn;
                IGenerator generator = null;
                // Incremental is the kind recorded for the identity and integer-key branches. The
                // other branches overwrite it.
                var kind = DataGeneratorProject.GeneratorType.GT_INCREMENTAL;
                // Computed, timestamp and generated-always columns get no generator and are
                // unchecked, so nothing is written to them. The cast assumes every column here is
                // a Sql2016Column.
                if (column.IsComputed || column.IsTimestamp || ((Sql2016Column)column).GeneratedAlwaysType > 0)
                {
                    c.GeneratorType = DataGeneratorProject.GeneratorType.GT_SERVERASSIGNED;
                    c.Checked = false;
                }
                else if (column.IsIdentity)
                    generator = SetupIdentityGenerator(c, connection);
                else if (column.InPrimaryKey && IsIntegerType(column.NativeTypeName) && column.Parent.Columns.Count(k => k.InPrimaryKey) == 1)
                    generator = SetupPrimeryKeyGenerator(c, connection);
                else
                {
                    // A check constraint is tried before any predefined or random choice. Its
                    // result may be a regex generator (kind GT_REGEXP) or a random one
                    // (GT_RANDOM).
                    if (c.CheckConstraint != null)
                    {
                        try
                        {
                            generator = SetupByConstrains(c, c.CheckConstraint, connection);
                            kind = generator is IRegExpGenerator ? DataGeneratorProject.GeneratorType.GT_REGEXP : DataGeneratorProject.GeneratorType.GT_RANDOM;
                        }
                        catch (Exception e)
                        {
                            // A constraint that cannot be applied is only logged at Info level.
                            // The generator stays null and the column falls through to the
                            // predefined or random choice below.
                            Logging.Log.d(string.Format("Check constraint {0} not applied: {1}", c.CheckConstraint.Name, e.Message), Logging.LogLevel.Info, e);
                        }
                    }
                    if (generator == null)
                    {
                        // A predefined data set is used only when the match has a real Area. A
                        // match with Areas.None falls back to a random generator for the column's
                        // type.
                        IPredefinedGenerator predefined = PredefinedConditions.CheckConditions(c);
                        kind = predefined != null && predefined.Area != Areas.None ? DataGeneratorProject.GeneratorType.GT_PREDEFINED : DataGeneratorProject.GeneratorType.GT_RANDOM;
                        generator = kind == DataGeneratorProject.GeneratorType.GT_PREDEFINED ? predefined : GetGenerator(c, kind);
                    }
                }
                if (generator != null)
                {
                    c.Generator = generator;
                    c.GeneratorType = kind;
                    // The column counts as unique here when it is marked unique or belongs to the
                    // primary key, including a composite key.
                    generator.SetValuesFromParent(generator, table, column.IsNullable, c.IsUnique || column.InPrimaryKey);
                }
            }
        }

        /// <summary>
        /// Gives the foreign key columns of the table the values of the columns they reference: those the parent's
        /// generator makes, or, on a live database when the parent is not generated, the parent's existing rows
        /// </summary>
        public void SetupTableFk(List<Table> tables, Table table)
        {
            // The project's table list is published to ForeignKeyHelper before any key is set up.
            ForeignKeyHelper.Tables = tables;
            // Null unless the project's connection is a SqlDbConnection. Without one, keys whose
            // parent is not generated are skipped.
            var live = DataGeneratorProject.Connection as SqlDbConnection;
            foreach (SqlForeignKey fk in table.BaseTable.ForeignKeys)
            {
                // Only a parent that is itself checked for generation can supply the values its
                // generator produces.
                Table parent = tables.FirstOrDefault(t => t.BaseTable == fk.RefTable && t.Checked);
                if (parent == null && live == null)
                    continue;
                for (int i = 0; i < fk.FKColumns.Count; i++)
                {
                    // Columns are paired by position: FKColumns[i] references RefColumns[i]. A key
                    // column that is missing from the generator, is an identity, or has a type not
                    // in the table map keeps its current generator.
                    Column c = table.Generator.Columns.FirstOrDefault(col => col.BaseColumn == fk.FKColumns[i]);
                    Type generatorType;
                    if (c == null || c.BaseColumn.IsIdentity || !TYPE_TO_TABLE_MAPPER.TryGetValue(c.BaseColumn.NativeTypeName, out generatorType))
                        continue;
                    var source = (ITableGenerator)Activator.CreateInstance(generatorType);
                    source.TableName = fk.RefTable.QualifiedName;
                    // The source column is written as "[Table].[Column]", with each part escaped
                    // and bracketed.
                    source.ColumnName = QuoteName(fk.RefTable.Name) + "." + QuoteName(fk.RefColumns[i].Name);
                    source.Source = SourceType.Table;
                    source.SelectedColumn = c;
                    // The connection is set only when no generated parent exists. The source then
                    // reads the referenced rows already in the database instead of the parent
                    // generator's output.
                    if (parent == null)
                        source.Connection = live.SqlConnectionObj;
                    // Loop is turned on only for columns that need not be unique, so such columns
                    // may reuse the parent's values. Unique columns take each parent value at most
                    // once.
                    bool unique = c.IsUnique || c.BaseColumn.InPrimaryKey;
                    var generator = new ForeignKeyGenerator(fk, source) { SelectedColumn = c };
                    generator.SetValuesFromParent(generator, table, c.BaseColumn.IsNullable, unique);
                    generator.Loop = !unique;
                    generator.Shuffle = table.Shuffle;
                    c.Generator = generator;
                    c.GeneratorType = DataGeneratorProject.GeneratorType.GT_FOREIGNKEY;
                }
            }
        }

        /// <summary>
        /// Before a live generation into a table that keeps its rows: the keys go on after the ones there
        /// </summary>
        public void SetupTableForUnique(Table table, SqlConnection connection)
        {
            // This only applies when the table keeps its existing rows. A table that is cleared
            // first keeps its generators unchanged.
            if (!table.ClearData)
                RefreshTable(table, new SqlDbConnection(connection));
        }

        /// <summary>
        /// Lets identity and integer key generators start after the table's highest value
        /// </summary>
        public void RefreshTable(Table table, IConnection connection)
        {
            // Only incremental columns are rebuilt. A key column switched by the user to another
            // kind is left alone.
            foreach (Column c in table.Generator.Columns.Where(col => col.Generator != null
                && col.GeneratorType == DataGeneratorProject.GeneratorType.GT_INCREMENTAL && col.BaseColumn != null))
            {
                // Identity columns are checked before primary key membership. An incremental
                // column that is neither gets null and keeps its current generator.
                IGenerator generator = c.BaseColumn.IsIdentity ? SetupIdentityGenerator(c, connection)
                    : c.BaseColumn.InPrimaryKey ? SetupPrimeryKeyGenerator(c, connection) : null;
                if (generator != null)
                {
                    // Rebuilt key generators are always marked unique.
                    generator.SetValuesFromParent(generator, table, c.BaseColumn.IsNullable, true);
                    c.Generator = generator;
                }
            }
        }

        /// <summary>
        /// How many different values the column's generator can give (int.MaxValue when it is not bounded);
        /// with withNull a NULL counts as one more where the column allows it
        /// </summary>
        public static int GetMaxUniqueCount(Column column, bool withNull)
        {
            IGenerator generator = column.Generator;
            // The count is held in a long so that adding the NULL below cannot overflow, even from
            // int.MaxValue. It is clamped back on return.
            long count = int.MaxValue;
            if (generator is BitRandomGenerator)
                count = 2;
            else if (generator is IListGenerator)
            {
                // A list generator counts its distinct values, so duplicate list entries count
                // once.
                var values = new HashSet<object>();
                for (System.Collections.IEnumerator list = ((IListGenerator)generator).GetListData(); list.MoveNext();)
                    values.Add(list.Current);
                count = values.Count;
            }
            else if (generator != null)
            {
                object min = generator.GetType().GetProperty("MinValue")?.GetValue(generator);
                object max = generator.GetType().GetProperty("MaxValue")?.GetValue(generator);
                // The MinValue/MaxValue span is used only for integer column types read by
                // reflection. Decimal generators and non-integer types stay unbounded. Example:
                // tinyint with 0 and 255 gives 256, or 257 with withNull on a nullable column.
                if (min != null && max != null && IsIntegerType(column.BaseColumn.NativeTypeName) && !(generator is DecimalRandomGenerator))
                    count = (long)Math.Min(Convert.ToDecimal(max, CultureInfo.InvariantCulture) - Convert.ToDecimal(min, CultureInfo.InvariantCulture) + 1, int.MaxValue);
            }
            if (withNull && column.BaseColumn != null && column.BaseColumn.IsNullable)
                count++;
            return (int)Math.Min(count, int.MaxValue);
        }

        /// <summary>
        /// Parses a constraint body into an expression tree through the server parser.
        /// </summary>
        public ExpressionNode GetNode(string body)
        {
            return ServerParser.ScriptTools.GetExpressionTree(body);
        }

        /// <summary>
        /// Produces the "[name]" form that IsColumn compares against and SetupTableFk uses to build
        /// its source column name.
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + EscapeIdentifier(name) + "]";
        }

        private static bool IsIntegerType(string nativeType)
        {
            return nativeType == "bigint" || nativeType == "int" || nativeType == "smallint" || nativeType == "tinyint";
        }

        private static bool IsNumericType(string nativeType)
        {
            return s_numericTypes.Contains(nativeType);
        }

        private static bool IsCharType(string nativeType)
        {
            return s_charTypes.Contains(nativeType);
        }

        private static bool IsDateTimeType(string nativeType)
        {
            return s_dateTimeTypes.Contains(nativeType);
        }

        private static bool IsTimeType(string nativeType)
        {
            return nativeType == "time";
        }

        private static bool IsSupportedComparator(string op)
        {
            return s_comparators.Contains(op);
        }

        private static bool IsColumn(Column c, ExpressionNode node)
        {
            // Matches only an identifier whose text equals the bracketed column name, ignoring
            // case.
            return node is IdentifierNode && string.Equals(node.Value, QuoteName(c.BaseColumn.Name), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The side of a comparison that is not the column; null when neither side is the column
        /// </summary>
        private static ExpressionNode FindValue(Column c, ExpressionNode node)
        {
            // Nodes with fewer than two children cannot be a comparison and yield no value.
            if (node.Childs.Count < 2)
                return null;
            if (IsColumn(c, node.Childs[0]))
                return node.Childs[1];
            if (IsColumn(c, node.Childs[1]))
                return node.Childs[0];
            return null;
        }

        /// <summary>
        /// The comparison as "column op value"
        /// </summary>
        private static string ColumnFirst(Column c, ExpressionNode node)
        {
            if (IsColumn(c, node.Childs[0]))
                return node.Value;
            // The operator is mirrored when the column is on the right. Example: "5 < [Age]"
            // becomes ">", meaning Age > 5.
            switch (node.Value)
            {
                case ">": return "<";
                case ">=": return "<=";
                case "<": return ">";
                case "<=": return ">=";
                default: return node.Value;
            }
        }

        /// <summary>
        /// Narrows a random generator's MinValue/MaxValue to a comparison with a number
        /// </summary>
        private static void SetupRandomBounds(Column c, BaseRandomGenerator rnd, ExpressionNode node, string nativeType)
        {
            ExpressionNode value = FindValue(c, node);
            decimal bound;
            // Only a plain constant that parses as an invariant-culture number narrows the range.
            // Anything else leaves the bounds unchanged.
            if (!(value is ConstantNode) || !decimal.TryParse(value.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out bound))
                return;
            // Strict comparisons move integer bounds by one. Example: "[Qty] > 10" gives MinValue
            // 11 on int but MinValue 10 on decimal, where step is 0.
            decimal step = IsIntegerType(nativeType) ? 1 : 0;
            switch (ColumnFirst(c, node))
            {
                case ">": PropertyControlHelper.SetValueEx(rnd, "MinValue", bound + step); break;
                case ">=": PropertyControlHelper.SetValueEx(rnd, "MinValue", bound); break;
                case "<": PropertyControlHelper.SetValueEx(rnd, "MaxValue", bound - step); break;
                case "<=": PropertyControlHelper.SetValueEx(rnd, "MaxValue", bound); break;
            }
        }

        /// <summary>
        /// Both directions use the same range builder, because the operator read through
        /// ColumnFirst already carries the direction.
        /// </summary>
        private static bool SetupRegexpLess(Column c, IRegExpGenerator reg, ExpressionNode node, string nativeType)
        {
            return SetupRegexpRange(c, reg, node, ColumnFirst(c, node));
        }

        private static bool SetupRegexpMore(Column c, IRegExpGenerator reg, ExpressionNode node, string nativeType)
        {
            return SetupRegexpRange(c, reg, node, ColumnFirst(c, node));
        }

        /// <summary>
        /// One character above or below a one-character bound, in the bound's series (A-Z, a-z or 0-9)
        /// </summary>
        private static bool SetupRegexpRange(Column c, IRegExpGenerator reg, ExpressionNode node, string op)
        {
            ExpressionNode value = FindValue(c, node);
            // Quotes are stripped, so "'C'" becomes "C". Bounds longer than one character return
            // false and leave RegExp unchanged.
            string bound = value == null ? null : value.Value.Replace("'", "");
            if (bound == null || bound.Length != 1)
                return false;
            char b = bound[0];
            // The series is chosen from the bound's own class: digits, lower case, or anything
            // else treated as upper case.
            char first = char.IsDigit(b) ? '0' : char.IsLower(b) ? 'a' : 'A';
            char last = char.IsDigit(b) ? '9' : char.IsLower(b) ? 'z' : 'Z';
            // Example: "> 'C'" gives "[D-Z]", and "<= '5'" gives "[0-5]".
            string range = op.StartsWith(">")
                ? string.Format("[{0}-{1}]", op == ">" ? (char)(b + 1) : b, last)
                : string.Format("[{0}-{1}]", first, op == "<" ? (char)(b - 1) : b);
            // Each further comparison is added as an alternative, so two constraints produce
            // "[D-Z]|[0-5]" rather than an intersection.
            reg.RegExp = string.IsNullOrEmpty(reg.RegExp) ? range : reg.RegExp + "|" + range;
            return true;
        }
    }
}
