/*
 * Builds each generated value from the values of other columns in the same row. GetTableData walks
 * deep copies of the source columns' generators in step to build rows, and GetValue passes each
 * row to a processor delegate that the sub type selects. The initials sub type reduces two values
 * to their first letters. The formula sub types parse the formula string into an expression tree,
 * cache it by its text, and evaluate it recursively through eval and its eval helpers. Setting
 * GeneratorSubType resizes and clears columnNames and columnGens, so column names must be assigned
 * afterwards. Static fields carry state between the eval helpers, so every instance shares them
 * and their order of assignment matters.
 */
using SelsaRen.Common.Dependency;
using SelsaRen.DataGenerator.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using InvalidOperationException = SelsaRen.Common.Dependency.InvalidOperationException;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class CrossColumnGenerator : BaseDataSourceGenerator<object, object[]>
    {
        #region constants

        /// <summary>
        /// In each template, [ColumnN] is the placeholder that SetColumnName renames. Subtracting a
        /// date yields days (see evalMinus), so dividing by 365.25 gives years: for example, 7305
        /// days / 365.25 = 20.
        /// </summary>
        public const string TEMPLATE_AGE = "(DateTime.Now - [Column0])/365.25";
        /// <summary>
        /// Uses the same day count as the age template, divided by 365 and compared with 18, so the
        /// result is a bool.
        /// </summary>
        public const string TEMPLATE_VOTE = "((DateTime.Now - [Column0])/365) >= 18.00";
        /// <summary>
        /// SetupByCrossColumn replaces "(x)" here with a signed offset and swaps AddHours for
        /// AddDays.
        /// </summary>
        public const string TEMPLATE_CALCULATION = "[Column0].AddHours(x)";
        public const string TEMPLATE_GREATER_THAN = "[Column0] > x";
        public const string TEMPLATE_LESS_THAN = "[Column0] < x";
        /// <summary>
        /// Two columns: the first as a percentage of the second, rounded to two places by evalMul.
        /// </summary>
        public const string TEMPLATE_PERCENT = "([Column0] / [Column1]) * 100";

        #endregion

        #region variables
        /// <summary>
        /// Parsed expression trees, keyed by the exact formula text. Each edit to Formula adds a
        /// new key on the next evaluation, and earlier entries stay in the dictionary.
        /// </summary>
        protected Dictionary<string, ExpressionNode> formulaCache = new Dictionary<string, ExpressionNode>();

        /// <summary>
        /// Changed only by setArrSize; ReadElement uses it as the number of reader fields to copy.
        /// </summary>
        protected int columnCount;

        protected System.Data.SqlClient.SqlConnection connection;

        protected string tableName;

        /// <summary>
        /// formulaTemplate keeps the sub type's template as it was; formula is the working copy
        /// whose placeholders SetColumnName rewrites, and it is the text that gets evaluated.
        /// </summary>
        protected string formulaTemplate;
        protected string formula;
        /// <summary>
        /// Excluded from XML serialization; the ColumnNames array property exposes the same values.
        /// The list's index order is the order of values in each row passed to the processors.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<string> columnNames = new List<string>();

        protected CrossColumnGeneratorType generatorSubType;

        /// <summary>
        /// Chosen by the sub type and called once per row by GetValue.
        /// </summary>
        protected ValueProcessor processor;

        /// <summary>
        /// Parallel to columnNames: the generator at index i produces the values for the column
        /// named at index i.
        /// </summary>
        protected List<IGenerator> columnGens = new List<IGenerator>();

        /// <summary>
        /// Only the initials sub type reads this.
        /// </summary>
        protected bool includeDots;

        #endregion

        #region properties

        public bool IncludeDots
        {
            get
            {
                return this.includeDots;
            }
            // Rebuilds the processor only for the initials sub type, so a formula sub type keeps
            // its eval processor when this flag changes.
            set
            {
                this.includeDots = value;

                if (this.generatorSubType == CrossColumnGeneratorType.TYPE_INITIALS)
                {
                    if (this.IncludeDots)
                    {
                        this.processor = new ValueProcessor(InitialsProcessorWithDots);
                    }
                    else
                    {
                        this.processor = new ValueProcessor(InitialsProcessorWithoutDots);
                    }
                }

                this.RaisePropertyChanged("IncludeDots");
            }
        }

        public CrossColumnGeneratorType GeneratorSubType
        {
            get
            {
                return this.generatorSubType;
            }
            set
            {
                // The setter works only on a real change, because refreshProcessor calls
                // setArrSize, which wipes the column names and generators and also resets Formula.
                if (this.generatorSubType != value)
                {
                    this.generatorSubType = value;
                    this.refreshProcessor();
                    this.RaisePropertyChanged("GeneratorSubType");
                }
            }
        }

        public string FormulaTemplate
        {
            get
            {
                return this.formulaTemplate;
            }
            set
            {
                this.formulaTemplate = value;
                this.RaisePropertyChanged("FormulaTemplate");
            }
        }

        public string Formula
        {
            get
            {
                return this.formula;
            }
            set
            {
                this.formula = value;
                this.RaisePropertyChanged("Formula");
            }
        }

        public int ColumnCount
        {
            get
            {
                return this.columnCount;
            }
        }

        /// <summary>
        /// The source columns' names, as a project file keeps them: read back after the sub type has sized the list
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string[] ColumnNames
        {
            get
            {
                return this.columnNames.ToArray();
            }
            set
            {
                // Copies only up to the shorter of the two lengths. With a list of size 2 and
                // three incoming names, the third is dropped. Formula and the generators are not
                // touched.
                for (int i = 0; i < value.Length && i < this.columnNames.Count; i++)
                {
                    this.columnNames[i] = value[i];
                }
            }
        }

        #endregion

        #region constructors

        public CrossColumnGenerator()
        {
            // If the field's default value already equals TYPE_INITIALS, the setter skips
            // refreshProcessor. Calling it directly here guarantees that the lists are sized to 2
            // and the processor is set.
            this.GeneratorSubType = CrossColumnGeneratorType.TYPE_INITIALS;
            this.refreshProcessor();
        }

        #endregion

        #region public Methods

        public string GetColumnName(int idx)
        {
            // Throws ArgumentOutOfRangeException when idx is not below the size that the sub type
            // set.
            return this.columnNames[idx];
        }

        /// <summary>
        /// Stores the name and generator for one column and renames that column's placeholder in
        /// Formula. An unset name counts as "ColumnN", which matches the templates. With several
        /// columns, the column at index 0 replaces the first occurrence and later columns replace
        /// the last one. For example, SetColumnName(1, "Price", g) on the percent template gives
        /// "([Column0] / [Price]) * 100". With one column, every occurrence is renamed. If the old
        /// placeholder is not found, Formula stays the same. With a null Formula, only the lists
        /// change.
        /// </summary>
        public void SetColumnName(int idx, string val, IGenerator gen)
        {
            string oldName = this.columnNames[idx];
            if (null == oldName)
            {
                oldName = string.Format("Column{0}", idx);
            }

            this.columnNames[idx] = val;
            this.columnGens[idx] = gen;

            if (this.Formula != null)
            {
                oldName = string.Format("[{0}]", oldName);
                if (this.columnCount > 1)
                {
                    int idxInFormula = -1;
                    if (idx == 0)
                    {
                        idxInFormula = this.Formula.IndexOf(oldName);
                    }
                    else
                    {
                        idxInFormula = this.Formula.LastIndexOf(oldName);
                    }
                    if (idxInFormula != -1)
                    {
                        this.Formula = this.Formula.Substring(0, idxInFormula) + string.Format("[{0}]", val) + this.Formula.Substring(idxInFormula + oldName.Length);
                    }
                }
                else
                {
                    this.Formula = this.Formula.Replace(oldName, string.Format("[{0}]", val));
                }
            }
        }

        #endregion

        #region private Methods

        protected override object GetValue(object[] item)
        {
            // item holds one row from srcValues, with values in the same order as columnNames.
            return this.processor(this.formulaCache, this.formula, this.columnNames, item, this.generatorSubType);
        }

        protected override void FillSrcValues()
        {
            this.srcValues = this.GetTableData();
        }

        /// <summary>
        /// Receives the Increment property of the first column's generator when GetTableData finds
        /// an incremental source.
        /// </summary>
        public static object KeepIncrement { get; set; } = null;

        public static bool IsIncremental { get; set; } = false;

        /// <summary>
        /// Reads a public property by reflection. A failure, such as a null src or a missing
        /// property, is swallowed, and KeepIncrement then gets a new plain object rather than null.
        /// </summary>
        public static void GetPropValue(object src, string propName)
        {
            object yourValue = new object();
            try
            {
                PropertyInfo pi = src.GetType().GetProperty(propName);
                yourValue = pi.GetValue(src, null);
            }
            catch(Exception)
            {

            }
            KeepIncrement = yourValue;
        }

        internal object[][] GetTableData()
        {
            List<object[]> arrayResult = new List<object[]>();

            // the source columns' generators as they are now (also after the project is opened again)
            var table = ForeignKeyHelper.Tables == null || SelectedColumn == null ? null : ForeignKeyHelper.Tables.FirstOrDefault(t => t.BaseTable == SelectedColumn.BaseColumn.Parent);
            // Refreshes each column's generator from the table generator's column whose ToString
            // equals the stored name. Names with no match keep the generator they already had.
            for (int i = 0; table != null && i < this.columnNames.Count; i++)
            {
                var source = table.Generator.Columns.FirstOrDefault(c => c.ToString() == this.columnNames[i]);
                if (source != null)
                {
                    this.columnGens[i] = source.Generator;
                }
            }

            // A column with no generator gives no rows at all, rather than rows with gaps.
            if (this.columnGens.Any(g => null == g))
            {
                return new object[0][];
            }
            // Detection relies on the generator's ToString text; the other generators are not
            // inspected.
            if(columnGens[0].ToString().Equals("Incremental"))
            {
                GetPropValue(columnGens[0], "Increment");
                IsIncremental = true;
            }
            else
            {
                IsIncremental = false;
            }

            // Each generator is deep-copied, so enumerating here does not advance the generator
            // the column itself uses. A foreign key generator is swapped for the generator of the
            // table it references before copying. Every copy is enumerated through
            // GetGeneratedData(-1).
            List<IEnumerator> enumerators = this.columnGens.Select(generator => DeepCopyHelper.DeepCopy<IGenerator>(this.GetReferencedGenerator(generator)).GetGeneratedData(-1)).ToList();

            List<object> elements = new List<object>();
            // Stops as soon as any enumerator is null or exhausted, so the row count is the length
            // of the shortest source. All evaluates in order, so on that final step the
            // enumerators after the failing one are not advanced.
            while (enumerators.All(enumerator => null != enumerator && enumerator.MoveNext()))
            {
                elements.Clear();
                elements.AddRange(enumerators.Select<IEnumerator, object>(enumerator => enumerator.Current));
                // ToArray copies the buffer, which makes it safe to reuse elements for the next
                // row.
                arrayResult.Add(elements.ToArray());

                // The inherited count caps the rows. Because at least one row has been added by
                // this point, a count of zero or less never matches and the sources run until one
                // ends.
                if (count == arrayResult.Count)
                {
                    break;
                }
            }

            return arrayResult.ToArray();
        }

        private IGenerator GetReferencedGenerator(IGenerator generator)
        {
            // Any other generator type is returned as it is.
            if (generator is ForeignKeyGenerator)
            {
                return (generator as ForeignKeyGenerator).TableGenerator;
            }
            else
            {
                return generator;
            }
        }

        protected virtual object[] ReadElement(System.Data.SqlClient.SqlDataReader reader)
        {
            // Copies the first columnCount fields by ordinal, so the query's column order must
            // match columnNames.
            object[] result = new object[this.columnCount];

            for (int i = 0; i < this.columnCount; i++)
            {
                result[i] = reader[i];
            }
            return result;
        }

        protected void setArrSize(int size)
        {
            // Replaces both lists with size null entries; the previous names and generators are
            // lost, not carried over.
            this.columnCount = size;
            this.columnNames.Clear();
            this.columnNames.AddRange(Enumerable.Repeat<string>(null, size));
            this.columnGens.Clear();
            this.columnGens.AddRange(Enumerable.Repeat<IGenerator>(null, size));
        }

        protected virtual void refreshProcessor()
        {
            // Each formula case sizes the lists first, then resets both FormulaTemplate and
            // Formula to the template. The initials case leaves Formula as it was. A value with no
            // case changes nothing.
            switch (this.generatorSubType)
            {
                case CrossColumnGeneratorType.TYPE_INITIALS:
                    this.setArrSize(2);
                    if (this.IncludeDots)
                    {
                        this.processor = new ValueProcessor(InitialsProcessorWithDots);
                    }
                    else
                    {
                        this.processor = new ValueProcessor(InitialsProcessorWithoutDots);
                    }
                    return;
                case CrossColumnGeneratorType.TYPE_AGE:
                    this.setArrSize(1);
                    this.FormulaTemplate = TEMPLATE_AGE;
                    this.Formula = TEMPLATE_AGE;
                    this.processor = new ValueProcessor(BaseEvalProcessor);
                    return;
                case CrossColumnGeneratorType.TYPE_VOTE:
                    this.setArrSize(1);
                    this.FormulaTemplate = TEMPLATE_VOTE;
                    this.Formula = TEMPLATE_VOTE;
                    this.processor = new ValueProcessor(BaseEvalProcessor);
                    return;
                case CrossColumnGeneratorType.TYPE_CALCULATION:
                    this.setArrSize(1);
                    this.FormulaTemplate = TEMPLATE_CALCULATION;
                    this.Formula = TEMPLATE_CALCULATION;
                    this.processor = new ValueProcessor(BaseEvalProcessor);
                    return;
                case CrossColumnGeneratorType.TYPE_GREATER_THAN:
                    this.setArrSize(1);
                    this.FormulaTemplate = TEMPLATE_GREATER_THAN;
                    this.Formula = TEMPLATE_GREATER_THAN;
                    this.processor = new ValueProcessor(BaseEvalProcessor);
                    return;
                case CrossColumnGeneratorType.TYPE_LESS_THAN:
                    this.setArrSize(1);
                    this.FormulaTemplate = TEMPLATE_LESS_THAN;
                    this.Formula = TEMPLATE_LESS_THAN;
                    this.processor = new ValueProcessor(BaseEvalProcessor);
                    return;
                case CrossColumnGeneratorType.TYPE_PERCENT:
                    this.setArrSize(2);
                    this.FormulaTemplate = TEMPLATE_PERCENT;
                    this.Formula = TEMPLATE_PERCENT;
                    this.processor = new ValueProcessor(BaseEvalProcessor);
                    return;
            }
        }

        /// <summary>
        /// Common signature so that GetValue can call any processor. The initials processors use
        /// only item.
        /// </summary>
        protected delegate Object ValueProcessor(Dictionary<string, ExpressionNode> formulaCache, string formula, List<string> columnNames, object[] item, CrossColumnGeneratorType genType);

        /// <summary>
        /// Uses the first character of each value. {"Anna", "Frank"} gives "A. F.", {null, "Frank"}
        /// gives "F.", and two nulls give null. An empty string value throws
        /// IndexOutOfRangeException at [0], and item must hold at least two entries.
        /// </summary>
        private static object InitialsProcessorWithDots(Dictionary<string, ExpressionNode> formulaCache, string formula, List<string> columnNames, object[] item, CrossColumnGeneratorType genType)
        {
            //result example: A. F.
            if (null == item[0] && null == item[1])
            {
                return null;
            }

            StringBuilder result = new StringBuilder();
            if (item[0] != null)
            {
                result.Append(item[0].ToString()[0]);
                result.Append('.');
            }

            if (item[1] != null)
            {
                if (result.Length > 0)
                {
                    result.Append(' ');
                }
                result.Append(item[1].ToString()[0]);
                result.Append('.');
            }
            return result.ToString();
        }

        /// <summary>
        /// Same rules as the dotted version: {"Anna", "Frank"} gives "A F" and {"Anna", null} gives
        /// "A".
        /// </summary>
        private static object InitialsProcessorWithoutDots(Dictionary<string, ExpressionNode> formulaCache, string formula, List<string> columnNames, object[] item, CrossColumnGeneratorType genType)
        {
            //result example: A F
            if (null == item[0] && null == item[1])
            {
                return null;
            }

            StringBuilder result = new System.Text.StringBuilder();

            if (item[0] != null)
            {
                result.Append(item[0].ToString()[0]);
            }

            if(item[1] != null)
            {
                if (result.Length > 0)
                {
                    result.Append(' ');
                }
                result.Append(item[1].ToString()[0]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Shared by all instances. BaseEvalProcessor sets both on every call, and the comparison
        /// helpers read them through Return.
        /// </summary>
        static List<string> ReturnParts;
        static bool s_isReturn = false;

        private static object BaseEvalProcessor(Dictionary<string, ExpressionNode> formulaCache, string formula, List<string> columnNames, object[] item, CrossColumnGeneratorType genType)
        {
            // Dots split off return clauses. For "[Age] > 18.return(adult, minor)", parts[1] is
            // "return(adult, minor)". Only parts[1] is checked, so dots earlier in the text, as in
            // DateTime.Now or a decimal like 18.00, give a second segment without "return", and no
            // clause is taken.
            string[] parts = formula.Split('.');
            ReturnParts = new List<string>();

            if (parts.Length > 1 && parts[1].ToLower().Contains("return"))
            {
                for (int partIdx = 1; partIdx < parts.Length; partIdx++)
                {
                    ReturnParts.Add(parts[partIdx]);
                }
                s_isReturn = true;
            }
            else
            {
                s_isReturn = false;
            }

            ExpressionNode root = null;
            // The whole formula string, return clauses included, is the cache key and the parser
            // input.
            if (formulaCache.ContainsKey(formula))
            {
                root = formulaCache[formula];
            }
            else
            {
                root = ServerParser.ScriptTools.GetExpressionTree(formula);
                formulaCache.Add(formula, root);
            }


            return eval(root, columnNames, item);
        }

        /// <summary>
        /// Checks whether the value is an integral type: sbyte, byte, short, ushort, int, uint, long or ulong.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool CheckIfNumericWithoutMantissa(object value)
        {
            // Integral types only: decimal, double, float and SqlDecimal all give false.
            return value is sbyte
                       || value is byte
                       || value is short
                       || value is ushort
                       || value is int
                       || value is uint
                       || value is long
                       || value is ulong;
        }

        /// <summary>
        /// Whether the left operand of the current operation is an integral type.
        /// </summary>
        public static bool IsNumericWithoutMantissa { get; set; } = false;

        public static object eval(ExpressionNode node, List<string> columnNames, object[] item)
        {
            object result = null;

            // Children are evaluated before the operator is applied, so nested operators have
            // finished before IsNumericWithoutMantissa is set for this one.
            if (node is OperatorNode)
            {
                object left = eval(node.Childs[0], columnNames, item);
                object right = null;
                if (node.Childs.Count > 1)
                {
                    right = eval(node.Childs[1], columnNames, item);
                }
                try
                {
                    // When a value is not a bool, the cast throws and the empty catch lets control
                    // fall through to the arithmetic block. There, "and" and "or" match nothing
                    // and end in the unknown-operator branch.
                    if (node.Value.ToLower().CompareTo("and") == 0)
                    {
                        return (bool)left & (bool)right;
                    }
                    else if (node.Value.ToLower().CompareTo("or") == 0)
                    {
                        return (bool)left | (bool)right;
                    }
                }
                catch { }

                try
                {
                    // The arithmetic helpers read this static flag instead of a parameter, so it
                    // must be set immediately before each dispatch.
                    IsNumericWithoutMantissa = CheckIfNumericWithoutMantissa(left);

                    if (node.Value.CompareTo("+") == 0)
                    {
                        return evalPlus(left, right);
                    }
                    else if (node.Value.CompareTo("-") == 0)
                    {
                        // A "-" node with one child is a unary minus, and the result is always
                        // decimal.
                        if (node.Childs.Count == 1)
                        {
                            return -Convert.ToDecimal(left);
                        }
                        return evalMinus(left, right);
                    }
                    else if (node.Value.CompareTo("/") == 0)
                    {
                        return evalDiv(left, right);
                    }
                    else if (node.Value.CompareTo("*") == 0)
                    {
                        return evalMul(left, right);
                    }
                    else if (node.Value.CompareTo(">") == 0)
                    {
                        return evalMoreEquals(left, right, false);
                    }
                    else if (node.Value.CompareTo(">=") == 0)
                    {
                        return evalMoreEquals(left, right, true);
                    }
                    else if (node.Value.CompareTo("<") == 0)
                    {
                        return evalLessEquals(left, right, false);
                    }
                    else if (node.Value.CompareTo("<=") == 0)
                    {
                        return evalLessEquals(left, right, true);
                    }
                    else if (node.Value.CompareTo("=") == 0)
                    {
                        return evalEqualsOrNot(left, right, true);
                    }
                    else if (node.Value.CompareTo("!=") == 0)
                    {
                        return evalEqualsOrNot(left, right, false);
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format("Unknown operator: {0}", node.Value));
                    }
                }
                catch (BaseException e)
                {
                    throw e;
                }
                catch (InvalidCastException e)
                {
                    throw new InvalidArgumentException("Invalid argument",e);
                }
                catch
                {
                    throw new ParsingException();
                }
            }
            else if (node is ConstantNode)
            {
                // Numeric literals are always decimal, so comparisons and arithmetic with
                // constants use decimal.
                return Convert.ToDecimal(node.Value);
            }
            else if (node is FunctionNode)
            {
                return evalFunction(node, columnNames, item);
            }
            else if (node is IdentifierNode)
            {
                return evalColumn(node, columnNames, item);
            }
            else if (node is ExpressionParameterNode)
            {
                return evalParam(node, columnNames, item);
            }

            // Node types that none of the branches recognise give null.
            return result;
        }

        public static object evalPlus(object left, object right)
        {
            object result = null;
            // Adding to a date is rejected here; date offsets go through the AddDays-style
            // functions in evalFunction.
            if (left is DateTime)
            {
                throw new InvalidOperationException();
            }
            else
            {
                if (IsNumericWithoutMantissa)
                {
                    result = Convert.ToDecimal(left) + Convert.ToDecimal(right);
                }
                else
                {
                    // A non-integral left value must be a decimal or SqlDecimal. A double left
                    // value throws InvalidCastException, which eval turns into
                    // InvalidArgumentException. A null left value fails when unboxed.
                    result = (left is decimal ? (decimal)left : ((System.Data.SqlTypes.SqlDecimal)left).Value) + Convert.ToDecimal(right);
                }
            }
            return result;
        }

        public static object evalMinus(object left, object right)
        {
            object result = null;


            DateTime dt1;
            // Strings that parse as dates are treated as dates, so quoted date columns can be
            // subtracted.
            if (left is string && DateTime.TryParse((string)left, out dt1))
            {
                left = dt1;
            }

            DateTime dt2;
            if (right is string && DateTime.TryParse((string)right, out dt2))
            {
                right = dt2;
            }

            if (left is DateTime)
            {
                // Date minus date gives the day count as a double: 2000-01-31 minus 2000-01-01
                // gives 30.0. A non-date right side throws InvalidCastException.
                result = (Convert.ToDateTime(left) - Convert.ToDateTime(right)).TotalDays;
            }
            else
            {
                if (IsNumericWithoutMantissa)
                {
                    result = Convert.ToDecimal(left) - Convert.ToDecimal(right);
                }
                else
                {
                    result = (left is decimal ? (decimal)left : ((System.Data.SqlTypes.SqlDecimal)left).Value) - Convert.ToDecimal(right);
                }
            }
            return result;
        }

        public static object evalMul(object left, object right)
        {
            object result = null;
            if (left is DateTime)
            {
                throw new InvalidOperationException();
            }
            else
            {
                if (IsNumericWithoutMantissa)
                {
                    // Products are rounded to two places with Math.Round's default to-even rule.
                    // In the percent template, 1 / 3 * 100 gives 33.33.
                    result = Math.Round(Convert.ToDecimal(left) * Convert.ToDecimal(right), 2);
                }
                else
                {
                    result = Math.Round((left is decimal ? (decimal)left : ((System.Data.SqlTypes.SqlDecimal)left).Value) * Convert.ToDecimal(right), 2);
                }
            }
            return result;
        }

        public static object evalDiv(object left, object right)
        {
            object result = null;
            if (left is DateTime)
            {
                throw new InvalidOperationException();
            }
            else if (left is TimeSpan)
            {
                // A TimeSpan is divided as its total days, in decimal.
                result = (decimal)((TimeSpan)left).TotalDays / Convert.ToDecimal(right);
            }
            else
            {
                try
                {
                    if (IsNumericWithoutMantissa)
                    {
                        result = Convert.ToDecimal(left) / Convert.ToDecimal(right);
                    }
                    else
                    {
                        // Double is accepted here so that the day count from evalMinus can be
                        // divided; in the age template, 7305.0 / 365.25 gives 20.
                        result = (left is decimal || left is double ? Convert.ToDecimal(left) : ((System.Data.SqlTypes.SqlDecimal)left).Value) / Convert.ToDecimal(right);
                    }
                }
                catch (DivideByZeroException)
                {
                    // A zero divisor gives null for the row instead of an exception.
                    result = null;
                }
            }
            return result;
        }

        public static object evalMoreEquals(object left, object right, bool isEquals)
        {
            object result = null;

            DateTime dt1;
            if (left is string && DateTime.TryParse((string)left, out dt1))
            {
                left = dt1;
            }

            DateTime dt2;
            if (right is string && DateTime.TryParse((string)right, out dt2))
            {
                right = dt2;
            }

            // Dates are compared when either side is a date. Otherwise both sides go through
            // Convert.ToDecimal, which turns null, such as an unknown column, into 0.
            if (left is DateTime || right is DateTime)
            {
                if (isEquals)
                {
                    // While return clauses are pending, the bool goes through Return, which can
                    // give a string from the clause instead of a bool.
                    return s_isReturn ? Return(Convert.ToDateTime(left) >= Convert.ToDateTime(right)) : (object)(Convert.ToDateTime(left) >= Convert.ToDateTime(right));
                }
                else
                {
                    return s_isReturn ? Return(Convert.ToDateTime(left) > Convert.ToDateTime(right)) : (object)(Convert.ToDateTime(left) > Convert.ToDateTime(right));
                }
            }
            else
            {
                if (isEquals)
                {
                    result = s_isReturn ? Return(Convert.ToDecimal(left) >= Convert.ToDecimal(right)) : (Convert.ToDecimal(left) >= Convert.ToDecimal(right));
                }
                else
                {
                    result = s_isReturn ? Return(Convert.ToDecimal(left) > Convert.ToDecimal(right)) : (Convert.ToDecimal(left) > Convert.ToDecimal(right));
                }
            }
            return result;
        }

        private static object Return(bool isTrue)
        {
            // Cleared first, so only the first comparison in a formula uses the clauses. The
            // comparisons evaluated inside this method then return plain bools rather than calling
            // back into Return.
            s_isReturn = false;
            try
            {
                for (int i = 0; i < ReturnParts.Count; i++)
                {
                    // "return(adult, minor)" splits into "return", "adult, minor" and "". The text
                    // before the comma is the true value and the text after it is the false value.
                    string[] statementParts = ReturnParts[i].Split('(', ')');
                    if (statementParts.Length > 1)
                    {
                        var trueValue = statementParts[1].Split(',')[0].TrimEnd().TrimStart();
                        var falseValue = statementParts[1].Split(',')[1].TrimEnd().TrimStart();
                        // The last clause gives the chosen text. An earlier clause builds "chosen
                        // value + text after ')'" and evaluates it, and a bool result becomes the
                        // condition for the next clause. With "return(5, 1) > 3" followed by
                        // "return(yes, no)" and a true condition, "5 > 3" is true and the result
                        // is "yes".
                        if (i == ReturnParts.Count - 1)
                        {
                            //this statement should be the last since there is no return 
                            return isTrue ? trueValue : falseValue;
                        }
                        else
                        {
                            string expression = "";
                            if (isTrue)
                            {
                                expression = $"{trueValue} {statementParts[2]}";
                            }
                            else
                            {
                                expression = $"{falseValue} {statementParts[2]}";
                            }
                            // There is no row here, so column names in a clause resolve to null.
                            var result = eval(ServerParser.ScriptTools.GetExpressionTree(expression), new List<string>(), null);
                            if (result is bool)
                            {
                                isTrue = (bool)result;
                            }
                        }
                    }
                }
                return isTrue;
            }
            catch
            {
                return isTrue;
            }
        }

        public static object evalLessEquals(object left, object right, bool isEquals)
        {
            object result = null;

            DateTime dt1;
            if (left is string && DateTime.TryParse((string)left, out dt1))
            {
                left = dt1;
            }

            DateTime dt2;
            if (right is string && DateTime.TryParse((string)right, out dt2))
            {
                right = dt2;
            }

            // Only a left-side date selects date comparison. A date on the right alone reaches
            // Convert.ToDecimal, which throws InvalidCastException for DateTime.
            if (left is DateTime)
            {
                if (isEquals)
                {
                    return s_isReturn ? Return(Convert.ToDateTime(left) <= Convert.ToDateTime(right)) : (object)(Convert.ToDateTime(left) <= Convert.ToDateTime(right));
                }
                else
                {
                    return s_isReturn ? Return(Convert.ToDateTime(left) < Convert.ToDateTime(right)) : (object)(Convert.ToDateTime(left) < Convert.ToDateTime(right));
                }
            }
            else
            {
                if (isEquals)
                {
                    result = s_isReturn ? Return(Convert.ToDecimal(left) <= Convert.ToDecimal(right)) : (object)(Convert.ToDecimal(left) <= Convert.ToDecimal(right));
                }
                else
                {
                    result = s_isReturn ? Return(Convert.ToDecimal(left) < Convert.ToDecimal(right)) : (object)(Convert.ToDecimal(left) < Convert.ToDecimal(right));
                }
            }
            return result;
        }

        public static object evalEqualsOrNot(object left, object right, bool isEquals)
        {
            object result = null;

            DateTime dt1;
            if (left is string && DateTime.TryParse((string)left, out dt1))
            {
                left = dt1;
            }

            DateTime dt2;
            if (right is string && DateTime.TryParse((string)right, out dt2))
            {
                right = dt2;
            }

            // Unlike the ordering comparisons, equality never goes through Return, so its result
            // is always a bool.
            if (left is DateTime)
            {
                if (isEquals)
                {
                    return Convert.ToDateTime(left) == Convert.ToDateTime(right);
                }
                else
                {
                    return Convert.ToDateTime(left) != Convert.ToDateTime(right);
                }
            }
            else
            {
                if (isEquals)
                {
                    result = Convert.ToDecimal(left) == Convert.ToDecimal(right);
                }
                else
                {
                    result = Convert.ToDecimal(left) != Convert.ToDecimal(right);
                }
            }
            return result;
        }

        public static object evalPredefine(ExpressionNode node, List<string> columnNames, object[] item)
        {
            IdentifierNode idNode = node as IdentifierNode;

            // Both parts are matched case-insensitively, so "datetime.now" works too. Every other
            // object-qualified name throws.
            if (idNode.ObjectName.ToLower().CompareTo("datetime") == 0 && idNode.Value.ToLower().CompareTo("now") == 0)
            {
                return DateTime.Now;
            }

            throw new InvalidOperationException(string.Format("Not supported opeartion:{0}", node.Expression));
        }

        public static object evalParam(ExpressionNode node, List<string> columnNames, object[] item)
        {
            try
            {
                decimal result = 0;
                // For a "-" parameter, the full expression is parsed with its spaces removed, so
                // "- 5" gives -5. Parsing uses the current culture's number format.
                if ("-".Equals(node.Value))
                {
                    result = Convert.ToDecimal(node.Expression.Replace(" ", ""));
                }
                else
                {
                    result = Convert.ToDecimal(node.Value);
                }

                return result;
            }
            catch (FormatException)
            {
                throw new InvalidArgumentException(string.Format("Invalid parameter:{0}", node.Expression));
            }
        }

        public static object evalColumn(ExpressionNode node, List<string> columnNames, object[] item)
        {
            if (node is ExpressionParameterNode)
            {
                return evalPredefine(node, columnNames, item);
            }
            var identityNode = node as IdentifierNode;
            // A qualified name, such as DateTime.Now, goes to evalPredefine.
            if (!string.IsNullOrEmpty(identityNode.ObjectName))
            {
                return evalPredefine(node, columnNames, item);
            }
            else
            {
                DateTime dt1;
                // After quotes are stripped, a value that parses as a date becomes a date literal.
                // A column whose name parses as a date is therefore never looked up.
                if (DateTime.TryParse(identityNode.Value.Replace("\"", ""), out dt1))
                {
                    return dt1;
                }
                else
                {
                    return getColumn(identityNode.Value, columnNames, item);
                }
            }
        }

        public static object getColumn(string colName, List<string> columnNames, object[] item)
        {
            // Brackets are stripped and the name must match exactly, including case. An unknown
            // name gives null rather than an exception.
            int colIdx = columnNames.IndexOf(colName.Replace("[", "").Replace("]", ""));
            if (-1 == colIdx)
            {
                return null;
            }

            return item[colIdx];
        }

        /// <summary>
        /// Handles the call form Column.Func(arg): SchemaName names the column and ObjectName names
        /// the function. One child is evaluated into arg. With several children, args gets their
        /// raw Value strings.
        /// </summary>
        public static object evalFunction(ExpressionNode node, List<string> columnNames, object[] item)
        {
            FunctionNode funcNode = node as FunctionNode;
            object result = null;

            object column = getColumn(funcNode.SchemaName, columnNames, item);
            object arg = null;
            object[] args = null;

            if (funcNode.Childs.Count == 1)
            {
                arg = eval(funcNode.Childs[0], columnNames, item);
            }
            else if (funcNode.Childs.Count > 1)
            {
                args = new object[funcNode.Childs.Count];
                for (int i = 0; i < funcNode.Childs.Count; i++)
                {
                    args[i] = funcNode.Childs[i].Value;
                }
            }

            DateTime dt1;
            if (column is string && DateTime.TryParse((string)column, out dt1))
            {
                column = dt1;
            }

            DateTime dt;
            // When the column is not a date, date functions offset the current time instead.
            dt = column is DateTime ? (DateTime)column : DateTime.Now;
            string funcName = null == funcNode.ObjectName ? null : funcNode.ObjectName.ToLower();
            try
            {
                // The string functions run first and return early. A null column value throws
                // NullReferenceException here, and that exception is not converted by this method.
                if ("tolower".Equals(funcName))
                {
                    column = column.ToString().ToLower();
                    result = column;
                }
                if ("toupper".Equals(funcName))
                {
                    column = column.ToString().ToUpper();
                    result = column;
                }
                if ("length".Equals(funcName))
                {
                    column = column.ToString().Length;
                    result = column;
                }
                if ("reverse".Equals(funcName))
                {
                    char[] charArr = column.ToString().ToCharArray();
                    Array.Reverse(charArr);
                    column = new string(charArr);
                    result = column;
                }
                if ("shuffle".Equals(funcName))
                {
                    string original = column.ToString();
                    Random random = new Random();
                    // OrderBy is stable and sorts false before true, so characters with an odd
                    // random draw move to the front and each group keeps its order. For "abcd"
                    // with keys T, F, F, T, the result is "bcad".
                    column = new string(original.ToCharArray().OrderBy(s => (random.Next(original.Length) % 2) == 0).ToArray());
                    result = column;
                }
                if (result != null)
                {
                    return result;
                }

                if ("random".Equals(funcName))
                {
                    int min;
                    int max = 0;

                    // The bounds may come in either order and are truncated to int. The upper
                    // bound is exclusive, so 10 with 3 gives 3 to 9, and equal bounds give that
                    // value.
                    min = (int)Math.Min(Convert.ToDouble(column), Convert.ToDouble(arg));
                    max = (int)Math.Max(Convert.ToDouble(column), Convert.ToDouble(arg));
                    Random rd = new Random();
                    result = rd.Next(min, max);
                }
                if (result != null)
                {
                    return result;
                }

                if ("addhours".Equals(funcName))
                {
                    result = dt.AddHours(Convert.ToDouble(arg));
                }
                else if ("adddays".Equals(funcName))
                {
                    result = dt.AddDays(Convert.ToDouble(arg));
                }
                else if ("addmonths".Equals(funcName))
                {
                    result = dt.AddMonths(Convert.ToInt32(arg));
                }
                else if ("addyears".Equals(funcName))
                {
                    result = dt.AddYears(Convert.ToInt32(arg));
                }
                else if ("totaldays".Equals(funcName))
                {
                    // totaldays expects its argument to evaluate to a TimeSpan.
                    result = ((TimeSpan)arg).TotalDays;
                }
                else if ("now".Equals(funcName))
                {
                    result = DateTime.Now;
                }
                else
                {
                    // Every remaining function name needs a numeric column; a null column converts
                    // to 0. A name matching no branch gives null.
                    decimal num = 0;

                    try
                    {
                        num = Convert.ToDecimal(column);
                    }
                    catch (FormatException)
                    {
                        throw new InvalidArgumentException(string.Format("Invalid parameter:{0}", node.Expression));
                    }
                    if ("abs".Equals(funcName))
                    {
                        // A double column keeps double precision; other numeric columns use
                        // decimal.
                        if ((column is double))
                        {
                            result = Math.Abs(Convert.ToDouble(column));
                        }
                        else
                        {
                            result = Math.Abs(num);
                        }
                    }
                    else if ("factorial".Equals(funcName))
                    {
                        double dNum = Convert.ToDouble(column);
                        int iRes = 1;
                        // Multiplies up to the column value, so 5 gives 120, 4.5 gives 24, and 1
                        // or less gives 1.
                        for (int i = 2; i <= dNum; ++i)
                        {
                            iRes *= i;
                        }
                        result = iRes;
                    }
                    else if ("pow".Equals(funcName))
                    {
                        result = Math.Pow(Convert.ToDouble(column), Convert.ToDouble(arg));
                    }
                    else if ("sqrt".Equals(funcName))
                    {
                        result = Math.Sqrt(Convert.ToDouble(column));
                    }
                    else if ("max".Equals(funcName))
                    {
                        if ((column is double))
                        {
                            result = Math.Max(Convert.ToDouble(column), Convert.ToDouble(arg));
                        }
                        else
                        {
                            result = Math.Max(num, Convert.ToDecimal(arg));
                        }
                    }
                    else if ("min".Equals(funcName))
                    {
                        if ((column is double))
                        {
                            result = Math.Min(Convert.ToDouble(column), Convert.ToDouble(arg));
                        }
                        else
                        {
                            result = Math.Min(num, Convert.ToDecimal(arg));
                        }
                    }
                    else if ("exp".Equals(funcName))
                    {
                        result = Math.Exp((double)num);
                    }
                    else if ("sin".Equals(funcName))
                    {
                        result = Math.Sin((double)num);
                    }
                    else if ("cos".Equals(funcName))
                    {
                        result = Math.Cos((double)num);
                    }
                    else if ("log".Equals(funcName))
                    {
                        result = Math.Log((double)num);
                    }
                }
            }
            catch (FormatException)
            {
                throw new InvalidArgumentException(string.Format("Invalid parameter:{0}", null == arg ? node.Expression : arg.ToString()));
            }


            return result;
        }

        internal CrossColumnGenerator SetupByCrossColumn(SelsaRen.DataGenerator.Objects.Column refColumn, ExpressionNode node)
        {
            // Only date-manipulation columns are set up; every other column leaves this generator
            // as it is. The formula is traced as "[Column0].AddHours(x)", then
            // "[Column0].AddHours(-5)" for < or <=, then "[Column0].AddDays(-5)". SetColumnName
            // then renames "[Column0]" to the column's name.
            if (refColumn.BaseColumn.ClassOfThisNativeType == Common.Scripting.ClassOfNativeType.CONST_DATE_TIME_MANIPULATION)
            {
                this.GeneratorSubType = CrossColumnGeneratorType.TYPE_CALCULATION;
                FormulaTemplate = TEMPLATE_CALCULATION;
                Formula = FormulaTemplate.Replace("(x)", GetValues(node)).Replace("AddHours", "AddDays");

                // A reference column without a generator gets a random one, so that GetTableData
                // has a source to enumerate.
                if (refColumn.Generator == null)
                {
                    refColumn.Generator = GeneratorFactory.Instance.GetGenerator(refColumn, DataGeneratorProject.GeneratorType.GT_RANDOM);
                }


                this.SetColumnName(0, refColumn.ToString(), refColumn.Generator);
            }

            return this;
        }

        public override string ToString()
        {
            // Display name for the generator.
            return "Cross column";
        }

        #endregion

        string GetValues(ExpressionNode node)
        {
            // Less-than comparisons produce a negative day offset; every other operator produces a
            // positive one.
            if ("<".Equals(node.Value) || "<=".Equals(node.Value))
            {
                return "(-5)";
            }
            else
            {
                return "(5)";
            }
        }

      
    }
}
