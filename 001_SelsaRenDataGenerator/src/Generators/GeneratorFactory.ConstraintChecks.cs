/*
 * Checks a column's generator settings against the column's SQL check constraint, and builds
 * generators whose ranges or patterns come from such a constraint. Each CheckConstraint* method
 * compares one kind of setting (incremental range, regular expressions, value lists, CSV or
 * predefined values, table query results) with constraint bounds or patterns. It returns an empty
 * string when they fit, or a message from CheckConstraintMessage. SetupByConstrains parses the
 * constraint body into an ExpressionNode tree and picks a random or regular-expression generator
 * by native type. It then walks the tree, narrowing random bounds or appending "|"-separated
 * alternatives to the shared RegExp property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.Common.Dependency;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    public partial class GeneratorFactory
    {
        /// <summary>
        /// Returns empty only when both generator bounds fall inside the inclusive constraint range
        /// and the generator max exceeds a threshold built from min and increment. Otherwise it
        /// returns a violation message.
        /// </summary>
        private static string CheckConstraintofTypeIncrement<T>(Column column, T colGeneratorMinVal, T colGeneratorMaxVal, T checkConstraintMinVal, T checkConstraintMaxVal, T incrementVal) where T : struct, IComparable
        {
            string message = string.Empty;

            try
            {
                // T has no arithmetic operators as a generic parameter, so dynamic is used. For
                // numbers the threshold is min times increment: min 2, increment 3 gives 6, so max
                // must be above 6.
                dynamic maxVal = (dynamic)colGeneratorMinVal * incrementVal;
                // Dates and time spans cannot be multiplied, so their threshold is min plus
                // increment instead.
                if (typeof(T) == typeof(DateTime) || typeof(T) == typeof(TimeSpan))
                {
                    maxVal = (dynamic)colGeneratorMinVal + incrementVal;
                }
                // Multiplying two bytes through dynamic yields an int, and byte.CompareTo(object)
                // needs a byte argument, so the threshold is cast back.
                if (typeof(T) == typeof(byte))
                {
                    maxVal = (byte)maxVal;
                }

                if (colGeneratorMinVal.CompareTo(checkConstraintMinVal) >= 0 && colGeneratorMaxVal.CompareTo(checkConstraintMinVal) >= 0 &&
                    colGeneratorMinVal.CompareTo(checkConstraintMaxVal) <= 0 && colGeneratorMaxVal.CompareTo(checkConstraintMaxVal) <= 0 &&
                    colGeneratorMaxVal.CompareTo(maxVal) > 0)
                {
                    return message;
                }

                // The message names the generator range, for example "Incremental(1-100)".
                return CheckConstraintMessage(column, "Incremental(" + colGeneratorMinVal.ToString() + "-" + colGeneratorMaxVal.ToString() + ")");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Compares patterns case-insensitively. Because &amp;&amp; binds tighter than ||, a
        /// message is returned when neither list contains the other, or when the column has more
        /// patterns. Column {a,b,c} against constraint {A,B} fails on count; column {a} against
        /// {A,B} passes.
        /// </summary>
        private static string CheckConstraintOfTypeStringRegExp(Column column, IEnumerable<string> columnRegExp, IEnumerable<string> constraintRegExp)
        {
            string message = string.Empty;

            try
            {
                if (!columnRegExp.All(exp => constraintRegExp.Select(c => c.ToLower()).Contains(exp.ToLower())) &&
                    !constraintRegExp.All(exp => columnRegExp.Select(c=> c.ToLower()).Contains(exp.ToLower())) || columnRegExp.Count() > constraintRegExp.Count())
                {
                    return CheckConstraintMessage(column, "RegExp(" + string.Join("|", columnRegExp) + ")");
                }
            }
            catch (Exception e)
            {
                throw;
            }

            return message;
        }

        /// <summary>
        /// Each tuple's Item1 holds list values as strings, converted to T with Convert.ChangeType;
        /// Item2 and Item3 are not read here. The first tuple holding a value outside the inclusive
        /// constraint range causes a message. With bounds 1..10 and items "5","12" the result is
        /// "List(Value:12)". Conversion exceptions propagate to the caller.
        /// </summary>
        private static string CheckConstraintOfTypeNumericList<T>(Column column, List<Tuple<List<string>, List<int>, int>> listVal, T checkConstraintMinVal, T checkConstraintMaxVal) where T : struct, IComparable
        {
            string message = string.Empty;

            try
            {
                var inListValue = listVal.Find(tuple => tuple.Item1.Any(item => checkConstraintMinVal.CompareTo((T)Convert.ChangeType(item, typeof(T))) > 0
                                                                || checkConstraintMaxVal.CompareTo((T)Convert.ChangeType(item, typeof(T))) < 0));
                if (inListValue != null)
                {
                    // Searches the found tuple again to get the offending value itself for the
                    // message.
                    var invalidParam = inListValue.Item1.Find(item => checkConstraintMinVal.CompareTo((T)Convert.ChangeType(item, typeof(T))) > 0
                                                    || checkConstraintMaxVal.CompareTo((T)Convert.ChangeType(item, typeof(T))) < 0);

                    return CheckConstraintMessage(column, "List(Value:" + invalidParam + ")");
                }
            }
            catch (Exception e)
            {
                throw;
            }

            return message;
        }

        /// <summary>
        /// Rejects a tuple when its values are not all in regExpression and regExpression is not
        /// all in its values. Membership here is case-sensitive, unlike the regexp check above, and
        /// the message carries no value.
        /// </summary>
        private static string CheckConstraintOfTypeStringList(Column column, List<Tuple<List<string>, List<int>, int>> listVal, IEnumerable<string> regExpression)
        {
            string message = string.Empty;

            try
            {
                if (listVal.Any(tuple => (!tuple.Item1.All(item => regExpression.Contains(item)))  
                    && !regExpression.All(item => tuple.Item1.Contains(item))))
                {
                    return CheckConstraintMessage(column, "List(Value:)");
                }
            }
            catch (Exception e)
            {
                throw;
            }

            return message;
        }

        /// <summary>
        /// Unlike the list and table checks, the bounds here are exclusive: each value must be
        /// strictly above min and strictly below max. With bounds 0 and 10, the value "10" is
        /// reported.
        /// </summary>
        private static string CheckConstraintofTypeCSVandPredefined<T>(Column column, List<string> columnVal, T checkConstraintMinVal, T checkConstraintMaxVal, String type) where T : struct, IComparable
        {
            string message = string.Empty;

            try
            {
                // TimeSpan does not implement IConvertible, so Convert.ChangeType cannot produce
                // it and TimeSpan.Parse is used instead.
                if (typeof(T) == typeof(TimeSpan))
                {
                    var invalidParam = columnVal.Find(value => !(checkConstraintMinVal.CompareTo(TimeSpan.Parse(value)) < 0 && checkConstraintMaxVal.CompareTo(TimeSpan.Parse(value)) > 0));
                    if (invalidParam != null)
                    {
                        return CheckConstraintMessage(column, type + "(" + invalidParam.ToString() + ")");
                    }
                }
                else if (columnVal.Any(value => !(checkConstraintMinVal.CompareTo((T)Convert.ChangeType(value, typeof(T))) < 0
                                            && checkConstraintMaxVal.CompareTo((T)Convert.ChangeType(value, typeof(T))) > 0)))
                {
                    // Repeats the Any predicate with Find to get the first failing value for the
                    // message.
                    var invalidParam = columnVal.Find(value => !(checkConstraintMinVal.CompareTo((T)Convert.ChangeType(value, typeof(T))) < 0
                                                                && checkConstraintMaxVal.CompareTo((T)Convert.ChangeType(value, typeof(T))) > 0));
                    return CheckConstraintMessage(column, type + "(Value:" + invalidParam.ToString() + ")");
                }
            }
            catch (OverflowException overflowEx)
            {
                // Overflow during conversion, such as "300" into a byte, becomes a
                // NotSupportedException with fixed text. Every other failure is rewrapped as
                // NotSupportedException carrying the original message.
                throw new NotSupportedException("Values Are Out of Range");
            }
            catch (Exception ex)
            {
                throw new NotSupportedException(ex.Message);
            }

            return message;
        }

        /// <summary>
        /// Values come from a query as objects and are converted to T. The bounds are inclusive,
        /// and the first value outside them is reported with the given type label.
        /// </summary>
        private static string CheckConstraintOfTypeTableQuery<T>(Column column, List<object> columnVal, T checkConstraintMinVal, T checkConstraintMaxVal, string type) where T : struct, IComparable
        {
            string message = string.Empty;

            try
            {
                var invalidParam = columnVal.Find(value => checkConstraintMinVal.CompareTo((T)Convert.ChangeType(value, typeof(T))) > 0
                                            || checkConstraintMaxVal.CompareTo((T)Convert.ChangeType(value, typeof(T))) < 0);

                if(invalidParam != null)
                {
                    return CheckConstraintMessage(column, type + "(Value:" + invalidParam.ToString() + ")");
                }
            }
            catch (Exception e)
            {
                throw;
            }

            return message;
        }

        /// <summary>
        /// Formats the shared violation template with the column text, the constraint body and the
        /// invalid-parameter description. column.CheckConstraint must be a SqlColumnConstraint or
        /// the cast throws.
        /// </summary>
        private static string CheckConstraintMessage(Column column, string invalidParam)
        {
            string setErrorMessage = string.Empty;

            return string.Format(CHECK_CONSTRAINT_VIOLATION_MESSAGE, column.ToString(), ((SqlColumnConstraint)column.CheckConstraint).Body, invalidParam);
        }

        /// <summary>
        /// Returns a random generator for numeric and date/time types, or a regexp generator for
        /// numeric OR-alternatives and character types. It returns null when the type matches none
        /// of these, or when a character type's constraint was not handled and the date check also
        /// does not apply.
        /// </summary>
        private static IGenerator SetupByConstrains(Column c, SqlCheckConstraint constr, IConnection connection)
        {
            // Brackets are stripped so "[int]" is tested as "int".
            string nativeType = c.BaseColumn.NativeTypeName.Replace("[", "").Replace("]", "");
            ExpressionNode l = ServerParser.ScriptTools.GetExpressionTree(((SqlColumnConstraint)constr).Body);

            if (IsNumericType(nativeType))
            {
                BaseRandomGenerator rnd = (BaseRandomGenerator)Instance.GetGenerator(c, DataGeneratorProject.GeneratorType.GT_RANDOM);
                // A single comparison at the root sets one bound directly.
                if (IsSupportedComparator(l.Value))
                {
                    SetupRandomBounds(c, rnd, l, nativeType);
                }
                // For AND, each direct comparison child narrows the bounds; nested AND nodes below
                // it are not descended.
                if ("AND".CompareTo(l.Value) == 0)
                {
                    foreach (ExpressionNode n in l.Childs)
                    {
                        if (IsSupportedComparator(n.Value))
                        {
                            SetupRandomBounds(c, rnd, n, nativeType);
                        }
                    }
                }
                // For OR, comparison children set random bounds while "=" and nested OR children
                // add regexp alternatives. "x = 1 OR x = 2" yields RegExp "1|2", so the regexp
                // generator is returned.
                if ("OR".CompareTo(l.Value) == 0)
                {
                    IRegExpGenerator reg = (IRegExpGenerator)Instance.GetGenerator(c, DataGeneratorProject.GeneratorType.GT_REGEXP);
                    foreach (ExpressionNode n in l.Childs)
                    {
                        if (IsSupportedComparator(n.Value))
                        {
                            SetupRandomBounds(c, rnd, n, nativeType);
                        }
                        else if ("=".Equals(n.Value))
                        {
                            SetupCharRegexp(c, reg, n, nativeType);
                        }
                        else if ("OR".Equals(n.Value))
                        {
                            SetupCharRegexp(c, reg, n, nativeType);
                        }
                    }

                    if (string.IsNullOrEmpty(reg.RegExp))
                    {
                        return rnd;
                    }
                    else
                    {
                        return reg;
                    }
                }

                return rnd;
            }

            if (IsCharType(nativeType))
            {
                IRegExpGenerator reg = (IRegExpGenerator)Instance.GetGenerator(c, DataGeneratorProject.GeneratorType.GT_REGEXP);
                // The default pattern below is written whenever no pattern was produced, even if r
                // is false and the regexp generator is then not returned.
                bool r = SetupCharRegexp(c, reg, l, nativeType);
                if (reg != null && string.IsNullOrEmpty(reg.RegExp))
                {
                    // Numeric-class columns use precision, others length: length 10 gives
                    // "[A-Z0-9]{1,10}".
                    int colLenPrec = c.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.ST_NT_NUMERIC ? c.BaseColumn.Precision : c.BaseColumn.Length;
                    reg.RegExp = "[A-Z0-9]%".Replace("%", "{1," + colLenPrec.ToString() + "}");
                }
                if (r)
                {
                    return reg;
                }
            }

            // Bounds are set from the tree, then an inverted range is reset before the generator
            // is returned.
            if (IsDateTimeType(nativeType))
            {
                BaseRandomGenerator rnd = (BaseRandomGenerator)Instance.GetGenerator(c, DataGeneratorProject.GeneratorType.GT_RANDOM);
                SetupDateTimeRandom(c,rnd, l, nativeType);
                CheckRandomBounds(rnd);

                return rnd;
            }

            return null;
        }

        /// <summary>
        /// When max has ended below min, the bounds are widened to the full DateTime range, or
        /// 00:00:00 to 23:59:59 for time. Generation then still works but ignores the constraint.
        /// </summary>
        private static void CheckRandomBounds(BaseRandomGenerator rnd)
        {
            if (rnd is DateRandomGenerator)
            {
                DateRandomGenerator date = (DateRandomGenerator)rnd;
                if (date.MaxValue < date.MinValue)
                {
                    Log.d("Ignoring incorrect min/max constraints");
                    date.MinValue = DateTime.MinValue;
                    date.MaxValue = DateTime.MaxValue;
                }
            }
            if (rnd is DateTime2RandomGenerator)
            {
                DateTime2RandomGenerator date = (DateTime2RandomGenerator)rnd;
                if (date.MaxValue < date.MinValue)
                {
                    Log.d("Ignoring incorrect min/max constraints");
                    date.MinValue = DateTime.MinValue;
                    date.MaxValue = DateTime.MaxValue;
                }
            }
            if (rnd is DateTimeOffsetRandomGenerator)
            {
                DateTimeOffsetRandomGenerator date = (DateTimeOffsetRandomGenerator)rnd;
                if (date.MaxValue < date.MinValue)
                {
                    Log.d("Ignoring incorrect min/max constraints");
                    date.MinValue = DateTime.MinValue;
                    date.MaxValue = DateTime.MaxValue;
                }
            }
            if (rnd is TimeRandomGenerator)
            {
                TimeRandomGenerator time = (TimeRandomGenerator)rnd;
                if (time.MaxValue < time.MinValue)
                {
                    Log.d("Ignoring incorrect min/max constraints");
                    time.MinValue = new TimeSpan(0, 0, 0);
                    time.MaxValue = new TimeSpan(23, 59, 59);
                }
            }
        }

        /// <summary>
        /// "&lt;" and "&lt;=" set MaxValue, "&gt;" and "&gt;=" set MinValue, and AND recurses into
        /// each child, so "d &gt;= A AND d &lt; B" sets both. Other operators are ignored.
        /// </summary>
        private static void SetupDateTimeRandom(Column c, BaseRandomGenerator rnd, ExpressionNode node, string nativeType)
        {
            if ("<".CompareTo(node.Value) == 0 || "<=".CompareTo(node.Value) == 0)
            {
                // When FindValue yields no node, the comparison is tried as DATEPART(YEAR, ...);
                // if that is not recognised, the node is skipped.
                ExpressionNode val = FindValue(c, node);

                DateTime valVal = DateTime.Now;
                if (val == null)
                {
                    if (!EvaluateDateTimeFuncValue(node.Childs[0], node.Childs[1], node.Value, ref valVal))
                    {
                        return;
                    }
                }
                else
                {
                    valVal = EvaluateDateTimeValue(val);
                    // Strict "<" steps back one day on [date] columns, where seconds would be
                    // lost, and one second otherwise. The DATEPART path already did its own
                    // adjustment.
                    if ("<".CompareTo(node.Value) == 0)
                    {
                        if (c.BaseColumn.TypeStatement == "[date]")
                            valVal = valVal.AddDays(-1.0);
                        else
                            valVal -= TimeSpan.FromSeconds(1.0);
                    }
                }
                // Time generators store TimeSpan bounds, so only the time of day is kept. The
                // property is set by name because the concrete generator type varies.
                if (IsTimeType(nativeType))
                {
                    PropertyControlHelper.SetValueEx(rnd, "MaxValue", valVal.TimeOfDay);
                }
                else
                {
                    PropertyControlHelper.SetValueEx(rnd, "MaxValue", valVal);
                }
            }
            if (">".CompareTo(node.Value) == 0 || ">=".CompareTo(node.Value) == 0)
            {
                ExpressionNode val1 = FindValue(c, node);
                DateTime valVal = DateTime.Now;
                if (val1 == null)
                {
                    if (!EvaluateDateTimeFuncValue(node.Childs[0], node.Childs[1], node.Value, ref valVal))
                    {
                        return;
                    }
                }
                else
                {
                    valVal = EvaluateDateTimeValue(val1);
                }
                // Strict ">" adds one second on both paths, including after DATEPART has moved to
                // the next year.
                if (">".CompareTo(node.Value) == 0)
                {
                    valVal += TimeSpan.FromSeconds(1.0);
                }
                if (IsTimeType(nativeType))
                {
                    PropertyControlHelper.SetValueEx(rnd, "MinValue", valVal.TimeOfDay);
                }
                else
                {
                    PropertyControlHelper.SetValueEx(rnd, "MinValue", valVal);
                }
            }
            if ("AND".CompareTo(node.Value) == 0)
            {
                foreach (ExpressionNode n in node.Childs)
                {
                    SetupDateTimeRandom(c, rnd, n, nativeType);
                }
            }
        }

        /// <summary>
        /// Handles "DATEPART(YEAR, col) op 'N'", with quotes removed from N. "&lt;" gives the last
        /// day of year N-1, "&gt;" gives the first day of year N+1, and other operators give the
        /// first day of year N. It returns false when the left side is not that form.
        /// </summary>
        private static bool EvaluateDateTimeFuncValue(ExpressionNode node1, ExpressionNode node2, string op, ref DateTime res)
        {
            int year = 0;
            int.TryParse(node2.Value.Replace("'", ""), out year);

            if ("[DATEPART]".CompareTo(node1.Value) == 0 && "YEAR".CompareTo(node1.Childs[0].Value.ToUpper()) == 0)
            {
                res = new DateTime(year, 1, 1);
                if ("<".CompareTo(op) == 0)
                {
                    res = res.AddDays(-1);
                }
                if (">".CompareTo(op) == 0)
                {
                    res = res.AddYears(1);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Understands DATEADD(unit, offset, base), GETDATE, and CONVERT with a yyyy-MM-dd literal;
        /// anything else is parsed as a quoted literal. A failed parse in that last branch leaves
        /// DateTime.MinValue, as TryParse sets on failure. Any exception yields the current time.
        /// </summary>
        private static DateTime EvaluateDateTimeValue(ExpressionNode value)
        {
            DateTime time = DateTime.Now;
            try
            {

                if ("[DATEADD]".CompareTo(value.Value) == 0)
                {
                    ExpressionNode abbr = value.Childs[0];
                    ExpressionNode off = value.Childs[1];
                    ExpressionNode val = value.Childs[2];

                    // The base is GETDATE or a parsed literal, falling back to now when parsing
                    // fails.
                    if ("[GETDATE]".CompareTo(val.Value) == 0)
                    {
                        time = DateTime.Now;
                    }
                    else
                    if (!DateTime.TryParse(val.Value, out time))
                    {
                        time = DateTime.Now;
                    }

                    int offset = 0;
                    int.TryParse(off.Value, out offset);

                    // A negative offset arrives as a "-" node whose grandchild holds the digits,
                    // so "-" and "5" are joined into -5.
                    if (offset.Equals(0) && off.Value.Equals("-") && off.Childs.Count > 0 && off.Childs[0].Childs.Count > 0)
                    {
                        int.TryParse(off.Value + off.Childs[0].Childs[0].Value, out offset);
                    }

                    // Unit names are matched in lowercase and case-sensitively; an unknown unit
                    // leaves the base time unchanged.
                    if ("year".CompareTo(abbr.Value) == 0)
                    {
                        time = time.AddYears(offset);
                    }
                    if ("month".CompareTo(abbr.Value) == 0)
                    {
                        time = time.AddMonths(offset);
                    }
                    if ("day".CompareTo(abbr.Value) == 0)
                    {
                        time = time.AddDays(offset);
                    }
                    if ("hour".CompareTo(abbr.Value) == 0)
                    {
                        time = time.AddHours(offset);
                    }
                    if ("minute".CompareTo(abbr.Value) == 0)
                    {
                        time = time.AddMinutes(offset);
                    }
                    if ("second".CompareTo(abbr.Value) == 0)
                    {
                        time = time.AddSeconds(offset);
                    }
                }
                else if ("[GETDATE]".CompareTo(value.Value) == 0)
                {
                    time = DateTime.Now;
                }
                else if ("CONVERT".CompareTo(value.Value) == 0)
                {
                    // The second child is the literal. If it does not match yyyy-MM-dd, ParseExact
                    // throws and the catch substitutes now.
                    time = DateTime.ParseExact(value.Childs[1].Value.ToString().Replace("'",""), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    DateTime.TryParse(value.Value.Replace("'", ""), out time);
                }
            }
            catch (Exception e)
            {
                time = DateTime.Now;
            }

            return time;
        }

        /// <summary>
        /// Builds a character-range alternative from a lower and an upper comparison child,
        /// returning false if either value or a single-character bound is missing. Strict bounds
        /// shift by one character: "&gt;= 'b' AND &lt; 'f'" gives "[B-E]|[b-e]", since letters get
        /// both cases. Digits '0' to '9' give "[0-9]".
        /// </summary>
        private static bool SetupRegexpBetween(Column c, IRegExpGenerator reg, ExpressionNode x, string nativeType)
        {
            ExpressionNode dnFrom = FindValue(c, x.Childs[0]);
            ExpressionNode dnTo = FindValue(c, x.Childs[1]);

            if (dnFrom == null)
            {
                return false;
            }
            if (dnTo == null)
            {
                return false;
            }

            string valFrom = dnFrom.Value.Replace("'", "");
            string valTo = dnTo.Value.Replace("'", "");

            if (">".CompareTo(x.Childs[0].Value) == 0) valFrom = ((char)(valFrom[0] + 1)).ToString();
            if ("<".CompareTo(x.Childs[1].Value) == 0) valTo = ((char)(valTo[0] - 1)).ToString();
            if (valFrom.Length > 1) return false;
            if (valTo.Length > 1) return false;

            string regResult = "";

            char prevChar = valFrom.ToUpper()[0];
            char nextChar = valTo.ToUpper()[0];
            if (prevChar >= 'A' && prevChar <= 'Z' && nextChar >= 'A' && nextChar <= 'Z')
            {
                regResult = string.Format("[{0}-{1}]|[{2}-{3}]", valFrom.ToUpper(), valTo.ToUpper(), valFrom.ToLower(), valTo.ToLower());
            }
            else
            {
                regResult = string.Format("[{0}-{1}]", valFrom, valTo);
            }

            // An existing pattern is kept and the new range is added as another alternative.
            if (reg.RegExp != null && reg.RegExp.Length > 0)
            {
                reg.RegExp = reg.RegExp + "|" + regResult;
            }
            else
            {
                reg.RegExp = regResult;
            }

            return true;
        }

        /// <summary>
        /// Appends the literal, with quotes removed, as another alternative. LIKE nodes also come
        /// here, and their pattern text is appended unchanged.
        /// </summary>
        private static bool SetupRegexpEquals(Column c, IRegExpGenerator reg, ExpressionNode x, string nativeType)
        {
            // An operator without two operands cannot supply a value, so it is logged and skipped.
            if (x.Childs.Count < 2)
            {
                Log.d("Ignore unrecognizeable constraints", LogLevel.Info, null);
                return false;
            }

            ExpressionNode dn = FindValue(c, x);
            if (dn == null)
            {
                return false;
            }

            string val = dn.Value.Replace("'", "");

            if (reg.RegExp != null && reg.RegExp.Length > 0)
            {
                reg.RegExp = reg.RegExp + "|" + val;
            }
            else
            {
                reg.RegExp = val;
            }

            return true;
        }

        /// <summary>
        /// Dispatches on the operator; r reports only the last branch handled. For OR it is the
        /// last child's result, while alternatives from earlier children stay in RegExp.
        /// </summary>
        private static bool SetupCharRegexp(Column c, IRegExpGenerator reg, ExpressionNode node, string nativeType)
        {
            bool r = false;
            if ("<".CompareTo(node.Value) == 0 || "<=".CompareTo(node.Value) == 0)
            {
                r = SetupRegexpLess(c, reg, node, nativeType);
            }
            if (">".CompareTo(node.Value) == 0 || ">=".CompareTo(node.Value) == 0)
            {
                r = SetupRegexpMore(c, reg, node, nativeType);
            }
            if ("=".CompareTo(node.Value) == 0)
            {
                r = SetupRegexpEquals(c, reg, node, nativeType);
            }
            if ("BETWEEN".CompareTo(node.Value) == 0)
            {
                r = SetupRegexpBetween(c, reg, node, nativeType);
            }
            // An AND shaped as a lower then an upper bound becomes a range; any other two-child
            // AND uses only its first child.
            if ("AND".CompareTo(node.Value) == 0 && node.Childs.Count == 2)
            {
                if ((node.Childs[0].Value.CompareTo(">=") == 0 || node.Childs[0].Value.CompareTo(">") == 0)
                    && (node.Childs[1].Value.CompareTo("<=") == 0 || node.Childs[1].Value.CompareTo("<") == 0))
                {
                    r = SetupRegexpBetween(c, reg, node, nativeType);
                }
                else
                {
                    r = SetupCharRegexp(c, reg, node.Childs[0], nativeType);
                }
            }
            if ("OR".CompareTo(node.Value) == 0)
            {
                foreach (ExpressionNode n in node.Childs)
                {
                    r = SetupCharRegexp(c, reg, n, nativeType);
                }
            }
            // IS NULL adds no pattern but counts as handled, so the caller's default pattern
            // applies.
            if ("IS NULL".CompareTo(node.Value) == 0)
            {
                r = true;
            }
            if ("LIKE".CompareTo(node.Value) == 0)
            {
                r = SetupRegexpEquals(c, reg, node, nativeType);
            }
            return r;
        }
    }
}
