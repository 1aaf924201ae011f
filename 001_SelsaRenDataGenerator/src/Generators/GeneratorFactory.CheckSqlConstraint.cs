/*
 * Checks a column's configured data generator against the column's SQL check constraint. It
 * returns a message naming the first offending value, or an empty string when nothing breaks the
 * check or the analysis fails. The constraint body is parsed into an expression tree to learn
 * which column it refers to. If that is another column, both columns' generators are walked in
 * step and their values compared with the operator found in the body; the numeric and money types
 * go through BreaksComparison. If it is the column itself, SetupByConstrains builds a generator
 * describing the allowed values, and its range or pattern is passed to a type-specific helper
 * along with the column generator's values or bounds. NotSupportedException reaches the caller;
 * every other exception is swallowed into an empty result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlTypes;
using SelsaRen.Common.Dependency;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Class provides method for creating proper generator
    /// </summary>
    public partial class GeneratorFactory
    {
        /// <summary>
        /// Whether a value breaks a check that compares its column with another column: greater or equal and less or
        /// equal as they read, any other comparison where the two values are equal
        /// </summary>
        private static bool BreaksComparison(Column column, object currentValue, object parentValue)
        {
            // The cast assumes CheckConstraint is a SqlColumnConstraint. Any other object makes it
            // throw InvalidCastException. Since this helper is only called inside the try block of
            // CheckSqlConstraint, that exception ends in the catch-all there, and the caller gets
            // an empty message.
            string constraintBody = ((SqlColumnConstraint)column.CheckConstraint).Body;
            // Comparer.Default orders the two boxed values through IComparable, so both must be
            // the same comparable type. For example, an Int32 compared with an Int64 makes
            // Int32.CompareTo throw ArgumentException. Comparer.Default sorts null before any
            // non-null value and treats two nulls as equal. A negative result means the current
            // value sorts before the parent value, and zero means they are equal.
            int order = Comparer.Default.Compare(currentValue, parentValue);
            // The operators are found by substring, with ">=" tested before "<=", so a body
            // holding both is read as ">=". Any other body, such as one with "<>", "<", ">" or
            // "=", falls to the equality test. Example: for "[Qty]>=[MinQty]" with current 3 and
            // parent 5, order is -1, so the value breaks the check. With current 5 and parent 5,
            // order is 0 and the value passes. For "[A]<>[B]" with 5 and 5, the equality test
            // reports a break.
            return constraintBody.Contains(">=") ? order < 0 : constraintBody.Contains("<=") ? order > 0 : order == 0;
        }

        /// <summary>
        /// Checking constraint for an update if there is a general generator
        /// </summary>
        /// <param name="column">Column</param>
        /// <param name="conn">Data connection</param>
        /// <param name="table">Table</param>
        /// <returns>Validation Message</returns>
        public static string CheckSqlConstraint(Column column,IConnection conn,Table table)
        {
            // Stays empty until a violation is found. Each assignment below is followed at once by
            // a return, so a value reaching the catch-all or the final return is still empty.
            string validationMessage = string.Empty;

            // Only NotSupportedException leaves this block to the caller. Any other failure ends
            // the check with an empty message, which looks the same as "no violation". Examples
            // are a failed cast of the constraint, a null from an "as" cast whose member is read,
            // unboxing a null, or a value type that cannot be compared.
            try
            {
                // Filled through the out parameter of IsAppropriateColumnStatic once GetNode has
                // parsed the constraint body into an expression tree. If the lookup leaves it
                // null, the ReferenceEquals test is false and the cross-column branch runs. Its
                // null guard then skips every comparison, and the method returns an empty message.
                Column columnFound = null;

                // Parsing the check constraint and creating its expression node tree
                ExpressionNode node = Instance.GetNode(((SqlColumnConstraint)column.CheckConstraint).Body);

                // Taking to which column this check constraint belong
                IsAppropriateColumnStatic(column, node, table, out columnFound);

                // Is constraint dependent to the current column or to somewhere else?
                if (!ReferenceEquals(columnFound, column))
                {
                    // If constraint depends to other column
                    if (column.Generator != null && columnFound != null)
                    {
                        // Taking generator type for column form which value should be taken
                        Type generatorType = columnFound.Generator.GetType();

                        // A cross-column generator with a formula is checked against the
                        // referenced column first. The type tests that follow are plain ifs, not
                        // else-ifs. So when this check finds nothing, the date and number blocks
                        // below still run for the same generator if it also matches one of their
                        // types.
                        if (column.Generator is CrossColumnGenerator)
                        {
                            CrossColumnGenerator generator = column.Generator as CrossColumnGenerator;
                            // With no formula there is nothing to compare in this block, and
                            // execution moves on to the type tests below.
                            if (generator.Formula != null)
                            {
                                // Materializes every row of the generator's table data so it can
                                // be scanned with LINQ. Each row is an object array, and every
                                // cell of every row takes part in the comparison, not a single
                                // chosen column.
                                List<object[]> tableFieldVal = generator.GetTableData().ToList();
                                // The formula output is used as one running sequence. The lambdas
                                // below call MoveNext once per cell, so counting cells row by row
                                // across all rows, the nth cell is paired with the nth formula
                                // value.
                                IEnumerator columnGeneratedDataOnFormula =
                                    generator.GetGeneratedData(-1);

                                // A null enumerator means the formula produced no data, and the
                                // cross-column comparison for dates is skipped.
                                if (columnGeneratedDataOnFormula != null)
                                {
                                    // The branch depends on the type of the referenced column's
                                    // generator, not on this column's. Only the two date generator
                                    // types are handled. Any other type skips the formula
                                    // comparison and goes straight to the type tests below.
                                    if (generatorType == typeof(DateTime2RandomGenerator))
                                    {
                                        // For a ">=" body, the scan looks for a cell later than
                                        // the formula value paired with it. Any stops at the first
                                        // such cell. Example: cells day 10 and day 12 against
                                        // formula values day 11 and day 13 give false for both
                                        // pairs, so nothing is reported. A cell of day 14 against
                                        // day 13 would be reported.
                                        if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(">="))
                                        {
                                            // The empty then-branch is the passing case: no cell
                                            // was later than its paired formula value, so control
                                            // falls through to the type tests below. The else
                                            // branch holds the failure.
                                            if (!tableFieldVal.Any(enmerator =>
                                                enmerator.Any(value =>
                                                {
                                                    // MoveNext runs before Current is read, so the first
                                                    // cell is paired with the first formula value rather
                                                    // than with the position before it.
                                                    columnGeneratedDataOnFormula.MoveNext();
                                                    // Both sides are cast to DateTime?. A null on either
                                                    // side makes the lifted comparison false, so that
                                                    // pair counts as passing. A cell holding a boxed
                                                    // value that is not a DateTime makes the cast throw
                                                    // InvalidCastException, which ends in the catch-all
                                                    // with an empty result.
                                                    return (DateTime?)value >
                                                           (DateTime?)columnGeneratedDataOnFormula.Current;
                                                })))
                                            {
                                            }
                                            else
                                            {
                                                // Any stopped on the offending cell, so Current is
                                                // still the formula value that cell was compared
                                                // with. That formula value, not the cell, is what
                                                // the message quotes inside "Cross Column(...)".
                                                validationMessage = CheckConstraintMessage(column, "Cross Column(" + columnGeneratedDataOnFormula.Current.ToString() + ")");
                                                return validationMessage;
                                            }
                                        }
                                        else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<=") &&
                                                 tableFieldVal.Any(enmerator =>
                                                     enmerator.Any(value =>
                                                     {
                                                         // Reached only when the body has no ">=". The scan
                                                         // itself runs only when "<=" is present, so a body
                                                         // with neither operator skips the formula
                                                         // comparison. Here the test is mirrored: a cell
                                                         // earlier than its paired formula value breaks the
                                                         // check.
                                                         columnGeneratedDataOnFormula.MoveNext();
                                                         return (DateTime?)value <
                                                                (DateTime?)columnGeneratedDataOnFormula.Current;
                                                     })))
                                        {
                                            // As in the ">=" case, the quoted value is the formula
                                            // value still current when Any stopped on the
                                            // offending cell.
                                            validationMessage = CheckConstraintMessage(column, "Cross Column(" + columnGeneratedDataOnFormula.Current.ToString() + ")");
                                            return validationMessage;
                                        }
                                    }
                                    else if (generatorType == typeof(DateRandomGenerator))
                                    {
                                        // Same two scans as the DateTime2 case. The difference is
                                        // that each cell is first converted with
                                        // Convert.ChangeType, so cells stored as strings or other
                                        // IConvertible values can be compared as dates.
                                        if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(
                                            ">="))
                                        {
                                            if (!tableFieldVal.Any(enmerator =>
                                                enmerator.Any(value =>
                                                {
                                                    // Convert.ChangeType goes through IConvertible. A
                                                    // DateTime cell passes through unchanged, and a
                                                    // string cell is parsed with the current culture. A
                                                    // null cell throws InvalidCastException, because
                                                    // null cannot become a value type. That ends in the
                                                    // catch-all with an empty result, not a passing pair
                                                    // as in the DateTime2 scan.
                                                    object dateValue = Convert.ChangeType(value, typeof(DateTime));
                                                    // The formula enumerator advances only after the
                                                    // conversion succeeds. A failed conversion aborts
                                                    // the whole check anyway, so the pairing never
                                                    // drifts.
                                                    columnGeneratedDataOnFormula.MoveNext();
                                                    return (DateTime?)dateValue >
                                                           (DateTime?)columnGeneratedDataOnFormula.Current;
                                                })))
                                            {
                                            }
                                            else
                                            {
                                                // Quotes the formula value paired with the first
                                                // cell that was later than it.
                                                validationMessage = CheckConstraintMessage(column, "Cross Column(" + columnGeneratedDataOnFormula.Current.ToString() + ")");
                                                return validationMessage;
                                            }
                                        }
                                        else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(
                                                     "<=") && tableFieldVal.Any(
                                                     enmerator =>
                                                         enmerator.Any(value =>
                                                         {
                                                             // Same conversion as in the ">=" scan, so the "<="
                                                             // test compares a DateTime built from the cell, not
                                                             // the raw object.
                                                             object dateValue = Convert.ChangeType(value, typeof(DateTime));
                                                             columnGeneratedDataOnFormula.MoveNext();
                                                             return (DateTime?)dateValue <
                                                                    (DateTime?)columnGeneratedDataOnFormula.Current;
                                                         })))
                                        {
                                            // Quotes the formula value paired with the first cell
                                            // that was earlier than it.
                                            validationMessage = CheckConstraintMessage(column, "Cross Column(" + columnGeneratedDataOnFormula.Current.ToString() + ")");
                                            return validationMessage;
                                        }
                                    }
                                }
                            }
                        }

                        // For a DateTime2 random generator, this column's sequence and the
                        // referenced column's sequence are walked in step. Each pair is tested
                        // with the operator found in the body, and the first failing pair is
                        // reported.
                        if (column.Generator is DateTime2RandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as DateTime2RandomGenerator).GetGeneratedData(-1);
                            // The referenced generator is asked with the same argument as this
                            // column's, so the nth value of each sequence forms a pair. Its type
                            // is not checked here, so its values must unbox to DateTime for the
                            // comparisons below.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // If either generator yields no enumerator, this comparison is skipped
                            // and the later type tests still run.
                            if (currentData != null && parentData != null)
                            {
                                // Operators are tested in the order ">=", then "<>", then "<=". A
                                // body with none of them, such as a plain ">" or "=", is not
                                // checked at all in the date blocks. This differs from
                                // BreaksComparison, which treats such bodies as an equality check.
                                if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(">="))
                                {
                                    // The && short-circuits, so the referenced sequence advances
                                    // only when this one had another value, and the walk stops at
                                    // the end of the shorter sequence. Example: five current
                                    // values against three referenced values compare three pairs.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // Under ">=", the current date must not be earlier than
                                        // the referenced date. Nullable lifting makes a pair with
                                        // a null on either side compare false, so that pair
                                        // passes.
                                        if (((DateTime?)currentData.Current) < ((DateTime?)parentData.Current))
                                        {
                                            // The message quotes the current column's value.
                                            // DateTime.ToString formats it with the current
                                            // culture.
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<>"))
                                {
                                    // The "<>" walk stops at the first pair whose two dates are
                                    // identical.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // These casts unbox to plain DateTime, not DateTime?. A
                                        // null value therefore throws NullReferenceException,
                                        // which the catch-all turns into an empty result. Equality
                                        // compares ticks, so two dates differing by a fraction of
                                        // a second count as different.
                                        if (((DateTime)currentData.Current) == ((DateTime)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if(((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<="))
                                {
                                    // Under "<=", the current date must not be later than the
                                    // referenced date.
                                    while (currentData.MoveNext() && parentData.MoveNext()) 
                                    {
                                        // Example: current day 20 and referenced day 18 make the
                                        // lifted ">" true, so day 20 is reported.
                                        if (((DateTime?)currentData.Current) > ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                            }
                        }

                        // An incremental DateTime2 generator gets the same three-way check. Each
                        // type test here is independent, so a generator that is an instance of
                        // several listed types is walked once for each, and the first violation
                        // returns.
                        if (column.Generator is DateTime2IncrementalGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as DateTime2IncrementalGenerator).GetGeneratedData(-1);
                            // The referenced column's values are paired by position with this
                            // column's incremental sequence. Both are read from their first
                            // element.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // A null enumerator on either side leaves this block without
                            // comparing.
                            if (currentData != null && parentData != null)
                            {
                                // ">=" wins over "<>" and "<=" when the body holds more than one
                                // operator.
                                if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(">="))
                                {
                                    // The pairing stops as soon as either sequence is exhausted.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // The current date must not precede the referenced date.
                                        // Pairs containing a null pass.
                                        if (((DateTime?)currentData.Current) < ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<>"))
                                {
                                    // For "<>", every pair must differ. The walk ends at the first
                                    // identical pair or at the end of the shorter sequence.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // Unboxing to non-nullable DateTime means a null element
                                        // throws, which ends the check with an empty message.
                                        if (((DateTime)currentData.Current) == ((DateTime)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<="))
                                {
                                    // "<=" is tested only after ">=" and "<>" have been ruled out.
                                    while (currentData.MoveNext() && parentData.MoveNext()) 
                                    {
                                        // A current date after the referenced date breaks "<=".
                                        if (((DateTime?)currentData.Current) > ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                            }
                        }

                        // An incremental date generator is checked in the same way, pairing its
                        // values with the referenced column's values by position.
                        if (column.Generator is DateIncrementalGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as DateIncrementalGenerator).GetGeneratedData(-1);
                            // The referenced generator's type is not narrowed, so a non-date value
                            // in its sequence makes a cast below throw and the result comes back
                            // empty.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both enumerators must exist for any pair to be compared.
                            if (currentData != null && parentData != null)
                            {
                                // Operators are matched as plain substrings of the body text, so
                                // one inside a string literal of the constraint would match too.
                                if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(">="))
                                {
                                    // Lockstep walk over the two sequences. The shorter one
                                    // decides how many pairs are compared.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // Under ">=", a current date earlier than its paired date
                                        // is a violation.
                                        if (((DateTime?)currentData.Current) < ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if(((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<>"))
                                {
                                    // Under "<>", identical dates are a violation.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // Non-nullable unboxing: a null element aborts the whole
                                        // check through the catch-all.
                                        if (((DateTime)currentData.Current) == ((DateTime)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if(((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<="))
                                {
                                    // Under "<=", a current date later than its paired date is a
                                    // violation.
                                    while (currentData.MoveNext() && parentData.MoveNext()) 
                                    {
                                        // Nulls on either side pass, because the lifted comparison
                                        // returns false.
                                        if (((DateTime?)currentData.Current) > ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                            }
                        }

                        // A random date generator is checked in the same way, pair by pair against
                        // the referenced column.
                        if (column.Generator is DateRandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as DateRandomGenerator).GetGeneratedData(-1);
                            // The same argument is passed to both generators, so their values line
                            // up by position.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            if (currentData != null && parentData != null)
                            {
                                // With ">=" in the body, this column's dates must be on or after
                                // the referenced dates.
                                if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(">="))
                                {
                                    // The current sequence is advanced first, so when it ends the
                                    // referenced sequence is not advanced again.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // The first earlier date is reported and the method
                                        // returns at once.
                                        if (((DateTime?)currentData.Current) < ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<>"))
                                {
                                    // With "<>", the first exact match between the two sequences
                                    // is reported.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // A null element on either side throws while unboxing, and
                                        // the check returns empty.
                                        if (((DateTime)currentData.Current) == ((DateTime)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<="))
                                {
                                    // With "<=", this column's dates must be on or before the
                                    // referenced dates.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // The first later date is reported.
                                        if (((DateTime?)currentData.Current) > ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                            }
                        }

                        // A list-based DateTime generator is checked against the referenced column
                        // in the same way. Its values come out in the order GetGeneratedData
                        // yields them.
                        if (column.Generator is DateTimeListGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as DateTimeListGenerator).GetGeneratedData(-1);
                            // Paired by position with the list values, starting from the first of
                            // each.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // A null enumerator on either side skips the list comparison.
                            if (currentData != null && parentData != null)
                            {
                                // ">=" takes precedence when the body holds several operators.
                                if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains(">="))
                                {
                                    // Stops at the end of the shorter of the two sequences.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // An earlier list date breaks ">=".
                                        if (((DateTime?)currentData.Current) < ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<>"))
                                {
                                    // Under "<>", a list date equal to its paired date breaks the
                                    // check.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // The non-nullable cast throws on null, and the outer
                                        // catch turns that into an empty message.
                                        if (((DateTime)currentData.Current) == ((DateTime)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                                else if (((SqlColumnConstraint)column.CheckConstraint).Body.Contains("<="))
                                {
                                    // Under "<=", a later list date breaks the check.
                                    while (currentData.MoveNext() && parentData.MoveNext())
                                    {
                                        // A null on either side passes this test.
                                        if (((DateTime?)currentData.Current) > ((DateTime?)parentData.Current))
                                        {
                                            validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                            return validationMessage;
                                        }
                                    }
                                }
                            }
                        }

                        // number numerice
                        if (column.Generator is IntRandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as IntRandomGenerator).GetGeneratedData(-1);
                            // For the numeric generators, the operator handling lives in
                            // BreaksComparison. That means ">=", "<=" and every other body
                            // (checked as "must not be equal") are all covered, unlike the date
                            // blocks.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both sequences must exist. Otherwise this block is skipped and the
                            // later type tests run.
                            if (currentData != null && parentData != null)
                            {
                                // Lockstep walk over the two sequences. Each pair is tested once,
                                // in order, until one sequence ends.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Example: body "[Price]<=[ListPrice]" with current 120 and
                                    // parent 100 gives Compare > 0, so 120 breaks the check and is
                                    // quoted. Both boxed values must be the same type, or
                                    // Comparer.Default throws and the result is empty.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        // The message carries only the current value, not the
                                        // referenced value it was compared with.
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // A list-based int generator is paired with the referenced column the same
                        // way, value by value.
                        if (column.Generator is IntListGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as IntListGenerator).GetGeneratedData(-1);
                            // The referenced generator is not cast, so its values must box to the
                            // same type as this column's for Comparer.Default to accept them.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped when either generator has no data enumerator.
                            if (currentData != null && parentData != null)
                            {
                                // Pairs stop at the shorter sequence. Extra values on either side
                                // are never compared.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Example for a "<>" body: current 7 and parent 7 give order
                                    // 0, so 7 is reported. Current 7 and parent 8 pass.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // For a query-backed int generator, the comparison runs against the
                        // referenced column pair by pair.
                        if (column.Generator is IntQueryGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as IntQueryGenerator).GetGeneratedData(-1);
                            // Paired by position with the query results in the order the
                            // enumerator yields them.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // A null enumerator on either side skips this block.
                            if (currentData != null && parentData != null)
                            {
                                // Walks both sequences together until one is exhausted.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // A ">=" body flags a query value smaller than its paired
                                    // value.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // For a table-backed int generator, each of its values is compared with
                        // the referenced column's value at the same position.
                        if (column.Generator is IntTableGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as IntTableGenerator).GetGeneratedData(-1);
                            // Both generators are read from the same starting position, using the
                            // same argument.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both enumerators are required for a comparison to take place.
                            if (currentData != null && parentData != null)
                            {
                                // Stops at the first violation or at the end of either sequence.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // A "<=" body flags a table value larger than its paired
                                    // value.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // For an incremental int generator, the comparison runs against the
                        // referenced column's sequence.
                        if (column.Generator is IntIncrementalGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as IntIncrementalGenerator).GetGeneratedData(-1);
                            // The referenced values pair one for one with the incremented values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped if either sequence is unavailable.
                            if (currentData != null && parentData != null)
                            {
                                // The number of pairs compared equals the length of the shorter
                                // sequence.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Example for ">=": start 1, increment 1 against parent values
                                    // 1, 3 gives pairs (1,1) passing and (2,3) failing, so 2 is
                                    // reported.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Same pairwise check for a random smallint generator. Its values box as
                        // Int16, so the referenced column must also yield Int16 values.
                        if (column.Generator is SmallIntRandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallIntRandomGenerator).GetGeneratedData(-1);
                            // Paired by position with the random smallint values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped when either enumerator is null.
                            if (currentData != null && parentData != null)
                            {
                                // Pairwise walk that ends with the shorter sequence.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // A comparison of Int16 against any other boxed type throws
                                    // ArgumentException and ends in an empty result.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Same pairwise check for a list-based smallint generator.
                        if (column.Generator is SmallIntListGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallIntListGenerator).GetGeneratedData(-1);
                            // The referenced column's values are read in step with the list.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Either enumerator being null skips the list comparison.
                            if (currentData != null && parentData != null)
                            {
                                // Each list value meets exactly one referenced value.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The operator rule comes from BreaksComparison: ">=", "<=",
                                    // or otherwise inequality.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Same pairwise check for a table-backed smallint generator.
                        if (column.Generator is SmallIntTableGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallIntTableGenerator).GetGeneratedData(-1);
                            // Paired with the table values by position.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped without data on either side.
                            if (currentData != null && parentData != null)
                            {
                                // The walk ends at the first violation or at the shorter
                                // sequence's end.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The first failing table value is quoted in the message.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Same pairwise check for a query-backed smallint generator.
                        if (column.Generator is SmallIntQueryGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallIntQueryGenerator).GetGeneratedData(-1);
                            // Query results and referenced values are matched position by
                            // position.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // A missing enumerator on either side skips the check.
                            if (currentData != null && parentData != null)
                            {
                                // Advances both sequences together.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Returns at the first query value that breaks the operator.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Same pairwise check for an incremental smallint generator.
                        if (column.Generator is SmallIntIncrementalGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallIntIncrementalGenerator).GetGeneratedData(-1);
                            // The referenced sequence is read alongside the incremented values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both sequences must be present.
                            if (currentData != null && parentData != null)
                            {
                                // Stops when either sequence has no more values.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Example for "<=": increments 10, 20 against parent 15, 15
                                    // give (10,15) passing and (20,15) failing, so 20 is quoted.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        //MONEY
                        if (column.Generator is MoneyRandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as MoneyRandomGenerator).GetGeneratedData(-1);
                            // For money values the comparison uses the boxed type the generator
                            // yields, so the referenced column must yield the same type.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped when either generator returns no enumerator.
                            if (currentData != null && parentData != null)
                            {
                                // Money values are compared pair by pair in order.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // A body without ">=" or "<=" flags equal money amounts.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // A random money generator is walked against the referenced column once
                        // more with the same pairwise rule.
                        if (column.Generator is MoneyRandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as MoneyRandomGenerator).GetGeneratedData(-1);
                            // Both generators are asked again for their data with the same
                            // argument, and pairing starts from the first value of each.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            if (currentData != null && parentData != null)
                            {
                                // The walk ends with the shorter sequence.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Breaks are detected by BreaksComparison, in the same way as
                                    // the walk above.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // For an incremental money generator, the sequence is compared pair by
                        // pair with the referenced column.
                        if (column.Generator is MoneyIncrementalGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as MoneyIncrementalGenerator).GetGeneratedData(-1);
                            // The referenced values are paired with the incremented amounts.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both sequences must exist.
                            if (currentData != null && parentData != null)
                            {
                                // Lockstep walk until either sequence ends.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The first amount that breaks the operator is quoted.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // A list of money values is compared with the referenced column by
                        // position.
                        if (column.Generator is MoneyListGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as MoneyListGenerator).GetGeneratedData(-1);
                            // Read in step with the list values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // A null enumerator on either side skips this block.
                            if (currentData != null && parentData != null)
                            {
                                // Each listed amount is tested against one referenced amount.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Returns at the first breaking amount.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Money values from a query are compared with the referenced column by
                        // position.
                        if (column.Generator is MoneyQueryGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as MoneyQueryGenerator).GetGeneratedData(-1);
                            // Paired with the query results in the order the enumerator yields
                            // them.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped when either side has no data.
                            if (currentData != null && parentData != null)
                            {
                                // Pairwise walk bounded by the shorter sequence.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The first failing query value ends the check.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Random smallmoney values are compared pair by pair with the referenced
                        // column.
                        if (column.Generator is SmallMoneyRandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallMoneyRandomGenerator).GetGeneratedData(-1);
                            // The referenced column must yield values of the same boxed type for
                            // the comparison to work.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both enumerators are required.
                            if (currentData != null && parentData != null)
                            {
                                // Stops at the end of either sequence.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Uses the same three-way operator rule as the other numeric
                                    // blocks.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Incremental smallmoney values are compared pair by pair with the
                        // referenced column.
                        if (column.Generator is SmallMoneyIncrementalGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallMoneyIncrementalGenerator).GetGeneratedData(-1);
                            // Read alongside the incremented amounts.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped if either sequence is missing.
                            if (currentData != null && parentData != null)
                            {
                                // Lockstep walk over the two sequences.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The first breaking amount is reported.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Listed smallmoney values are compared by position with the referenced
                        // column.
                        if (column.Generator is SmallMoneyListGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallMoneyListGenerator).GetGeneratedData(-1);
                            // The referenced values are matched one for one with the list.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // A null enumerator skips the comparison.
                            if (currentData != null && parentData != null)
                            {
                                // The shorter sequence sets the number of pairs.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Returns at the first violation.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }


                        // Table-backed smallmoney values are compared by position with the
                        // referenced column.
                        if (column.Generator is SmallMoneyTableGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallMoneyTableGenerator).GetGeneratedData(-1);
                            // Paired with table values from the first row onward.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both sides must provide data.
                            if (currentData != null && parentData != null)
                            {
                                // Pairwise walk until one sequence ends.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The first failing table value is quoted.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Query-backed smallmoney values are compared by position with the
                        // referenced column.
                        if (column.Generator is SmallMoneyQueryGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as SmallMoneyQueryGenerator).GetGeneratedData(-1);
                            // Query results pair one for one with the referenced values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped without both enumerators.
                            if (currentData != null && parentData != null)
                            {
                                // Stops at the first violation or at the end of data.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Same operator rule, via BreaksComparison.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Random float values are compared pair by pair. Comparer.Default orders
                        // doubles exactly, so values that differ only in the last bits count as
                        // different under "<>" bodies.
                        if (column.Generator is FloatRandomGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as FloatRandomGenerator).GetGeneratedData(-1);
                            // The referenced column must yield the same boxed floating type.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped when either side has no enumerator.
                            if (currentData != null && parentData != null)
                            {
                                // Walks the two sequences together.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // A value equal to its pair breaks a body with neither ">="
                                    // nor "<=".
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Incremental float values are compared with the referenced column by
                        // position.
                        if (column.Generator is FloatIncrementalGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as FloatIncrementalGenerator).GetGeneratedData(-1);
                            // Paired with the incremented values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both sequences must exist.
                            if (currentData != null && parentData != null)
                            {
                                // Lockstep walk bounded by the shorter sequence.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Returns at the first breaking value.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Table-backed float values are compared with the referenced column by
                        // position.
                        if (column.Generator is FloatTableGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as FloatTableGenerator).GetGeneratedData(-1);
                            // Read in step with the table values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // A missing enumerator skips the block.
                            if (currentData != null && parentData != null)
                            {
                                // Stops when either sequence ends.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The first table value that breaks the operator is quoted.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Query-backed float values are compared with the referenced column by
                        // position.
                        if (column.Generator is FloatQueryGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as FloatQueryGenerator).GetGeneratedData(-1);
                            // Paired with query results by position.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Both enumerators are required.
                            if (currentData != null && parentData != null)
                            {
                                // Pairwise walk.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // Returns at the first violation.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }

                        // Listed float values are compared with the referenced column by position.
                        if (column.Generator is FloatListGenerator)
                        {
                            // Getting current and parents generator data
                            IEnumerator currentData = (column.Generator as FloatListGenerator).GetGeneratedData(-1);
                            // Matched one for one with the list values.
                            IEnumerator parentData = columnFound.Generator.GetGeneratedData(-1);

                            // Skipped without data on either side.
                            if (currentData != null && parentData != null)
                            {
                                // The shorter sequence bounds the walk.
                                while (currentData.MoveNext() && parentData.MoveNext())
                                {
                                    // The first failing list value ends the check.
                                    if (BreaksComparison(column, currentData.Current, parentData.Current))
                                    {
                                        validationMessage = CheckConstraintMessage(column, currentData.Current.ToString());
                                        return validationMessage;
                                    }
                                }
                            }
                        }
                    }
                    // Reached with an empty message in several cases: no pair broke the check,
                    // this column or the referenced column had no generator, or this column's
                    // generator matched none of the types above. A referenced column whose
                    // Generator is null throws on GetType instead and also ends empty, through the
                    // catch-all.
                    return validationMessage;

                }
                else
                {
                    // SetupByConstrains turns the check constraint into a generator whose bounds
                    // or pattern describe the allowed values. The connection is used only here.
                    // Each branch below casts that generator with "as" to the type it expects. A
                    // mismatch yields null, and reading its members throws, which the catch-all
                    // turns into an empty message.
                    IGenerator generator = SetupByConstrains(column,
                        column.CheckConstraint, conn);

                    #region String list
                    // Each listed string is checked against the alternatives of the constraint's
                    // pattern. Splitting on '|' is a plain text split, so "A|B|C" becomes three
                    // alternatives: "A", "B" and "C".
                    if (column.Generator is VarCharListGenerator)
                    {
                        List<string> fieldValues =
                            (column.Generator as VarCharListGenerator).Values;
                        string[] regularExpression =
                            (generator as VarCharRegExpGenerator).RegExp.Split(new[] {'|'});

                        validationMessage = CheckConstraintOfTypeStringRegExp(column, fieldValues, regularExpression);
                        return validationMessage;
                    }
                    #endregion
                    #region Number
                    // Each listed value, held as a nested tuple, is checked against the constraint
                    // range. The type argument Int64 matches the bigint bounds.
                    if (column.Generator is BigIntListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as BigIntListGenerator).NestedValues;
                        BigIntRandomGenerator currentGenerator =
                            generator as BigIntRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<Int64>(column, nestedValues,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                        return validationMessage;
                    }

                    // Int list values are checked against the constraint's int range.
                    if (column.Generator is IntListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as IntListGenerator).NestedValues;
                        IntRandomGenerator currentGenerator =
                            generator as IntRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<int>(column, nestedValues,
                            currentGenerator.MinValue, currentGenerator.MaxValue);
                        return validationMessage;
                    }
                    // Smallint list values are checked with Int16 bounds.
                    if (column.Generator is SmallIntListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as SmallIntListGenerator).NestedValues;
                        SmallIntRandomGenerator currentGenerator =
                            generator as SmallIntRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<Int16>(column, nestedValues,
                            currentGenerator.MinValue, currentGenerator.MaxValue);
                        return validationMessage;
                    }
                    // For tinyint lists the constraint can come back as a range or as a pattern.
                    // Neither type returns here, and execution falls through to the later blocks.
                    if (column.Generator is TinyIntListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as TinyIntListGenerator).NestedValues;

                        // An exact GetType comparison, so a subclass of the random generator does
                        // not match here, unlike the "is" tests used elsewhere.
                        if (generator.GetType() == typeof(TinyIntRandomGenerator))
                        {
                            TinyIntRandomGenerator currentGenerator =
                                generator as TinyIntRandomGenerator;

                            validationMessage = CheckConstraintOfTypeNumericList<byte>(column, nestedValues,
                                currentGenerator.MinValue, currentGenerator.MaxValue);
                            return validationMessage;
                        }

                        // For the pattern case, the nested values go to the string-list helper
                        // with the split alternatives, not to the regexp helper used for CSV rows.
                        if (generator.GetType() == typeof(TinyIntRegExpGenerator))
                        {
                            string[] regularExpression =
                                (generator as TinyIntRegExpGenerator).RegExp.Split(new[] {'|'});
                            validationMessage = CheckConstraintOfTypeStringList(column, nestedValues,
                                regularExpression);
                            return validationMessage;
                        }
                    }
                    #endregion
                    #region Money
                    // Money list bounds and values are compared as double.
                    if (column.Generator is MoneyListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as MoneyListGenerator).NestedValues;
                        MoneyRandomGenerator currentGenerator =
                            generator as MoneyRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<double>(column, nestedValues,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                        return validationMessage;
                    }
                    // Smallmoney list bounds and values are compared as float.
                    if (column.Generator is SmallMoneyListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as SmallMoneyListGenerator).NestedValues;
                        SmallMoneyRandomGenerator currentGenerator =
                            generator as SmallMoneyRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<float>(column, nestedValues,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                        return validationMessage;
                    }
                    #endregion
                    #region Float
                    // Float list bounds are compared as double.
                    if (column.Generator is FloatListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as FloatListGenerator).NestedValues;
                        FloatRandomGenerator currentGenerator =
                            generator as FloatRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<double>(column, nestedValues,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                        return validationMessage;
                    }
                    #endregion
                    #region Decimal
                    if (column.Generator is DecimalListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as DecimalListGenerator).NestedValues;
                        DecimalRandomGenerator currentGenerator =
                            generator as DecimalRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<double>(column, nestedValues,
                                        currentGenerator.MinValue.ToDouble(), currentGenerator.MaxValue.ToDouble());
                        return validationMessage;
                    }
                    #endregion
                    #region DateTime
                    // A DateTime list can face either a DateTime2 or a date range from the
                    // constraint. Any other constraint generator falls through without returning.
                    if (column.Generator is DateTimeListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as DateTimeListGenerator).NestedValues;

                        // DateTime2 range: its MinValue and MaxValue bound the list.
                        if (generator.GetType() == typeof(DateTime2RandomGenerator))
                        {
                            DateTime2RandomGenerator currentGenerator =
                                generator as DateTime2RandomGenerator;

                            validationMessage = CheckConstraintOfTypeNumericList<DateTime>(column, nestedValues,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                            return validationMessage;
                        }

                        // Date range: the same helper, with the date generator's bounds.
                        if (generator.GetType() == typeof(DateRandomGenerator))
                        {
                            DateRandomGenerator currentGenerator =
                                generator as DateRandomGenerator;

                            validationMessage = CheckConstraintOfTypeNumericList<DateTime>(column, nestedValues,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                            return validationMessage;
                        }
                    }
                    #endregion
                    #region TimeSpan
                    // Time list values are checked against the constraint's TimeSpan range.
                    if (column.Generator is TimeListGenerator)
                    {
                        List<Tuple<List<string>, List<int>, int>> nestedValues =
                            (column.Generator as TimeListGenerator).NestedValues;
                        TimeRandomGenerator currentGenerator =
                            generator as TimeRandomGenerator;

                        validationMessage = CheckConstraintOfTypeNumericList<TimeSpan>(column, nestedValues,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                        return validationMessage;
                    }
                    #endregion
                    #region From File
                    // Every CSV row is checked as text against the alternatives of the constraint
                    // pattern.
                    if (column.Generator is VarCharCSVGenerator)
                    {
                        string[] fileRows =
                            (column.Generator as VarCharCSVGenerator).GetCSVData();
                         string[] regularExpression =
                            (generator as VarCharRegExpGenerator).RegExp.Split(new[] { '|' });

                         validationMessage = CheckConstraintOfTypeStringRegExp(column, fileRows, regularExpression);
                         return validationMessage;
                    }

                    // Int CSV rows stay as strings. The helper gets the constraint range and the
                    // label "CSV" naming the source.
                    if (column.Generator is IntCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as IntCSVGenerator).GetCSVData().ToList();

                        IntRandomGenerator currentGenerator =
                            generator as IntRandomGenerator;
                        validationMessage = CheckConstraintofTypeCSVandPredefined<Int32>(column, fileRows,
                                        currentGenerator.MinValue, currentGenerator.MaxValue,"CSV");
                        return validationMessage;
                    }
                    if (column.Generator is DecimalCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as DecimalCSVGenerator).GetCSVData().ToList();

                        DecimalRandomGenerator currentGenerator =
                            generator as DecimalRandomGenerator;

                        validationMessage = CheckConstraintofTypeCSVandPredefined<double>(column, fileRows,
                                        currentGenerator.MinValue.ToDouble(),
                                        currentGenerator.MaxValue.ToDouble(),"CSV");
                        return validationMessage;
                    }
                    // Float CSV rows are checked against double bounds.
                    if (column.Generator is FloatCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as FloatCSVGenerator).GetCSVData().ToList();

                        FloatRandomGenerator currentGenerator =
                            generator as FloatRandomGenerator;

                        validationMessage = CheckConstraintofTypeCSVandPredefined<double>(column, fileRows,
                                        currentGenerator.MinValue,
                                        currentGenerator.MaxValue,"CSV");
                        return validationMessage;
                    }
                    // Smallint CSV rows are checked against Int16 bounds.
                    if (column.Generator is SmallIntCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as SmallIntCSVGenerator).GetCSVData().ToList();

                        SmallIntRandomGenerator currentGenerator =
                            generator as SmallIntRandomGenerator;

                        validationMessage = CheckConstraintofTypeCSVandPredefined<Int16>(column, fileRows,
                                        currentGenerator.MinValue,
                                        currentGenerator.MaxValue,"CSV");
                        return validationMessage;
                    }

                    // Tinyint CSV rows face either a range or a pattern. Any other constraint
                    // generator falls through.
                    if (column.Generator is TinyIntCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as TinyIntCSVGenerator).GetCSVData().ToList();

                        // Range case: the rows are checked against byte bounds.
                        if (generator.GetType() == typeof(TinyIntRandomGenerator))
                        {
                            TinyIntRandomGenerator currentGenerator =
                                generator as TinyIntRandomGenerator;

                            validationMessage = CheckConstraintofTypeCSVandPredefined<Byte>(column, fileRows,
                                            currentGenerator.MinValue,
                                            currentGenerator.MaxValue,"CSV");
                            return validationMessage;
                        }

                        // Pattern case: the rows go to the regexp helper, unlike the tinyint list,
                        // which uses the string-list helper.
                        if (generator.GetType() == typeof(TinyIntRegExpGenerator))
                        {
                            string[] regularExpression =
                            (generator as TinyIntRegExpGenerator).RegExp.Split(new[] { '|' });

                            validationMessage = CheckConstraintOfTypeStringRegExp(column, fileRows, regularExpression);
                            return validationMessage;
                        }
                    }
                    // Money CSV rows are checked against double bounds.
                    if (column.Generator is MoneyCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as MoneyCSVGenerator).GetCSVData().ToList();

                        MoneyRandomGenerator currentGenerator =
                            generator as MoneyRandomGenerator;

                        validationMessage = CheckConstraintofTypeCSVandPredefined<double>(column, fileRows,
                                        currentGenerator.MinValue,
                                        currentGenerator.MaxValue,"CSV");
                        return validationMessage;
                    }

                    // Smallmoney CSV rows are checked against Single bounds.
                    if (column.Generator is SmallMoneyCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as SmallMoneyCSVGenerator).GetCSVData().ToList();

                        SmallMoneyRandomGenerator currentGenerator =
                            generator as SmallMoneyRandomGenerator;

                        validationMessage = CheckConstraintofTypeCSVandPredefined<Single>(column, fileRows,
                                        currentGenerator.MinValue,
                                        currentGenerator.MaxValue,"CSV");
                        return validationMessage;
                    }

                    // DateTime CSV rows face a DateTime2 or a date range. The type is captured
                    // once for both tests.
                    if (column.Generator is DateTimeCSVGenerator)
                    {
                        List<string> fileRows =
                           (column.Generator as DateTimeCSVGenerator).GetCSVData().ToList();

                        Type generatorType = generator.GetType();

                        // DateTime2 bounds.
                        if (generatorType == typeof(DateTime2RandomGenerator))
                        {
                            DateTime2RandomGenerator currentGenerator =
                            generator as DateTime2RandomGenerator;

                            validationMessage = CheckConstraintofTypeCSVandPredefined<DateTime>(column, fileRows,
                                            currentGenerator.MinValue,
                                            currentGenerator.MaxValue,"CSV");
                            return validationMessage;
                        }

                        // Date bounds.
                        if (generatorType == typeof(DateRandomGenerator))
                        {

                            DateRandomGenerator currentGenerator =
                            generator as DateRandomGenerator;

                            validationMessage = CheckConstraintofTypeCSVandPredefined<DateTime>(column, fileRows,
                                            currentGenerator.MinValue,
                                            currentGenerator.MaxValue,"CSV");
                            return validationMessage;
                        }
                    }
                    // Time CSV rows are checked against TimeSpan bounds.
                    if (column.Generator is TimeCSVGenerator)
                    {
                        List<string> fileRows =
                            (column.Generator as TimeCSVGenerator).GetCSVData().ToList();

                        TimeRandomGenerator currentGenerator =
                        generator as TimeRandomGenerator;

                        validationMessage = CheckConstraintofTypeCSVandPredefined<TimeSpan>(column, fileRows,
                                        currentGenerator.MinValue, currentGenerator.MaxValue, "CSV");
                        return validationMessage;
                    }
                    #endregion
                    #region From Table
                    // Int values come from a query or a table. The same test picks both the data
                    // source and the label passed to the helper.
                    if (column.Generator is IntQueryGenerator ||
                         column.Generator is IntTableGenerator)
                    {
                        // The values are fetched in full before checking.
                        List<object> fieldValues = column.Generator is IntQueryGenerator ?
                            (column.Generator as IntQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as IntTableGenerator).GetTableData().ToList();
                        IntRandomGenerator rangeGenerator = generator as IntRandomGenerator;
                        string generatorName = column.Generator is IntQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                        return validationMessage;
                    }
                    // Smallint values from a query or a table, labelled by source.
                    if (column.Generator is SmallIntQueryGenerator ||
                        column.Generator is SmallIntTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is SmallIntQueryGenerator ?
                            (column.Generator as SmallIntQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as SmallIntTableGenerator).GetTableData().ToList();
                        SmallIntRandomGenerator rangeGenerator = generator as SmallIntRandomGenerator;
                        string generatorName = column.Generator is SmallIntQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                        return validationMessage;
                    }
                    // Bigint values from a query or a table, labelled by source.
                    if (column.Generator is BigIntQueryGenerator ||
                         column.Generator is BigIntTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is BigIntQueryGenerator ?
                            (column.Generator as BigIntQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as BigIntTableGenerator).GetTableData().ToList();
                        BigIntRandomGenerator rangeGenerator = generator as BigIntRandomGenerator;
                        string generatorName = column.Generator is BigIntQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                        return validationMessage;
                    }
                    // Tinyint values from a query or a table are checked against a range or a
                    // pattern. Both helper calls here receive the fixed label "Table".
                    if (column.Generator is TinyIntQueryGenerator ||
                        column.Generator is TinyIntTableGenerator)
                    {
                        List<object> fieldValue = column.Generator is TinyIntQueryGenerator ?
                            (column.Generator as TinyIntQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as TinyIntTableGenerator).GetTableData().ToList();

                        // Range case with byte bounds.
                        if (generator.GetType() == typeof(TinyIntRandomGenerator))
                        {
                            TinyIntRandomGenerator rangeGenerator = generator as TinyIntRandomGenerator;

                            validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValue,
                                            rangeGenerator.MinValue, rangeGenerator.MaxValue, "Table");
                            return validationMessage;
                        }

                        if (generator.GetType() == typeof(TinyIntRegExpGenerator))
                        {
                            string[] regExpression =
                            (generator as TinyIntRegExpGenerator).RegExp.Split(new[] { '|' });

                            // OfType<string> keeps only entries that are strings, so boxed numbers
                            // from the source are skipped before the pattern check. With numeric
                            // data, nothing is tested.
                            validationMessage = CheckConstraintOfTypeStringRegExp(column, fieldValue.OfType<string>(), regExpression);
                            return validationMessage;
                        }

                    }

                    // Decimal values from a query or a table, with bounds converted to double.
                    if (column.Generator is DecimalQueryGenerator ||
                         column.Generator is DecimalTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is DecimalQueryGenerator ?
                            (column.Generator as DecimalQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as DecimalTableGenerator).GetTableData().ToList();
                        DecimalRandomGenerator rangeGenerator = generator as DecimalRandomGenerator;
                        string generatorName = column.Generator is DecimalQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue.ToDouble(), rangeGenerator.MaxValue.ToDouble(), generatorName);
                        return validationMessage;
                    }
                    // Float values from a query or a table, with double bounds.
                    if (column.Generator is FloatQueryGenerator ||
                        column.Generator is FloatTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is FloatQueryGenerator ?
                            (column.Generator as FloatQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as FloatTableGenerator).GetTableData().ToList();
                        FloatRandomGenerator rangeGenerator = generator as FloatRandomGenerator;
                        string generatorName = column.Generator is FloatQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                        return validationMessage;
                    }

                    // Money values from a query or a table.
                    if (column.Generator is MoneyQueryGenerator ||
                         column.Generator is MoneyTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is MoneyQueryGenerator ?
                            (column.Generator as MoneyQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as MoneyTableGenerator).GetTableData().ToList();
                        MoneyRandomGenerator rangeGenerator = generator as MoneyRandomGenerator;
                        string generatorName = column.Generator is MoneyQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                        return validationMessage;
                    }

                    // Smallmoney values from a query or a table.
                    if (column.Generator is SmallMoneyQueryGenerator ||
                         column.Generator is SmallMoneyTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is SmallMoneyQueryGenerator ?
                            (column.Generator as SmallMoneyQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as SmallMoneyTableGenerator).GetTableData().ToList();
                        SmallMoneyRandomGenerator rangeGenerator = generator as SmallMoneyRandomGenerator;
                        string generatorName = column.Generator is SmallMoneyQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                        return validationMessage;
                    }

                    // DateTime values from a query or a table, checked against a date or DateTime2
                    // range. Any other constraint generator falls through.
                    if (column.Generator is DateTimeQueryGenerator ||
                        column.Generator is DateTimeTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is DateTimeQueryGenerator ?
                            (column.Generator as DateTimeQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as DateTimeTableGenerator).GetTableData().ToList();

                        Type generatorType = generator.GetType();

                        string generatorName = column.Generator is DateTimeQueryGenerator ? "Query" : "Table";

                        // Date range.
                        if (generatorType == typeof(DateRandomGenerator))
                        {
                            DateRandomGenerator rangeGenerator =
                                generator as DateRandomGenerator;

                            validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                            rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                            return validationMessage;
                        }

                        // DateTime2 range.
                        if (generatorType == typeof(DateTime2RandomGenerator))
                        {
                            DateTime2RandomGenerator rangeGenerator =
                                generator as DateTime2RandomGenerator;

                            validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                            rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                            return validationMessage;
                        }


                    }

                    // Time values from a query or a table, checked against a TimeSpan range.
                    if (column.Generator is TimeQueryGenerator ||
                         column.Generator is TimeTableGenerator)
                    {
                        List<object> fieldValues = column.Generator is TimeQueryGenerator ?
                            (column.Generator as TimeQueryGenerator).GetQueryData().ToList() :
                            (column.Generator as TimeTableGenerator).GetTableData().ToList();
                        TimeRandomGenerator rangeGenerator = generator as TimeRandomGenerator;
                        string generatorName = column.Generator is TimeQueryGenerator ? "Query" : "Table";

                        validationMessage = CheckConstraintOfTypeTableQuery(column, fieldValues,
                                        rangeGenerator.MinValue, rangeGenerator.MaxValue, generatorName);
                        return validationMessage;
                    }
                    #endregion
                    #region String
                     // String values from a query or a table are checked against the constraint
                     // pattern.
                     if (column.Generator is VarCharQueryGenerator ||
                        column.Generator is VarCharTableGenerator)
                     {
                         // Kept as object[], so each element is turned into text before the check.
                         object[] fieldValues = column.Generator is VarCharQueryGenerator ?
                             (column.Generator as VarCharQueryGenerator).GetQueryData() :
                             (column.Generator as VarCharTableGenerator).GetTableData();

                         string[] regularExpression =
                            (generator as VarCharRegExpGenerator).RegExp.Split(new[] { '|' });

                         // ConvertAll calls ToString on each element, so a null element throws and
                         // the result comes back empty.
                         validationMessage = CheckConstraintOfTypeStringRegExp(column, Array.ConvertAll(fieldValues, x => x.ToString()), regularExpression);
                         return validationMessage;
                     }

                     // Directory values are streamed one at a time. If none fails, this block
                     // returns nothing and execution continues to the later blocks.
                     if (column.Generator is VarCharDirectoryGenerator)
                     {
                         IEnumerator currentData = (column.Generator as VarCharDirectoryGenerator).GetGeneratedData(-1);
                         string[] regularExpression =
                            (generator as VarCharRegExpGenerator).RegExp.Split(new[] { '|' });

                         // The null test sits in the loop condition, so a missing enumerator
                         // simply skips the loop.
                         while (currentData != null && currentData.MoveNext())
                         {
                             object value = currentData.Current;
                             // A value fails when no alternative contains its text as a substring.
                             // Example: with alternatives "abc" and "xyz", the value "b" passes
                             // because "abc" contains it, and "q" fails.
                             if (regularExpression.All(val => !val.Contains(value.ToString())))
                             {
                                 // The message wraps the offending value in "Directory(...)".
                                 validationMessage = CheckConstraintMessage(column, "Directory(" + value + ")");
                                 return validationMessage;
                             }
                         }
                     }

                     #endregion
                    #region Predefined
                     // Predefined strings are checked against an int range from the constraint,
                     // labelled "Predefined".
                     if (column.Generator is VarCharPredefinedGenerator)
                     {
                         string[] fieldValues = (column.Generator as VarCharPredefinedGenerator)
                             .GetData().ToArray();

                         // Random range: MinValue to MaxValue.
                         if (generator.GetType() == typeof(IntRandomGenerator))
                         {
                             IntRandomGenerator currentGenerator = generator as IntRandomGenerator;
                             validationMessage = CheckConstraintofTypeCSVandPredefined<Int32>(column, fieldValues.ToList(),
                                        currentGenerator.MinValue, currentGenerator.MaxValue, "Predefined");
                             return validationMessage;
                         }

                         // Incremental constraint: StartValue acts as the lower bound, and the
                         // increment is not passed.
                         if (generator.GetType() == typeof(IntIncrementalGenerator))
                         {
                             IntIncrementalGenerator currentGenerator =
                             generator as IntIncrementalGenerator;
                             validationMessage = CheckConstraintofTypeCSVandPredefined<Int32>(column, fieldValues.ToList(),
                                        currentGenerator.StartValue, currentGenerator.MaxValue, "Predefined");
                             return validationMessage;
                         }
                     }
                    #endregion
                    #region Random
                     // For a random generator, the column's own range is compared with the
                     // constraint range. The helper receives base bounds first, then constraint
                     // bounds.
                     if (column.Generator is IntRandomGenerator)
                     {
                         IntRandomGenerator baseGenerator =
                             column.Generator as IntRandomGenerator;

                         IntRandomGenerator currentGenerator =
                             generator as IntRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<Int32>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }
                     // Bigint ranges are compared as Int64.
                     if (column.Generator is BigIntRandomGenerator)
                     {
                         BigIntRandomGenerator baseGenerator =
                             column.Generator as BigIntRandomGenerator;

                         BigIntRandomGenerator currentGenerator =
                             generator as BigIntRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<Int64>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }
                     // For an incremental column, the start, maximum and increment are passed with
                     // the constraint range, so the helper can account for the steps.
                     if (column.Generator is IntIncrementalGenerator)
                     {
                         IntIncrementalGenerator baseGenerator =
                             column.Generator as IntIncrementalGenerator;

                         IntRandomGenerator currentGenerator =
                             generator as IntRandomGenerator;

                         validationMessage = CheckConstraintofTypeIncrement<Int32>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue,baseGenerator.Increment);
                         return validationMessage;
                     }

                     // Bigint incremental, compared as Int64.
                     if (column.Generator is BigIntIncrementalGenerator)
                     {
                         BigIntIncrementalGenerator baseGenerator =
                             column.Generator as BigIntIncrementalGenerator;

                         BigIntRandomGenerator currentGenerator =
                             generator as BigIntRandomGenerator;

                         validationMessage = CheckConstraintofTypeIncrement<Int64>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue,baseGenerator.Increment);
                         return validationMessage;
                     }

                     // Decimal start, maximum, bounds and increment are all converted to double
                     // first.
                     if (column.Generator is DecimalIncrementalGenerator)
                     {
                         DecimalIncrementalGenerator baseGenerator =
                             column.Generator as DecimalIncrementalGenerator;

                         DecimalRandomGenerator currentGenerator =
                             generator as DecimalRandomGenerator;
                         
                         validationMessage = CheckConstraintofTypeIncrement<double>(column,
                                        baseGenerator.StartValue.ToDouble(), baseGenerator.MaxValue.ToDouble(),
                                        currentGenerator.MinValue.ToDouble(), currentGenerator.MaxValue.ToDouble(), baseGenerator.Increment.ToDouble());
                         return validationMessage;
                     }

                     // Float incremental, compared as double.
                     if (column.Generator is FloatIncrementalGenerator)
                     {
                         FloatIncrementalGenerator baseGenerator =
                             column.Generator as FloatIncrementalGenerator;

                         FloatRandomGenerator currentGenerator =
                             generator as FloatRandomGenerator;
                        
                         validationMessage = CheckConstraintofTypeIncrement<double>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue,baseGenerator.Increment);
                         return validationMessage;
                     }

                     // Money incremental, compared as double.
                     if (column.Generator is MoneyIncrementalGenerator)
                     {
                         MoneyIncrementalGenerator baseGenerator =
                             column.Generator as MoneyIncrementalGenerator;

                         MoneyRandomGenerator currentGenerator =
                             generator as MoneyRandomGenerator;

                         validationMessage = CheckConstraintofTypeIncrement<double>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue,baseGenerator.Increment);
                         return validationMessage;
                     }

                     // Smallmoney incremental, compared as Single.
                     if (column.Generator is SmallMoneyIncrementalGenerator)
                     {
                         SmallMoneyIncrementalGenerator baseGenerator =
                             column.Generator as SmallMoneyIncrementalGenerator;

                         SmallMoneyRandomGenerator currentGenerator =
                             generator as SmallMoneyRandomGenerator;

                         validationMessage = CheckConstraintofTypeIncrement<Single>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue,baseGenerator.Increment);
                         return validationMessage;
                     }

                     // Smallint ranges are compared as Int16.
                     if (column.Generator is SmallIntRandomGenerator)
                     {
                         SmallIntRandomGenerator baseGenerator =
                             column.Generator as SmallIntRandomGenerator;

                         SmallIntRandomGenerator currentGenerator =
                             generator as SmallIntRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<Int16>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }
                     // The Int32 type argument works because the Int16 start, maximum and bounds
                     // widen implicitly.
                     if (column.Generator is SmallIntIncrementalGenerator)
                     {
                         SmallIntIncrementalGenerator baseGenerator =
                             column.Generator as SmallIntIncrementalGenerator;

                         SmallIntRandomGenerator currentGenerator =
                             generator as SmallIntRandomGenerator;

                         validationMessage = CheckConstraintofTypeIncrement<Int32>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue,baseGenerator.Increment);
                         return validationMessage;
                     }
                     
                     // Tinyint random generator: only a range constraint is supported. A pattern
                     // constraint throws NotSupportedException, which reaches the caller.
                     if (column.Generator is TinyIntRandomGenerator)
                     {
                         TinyIntRandomGenerator baseGenerator =
                             column.Generator as TinyIntRandomGenerator;

                         if (generator.GetType() == typeof(TinyIntRandomGenerator))
                         {
                             TinyIntRandomGenerator currentGenerator =
                             generator as TinyIntRandomGenerator;

                             validationMessage = CheckConstraintofTypeRandom<Byte>(column,
                                            baseGenerator.MinValue, baseGenerator.MaxValue,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                             return validationMessage;
                         }

                         if (generator.GetType() == typeof(TinyIntRegExpGenerator))
                         {
                             throw new NotSupportedException("Non-supported native type");
                         }
                     }

                     // Tinyint incremental generator: the same rule as the random case.
                     if (column.Generator is TinyIntIncrementalGenerator)
                     {
                         TinyIntIncrementalGenerator baseGenerator =
                             column.Generator as TinyIntIncrementalGenerator;

                         if (generator.GetType() == typeof(TinyIntRandomGenerator))
                         {
                             TinyIntRandomGenerator currentGenerator =
                                 generator as TinyIntRandomGenerator;

                             validationMessage = CheckConstraintofTypeIncrement<Byte>(column,
                                            baseGenerator.StartValue, baseGenerator.MaxValue,
                                            currentGenerator.MinValue, currentGenerator.MaxValue,baseGenerator.Increment);
                             return validationMessage;
                         }

                         if (generator.GetType() == typeof(TinyIntRegExpGenerator))
                         {
                             throw new NotSupportedException("Non-supported native type");
                         }
                     }

                     // Money ranges are compared as double.
                     if (column.Generator is MoneyRandomGenerator)
                     {
                         MoneyRandomGenerator baseGenerator =
                             column.Generator as MoneyRandomGenerator;

                         MoneyRandomGenerator currentGenerator =
                             generator as MoneyRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<Double>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }

                     // Smallmoney ranges are compared as Single.
                     if (column.Generator is SmallMoneyRandomGenerator)
                     {
                         SmallMoneyRandomGenerator baseGenerator =
                             column.Generator as SmallMoneyRandomGenerator;

                         SmallMoneyRandomGenerator currentGenerator =
                             generator as SmallMoneyRandomGenerator;

                         // Only the two maximums are rounded, to one decimal place. Math.Round
                         // promotes the float to double, rounds midpoints to even, and the result
                         // is cast back to float. Example: 12.46 becomes 12.5. The minimums are
                         // passed unrounded.
                         validationMessage = CheckConstraintofTypeRandom<Single>(column,
                                        baseGenerator.MinValue, (float)Math.Round(baseGenerator.MaxValue,1),
                                        currentGenerator.MinValue,(float)Math.Round(currentGenerator.MaxValue,1));
                         return validationMessage;
                     }
                     
                     // Date ranges are compared as DateTime.
                     if (column.Generator is DateRandomGenerator)
                     {
                         DateRandomGenerator baseGenerator =
                             column.Generator as DateRandomGenerator;

                         DateRandomGenerator currentGenerator =
                             generator as DateRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<DateTime>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }
                     if (column.Generator is DecimalRandomGenerator)
                     {
                         DecimalRandomGenerator baseGenerator =
                             column.Generator as DecimalRandomGenerator;

                         DecimalRandomGenerator currentGenerator =
                             generator as DecimalRandomGenerator;
   
                         validationMessage = CheckConstraintofTypeRandom<Double>(column,
                                        baseGenerator.MinValue.ToDouble(), baseGenerator.MaxValue.ToDouble(),
                                        currentGenerator.MinValue.ToDouble(), currentGenerator.MaxValue.ToDouble());
                         return validationMessage;
                     }

                     // Float ranges are compared as double.
                     if (column.Generator is FloatRandomGenerator)
                     {
                         FloatRandomGenerator baseGenerator =
                             column.Generator as FloatRandomGenerator;

                         FloatRandomGenerator currentGenerator =
                             generator as FloatRandomGenerator;
                        
                         validationMessage = CheckConstraintofTypeRandom<Double>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }

                     // DateTime2 ranges are compared as DateTime.
                     if (column.Generator is DateTime2RandomGenerator)
                     {
                         DateTime2RandomGenerator baseGenerator =
                             column.Generator as DateTime2RandomGenerator;

                         DateTime2RandomGenerator currentGenerator =
                             generator as DateTime2RandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<DateTime>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }

                     // Time ranges are compared as TimeSpan.
                     if (column.Generator is TimeRandomGenerator)
                     {
                         TimeRandomGenerator baseGenerator =
                             column.Generator as TimeRandomGenerator;

                         TimeRandomGenerator currentGenerator =
                             generator as TimeRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<TimeSpan>(column,
                                        baseGenerator.MinValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }

                     // An incremental date generator goes through the random-range check, with
                     // StartValue as its minimum. The increment plays no part.
                     if (column.Generator is DateIncrementalGenerator)
                     {
                         DateIncrementalGenerator baseGenerator =
                             column.Generator as DateIncrementalGenerator;

                         DateRandomGenerator currentGenerator =
                             generator as DateRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<DateTime>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }

                     // Incremental time, checked as a plain range from StartValue to MaxValue.
                     if (column.Generator is TimeIncrementalGenerator)
                     {
                         TimeIncrementalGenerator baseGenerator =
                             column.Generator as TimeIncrementalGenerator;

                         TimeRandomGenerator currentGenerator =
                             generator as TimeRandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<TimeSpan>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }

                     // Incremental DateTime2, checked as a plain range from StartValue to
                     // MaxValue.
                     if (column.Generator is DateTime2IncrementalGenerator)
                     {
                         DateTime2IncrementalGenerator baseGenerator =
                             column.Generator as DateTime2IncrementalGenerator;

                         DateTime2RandomGenerator currentGenerator =
                             generator as DateTime2RandomGenerator;

                         validationMessage = CheckConstraintofTypeRandom<DateTime>(column,
                                        baseGenerator.StartValue, baseGenerator.MaxValue,
                                        currentGenerator.MinValue, currentGenerator.MaxValue);
                         return validationMessage;
                     }

                     // Pattern against pattern: both are split into alternatives on '|', and the
                     // column's alternatives are checked against the constraint's.
                     if (column.Generator is VarCharRegExpGenerator)
                     {
                         string[] baseGenerator =
                             (column.Generator as VarCharRegExpGenerator).RegExp.Split(new[] {'|'});

                         string[] currentGenerator =
                             (generator as VarCharRegExpGenerator).RegExp.Split(new[] { '|' });

                         string validMessage = CheckConstraintOfTypeStringRegExp(column, baseGenerator, currentGenerator);
                         // When a violation is reported, the column's generator takes over the
                         // constraint's pattern before returning. The caller's Column object is
                         // changed by this call.
                         if (!string.IsNullOrEmpty(validMessage))
                             (column.Generator as VarCharRegExpGenerator).RegExp = (generator as VarCharRegExpGenerator).RegExp;
                         return validMessage;
                     }

                     // Random and incremental string generators cannot be checked, and throw to
                     // the caller.
                     if (column.Generator is VarCharRandomGenerator ||
                         column.Generator is VarCharIncrementalGenerator)
                     {
                         throw new NotSupportedException("Non-supported native type");
                     }

                     // The minimum and maximum are read out of the column's pattern by
                     // parseMinMaxInt. An empty or null pattern skips the block and falls through,
                     // and an unparseable one throws to the caller.
                     if (column.Generator is IntRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as IntRegExpGenerator).RegExp;
                         IntRandomGenerator currentGenerator =
                             generator as IntRandomGenerator;
                         int minVal, maxVal;


                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             if (parseMinMaxInt(regularExpression, out minVal, out maxVal))
                             {
                                 validationMessage = CheckConstraintofTypeRandom<Int32>(column, minVal, maxVal,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }

                     // The bounds parsed from the pattern arrive as int and widen to Int64 for the
                     // comparison.
                     if (column.Generator is BigIntRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as BigIntRegExpGenerator).RegExp;
                         BigIntRandomGenerator currentGenerator =
                             generator as BigIntRandomGenerator;
                         int minVal, maxVal;


                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             if (parseMinMaxInt(regularExpression, out minVal, out maxVal))
                             {
                                 validationMessage = CheckConstraintofTypeRandom<Int64>(column, minVal, maxVal,
                                                currentGenerator.MinValue, currentGenerator.MaxValue);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }

                     // The smallint constraint may be a range or a pattern. Its bounds are taken
                     // from whichever form it has.
                     if (column.Generator is SmallIntRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as SmallIntRegExpGenerator).RegExp;

                         int minVal, maxVal;

                         // Inverted starting bounds, with the smallest value above the largest.
                         // They are used unchanged when the constraint generator is neither a
                         // range nor a pattern that parses.
                         Int16 minGeneratorVal = Int16.MaxValue;
                         Int16 maxGeneratorVal = Int16.MinValue;

                         if (generator is SmallIntRandomGenerator)
                         {
                             var myRadom = generator as SmallIntRandomGenerator;
                             minGeneratorVal = myRadom.MinValue;
                             maxGeneratorVal = myRadom.MaxValue;
                         }
                         else if (generator is SmallIntRegExpGenerator && parseMinMaxInt((generator as SmallIntRegExpGenerator).RegExp, out minVal, out maxVal))
                         {
                             // In the default unchecked context, the int-to-Int16 cast wraps
                             // values outside the Int16 range. Example: 40000 becomes -25536.
                             minGeneratorVal = (Int16)minVal;
                             maxGeneratorVal = (Int16)maxVal;
                         }

                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             if (parseMinMaxInt(regularExpression, out minVal, out maxVal))
                             {
                                 // The column's pattern bounds come first, then the constraint's
                                 // bounds.
                                 validationMessage = CheckConstraintofTypeRandom<Int16>(column, (Int16)minVal, (Int16)maxVal, minGeneratorVal, maxGeneratorVal);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }

                     // For tinyint, "ret" records whether every pattern that was needed parsed
                     // successfully.
                     if (column.Generator is TinyIntRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as TinyIntRegExpGenerator).RegExp;
                         int minVal, maxVal;
                         // Starts true, so a constraint that is a range, with nothing to parse,
                         // counts as success.
                         var ret = true;

                         byte minGeneratorVal = byte.MaxValue;
                         byte maxGeneratorVal = byte.MinValue;

                         if (generator is TinyIntRandomGenerator)
                         {
                             var myRadom = generator as TinyIntRandomGenerator;
                             minGeneratorVal = myRadom.MinValue;
                             maxGeneratorVal = myRadom.MaxValue;
                         }
                         else if (generator is TinyIntRegExpGenerator)
                         {
                             // A constraint pattern that fails to parse leaves the inverted byte
                             // bounds in place and sets ret to false.
                             ret = parseMinMaxInt((generator as TinyIntRegExpGenerator).RegExp, out minVal, out maxVal);
                             if (ret)
                             {
                                minGeneratorVal = (byte)minVal;
                                maxGeneratorVal = (byte)maxVal;
                             }
                         }

                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             // The column's pattern is parsed first, on the left of &&, so it
                             // always runs and overwrites minVal and maxVal. Either parse failing
                             // leads to NotSupportedException.
                             ret = parseMinMaxInt(regularExpression, out minVal, out maxVal) && ret;
                             if (ret)
                             {
                                 // Example: column pattern 0..200 and constraint 10..100 call the
                                 // helper with (0, 200, 10, 100). The byte constraint bounds widen
                                 // to Int16.
                                 validationMessage = CheckConstraintofTypeRandom<Int16>(column, (Int16)minVal, (Int16)maxVal, minGeneratorVal, maxGeneratorVal);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }
                     // The float pattern yields decimal bounds, which are converted to double for
                     // comparison with the constraint range.
                     if (column.Generator is FloatRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as FloatRegExpGenerator).RegExp;
                         FloatRandomGenerator currentGenerator =
                             generator as FloatRandomGenerator;
                         decimal minVal, maxVal;


                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             if (parseMinMaxFloat(regularExpression, out minVal, out maxVal))
                             {
                                 double minDblVal = (double)minVal;
                                 double maxDblVal = (double)maxVal;
                                 validationMessage = CheckConstraintofTypeRandom<Double>(column, minDblVal, maxDblVal,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }
                     // Compared as SqlDecimal. The parsed decimal bounds convert implicitly to
                     // SqlDecimal.
                     if (column.Generator is DecimalRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as DecimalRegExpGenerator).RegExp;
                         DecimalRandomGenerator currentGenerator =
                             generator as DecimalRandomGenerator;
                         decimal minVal = 0, maxVal = decimal.MaxValue;


                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             if (parseMinMaxFloat(regularExpression, out minVal, out maxVal))
                             {
                                 validationMessage = CheckConstraintofTypeRandom<System.Data.SqlTypes.SqlDecimal>(column, minVal, maxVal,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }
                     // A DateTime pattern is compared with a DateTime2 or date range from the
                     // constraint.
                     if (column.Generator is DateTimeRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as DateTimeRegExpGenerator).RegExp;

                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             DateTime minVal, maxVal;
                             if (parseMinMaxDateTimeNew(regularExpression, out minVal, out maxVal))
                             {
                                 DateTime currMinVal, currMaxVal;
                                 // The current time serves as both bounds when the constraint
                                 // generator is neither date type.
                                 currMinVal = currMaxVal = DateTime.Now;

                                 if (generator is DateTime2RandomGenerator)
                                 {
                                     var myRadom = generator as DateTime2RandomGenerator;
                                     currMinVal = myRadom.MinValue;
                                     currMaxVal = myRadom.MaxValue;
                                 }
                                 else if (generator is DateRandomGenerator)
                                 {
                                     var myRadom = generator as DateRandomGenerator;
                                     currMinVal = myRadom.MinValue;
                                     currMaxVal = myRadom.MaxValue;
                                 }

                                 // If the constraint's maximum is exactly the last second of the
                                 // current year, the pattern's maximum replaces it, so only the
                                 // minimum really constrains. The year is read from DateTime.Now
                                 // when this runs.
                                 if (currMaxVal == new DateTime(DateTime.Now.Year, 12, 31, 23, 59, 59, 0))
                                 {
                                     validationMessage = CheckConstraintofTypeRandom<DateTime>(column,
                                            minVal, maxVal,
                                            currMinVal, maxVal);
                                     return validationMessage;
                                 }
                                 // If the constraint's minimum equals this fixed earliest date,
                                 // the pattern's minimum replaces it. Because the maximum test
                                 // comes first, a constraint that has both of these bounds only
                                 // gets its maximum replaced.
                                 if (currMinVal == new DateTime(1753, 1, 1))
                                 {
                                     validationMessage = CheckConstraintofTypeRandom<DateTime>(column,
                                            minVal, maxVal,
                                            minVal, currMaxVal);
                                     return validationMessage;
                                 }
                                 // Otherwise the pattern range is compared with the constraint
                                 // range unchanged.
                                 validationMessage = CheckConstraintofTypeRandom<DateTime>(column,
                                            minVal, maxVal,
                                            currMinVal, currMaxVal);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }
                     // The money pattern's decimal bounds become double.
                     if (column.Generator is MoneyRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as MoneyRegExpGenerator).RegExp;

                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             decimal minVal, maxVal;
                             if (parseMinMaxFloat(regularExpression, out minVal, out maxVal))
                             {
                                 MoneyRandomGenerator currentGenerator =
                                    generator as MoneyRandomGenerator;
                                 double minDblVal = (double)minVal;
                                 double maxDblVal = (double)maxVal;
                                 validationMessage = CheckConstraintofTypeRandom<Double>(column, minDblVal, maxDblVal,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }
                     // The smallmoney pattern's decimal bounds become float, which can round away
                     // digits.
                     if (column.Generator is SmallMoneyRegExpGenerator)
                     {
                         string regularExpression = (column.Generator as SmallMoneyRegExpGenerator).RegExp;

                         if (!string.IsNullOrEmpty(regularExpression))
                         {
                             decimal minVal, maxVal;
                             if (parseMinMaxFloat(regularExpression, out minVal, out maxVal))
                             {
                                 SmallMoneyRandomGenerator currentGenerator =
                                    generator as SmallMoneyRandomGenerator;
                                 float minDblVal = (float)minVal;
                                 float maxDblVal = (float)maxVal;
                                 validationMessage = CheckConstraintofTypeRandom<Single>(column, minDblVal, maxDblVal,
                                            currentGenerator.MinValue, currentGenerator.MaxValue);
                                 return validationMessage;
                             }
                             else
                                 throw new NotSupportedException("Invalid regular expression entered.");
                         }
                     }
                    #endregion
                }
            }
            catch (NotSupportedException)
            {
                // The rethrow keeps the original stack. Unsupported generator combinations and
                // unparseable patterns therefore reach the caller as NotSupportedException.
                throw;
            }
            catch
            {
                // Constraint is not successfully analysed
            }

            // Reached when no block matched, when a block found nothing, or after a swallowed
            // exception. Every such path returns an empty message.
            return validationMessage;
        }
    }
}
