/*
 * Derives value bounds from the pattern text used for generators and check constraints, and
 * relates columns inside a parsed constraint expression. Each parser takes one pattern string and
 * returns a success flag. It writes the lowest and highest value the pattern can produce into out
 * parameters. Integer, decimal, character, boolean and date-time shapes each get their own
 * recognizer. The date-time parsers cut the text into month, day, year and time pieces and hand
 * each piece to the numeric parsers, which lean on range helpers such as getRangeMinMax,
 * getMinMaxInt and parseNumberRangeFormat. CheckConstraintofTypeRandom compares a generator's
 * configured range against bounds of the same type; all members are static and touch no shared
 * state.
 */
using SelsaRen.Common.Scripting;
using SelsaRen.Common.Dependency;
using static SelsaRen.Common.Dependency.ServerParser;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Types;
using SelsaRen.Common.UI;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.Extensions;
using System.Web.UI;

namespace SelsaRen.DataGenerator.Generators
{
    public partial class GeneratorFactory
    {
        #region Private methods

        /// <summary>
        /// GetNodeStatic
        /// </summary>
        /// <param name="body">string body</param>
        /// <returns>ExpressionNode</returns>
        private static ExpressionNode GetNodeStatic(string body)
        {
            // The root from ScriptTools.GetExpressionTree must have at least one child, since
            // Childs[0] is read unconditionally. When that first child is a leaf the root itself
            // is returned; otherwise the first child, one level down, is returned.
            var root = ScriptTools.GetExpressionTree(body);
            if (root.Childs[0].Childs.Count == 0)
                return root;
            else
                return root.Childs[0];
        }


        /// <summary>
        /// Searches the tree for a child whose Value is the column's ToString() text wrapped in
        /// square brackets, and reports through refColumn the column it is paired with. Leaf
        /// children are matched directly and the partner is sought among their siblings. For a
        /// non-leaf child only its first grandchild is compared and, failing that, descended into
        /// recursively, so other grandchildren are never examined. refColumn is null whenever false
        /// is returned.
        /// </summary>
        private static bool IsAppropriateColumnStatic(Column c, ExpressionNode node, Table table, out Column refColumn)
        {
            // Assigned first because an out parameter must be set on every path, including the
            // false return at the end.
            refColumn = null;
            for (var i = 0; i < node.Childs.Count; i++)
            {
                if (node.Childs[i].Childs.Count == 0)
                {
                    // Leaf case: the bracketed name is a whole operand of this node, so the
                    // partner is looked for among this node's own children.
                    if (string.Format("[{0}]", c.ToString()) == node.Childs[i].Value)
                    {
                        refColumn = GetReferenceColumnStatic(node, c, table);
                        return true;
                    }
                }
                else
                {
                    // Non-leaf case: the child's first grandchild is treated as its leading
                    // operand, and on a match the partner is taken from that child's children.
                    if (string.Format("[{0}]", c.ToString()) == node.Childs[i].Childs[0].Value)
                    {
                        refColumn = GetReferenceColumnStatic(node.Childs[i], c, table);
                        return true;
                    }
                    else if (IsAppropriateColumnStatic(c, node.Childs[i].Childs[0], table, out refColumn))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// GetReferenceColumnStatic
        /// </summary>
        /// <param name="_node">ExpressionNode</param>
        /// <param name="targetColumn">Column</param>
        /// <param name="table">Table</param>
        /// <returns>Column</returns>

        private static Column GetReferenceColumnStatic(ExpressionNode _node, Column targetColumn, Table table)
        {
            // Holds the target column if it is met, so it is returned only when no other matching
            // column exists among the children; stays null when no child names any column.
            Column result = null;
            foreach (var item in _node.Childs)
            {
                // Each child's Value is compared with every generator column's ToString() text in
                // brackets; the first column in Generator.Columns order whose text matches is
                // taken.
                Column refColumn = table.Generator.Columns.FirstOrDefault(c => string.Format("[{0}]", c.ToString()).Equals(item.Value));

                if (refColumn != null)
                {
                    // The first matching column other than targetColumn is returned at once, so
                    // for children "[A]" and "[B]" with target A the result is B.
                    if (refColumn != targetColumn)
                        return refColumn;
                    else
                        result = refColumn;
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a numeric pattern such as "(0|1)[0-9]" into its smallest and largest integer by
        /// building digit text. Each recognized piece appends its lower digits to sMinVal and its
        /// upper digits to sMaxVal, and both strings are parsed at the end. Some branches assign
        /// instead of appending, discarding text from earlier pieces. Returns false when a helper
        /// fails, when either string is empty or not a valid int, when min exceeds max, or when any
        /// step throws.
        /// </summary>
        private static bool parseMultipleFormatNew(string regex, out int minVal, out int maxVal)
        {
            // The out values are reused below as scratch for some helpers; their final values come
            // only from the parse after the loop.
            minVal = maxVal = 0;
            string sMinVal = string.Empty;
            string sMaxVal = string.Empty;
            bool isSuccess = true;
            // Alternatives: an alternation list closed by ")" with or without a following "[a-b]"
            // range, a number followed by a range, and a parenthesized number with a range and a
            // "{n}" repeat.
            string patternWithParanthesisFormat = @"(((\d+\|)+\d+\)\[\d+\-\d+\])|(\d+\|)+\d+\))|(\d+\[\d+\-\d+\])|(\(\d+\)\[\d+\-\d+\]\{\d+\})";
            // Further alternatives: a parenthesized number with a range, a number followed by one
            // or more "[n]" brackets and one or more "[a-b]" ranges, and a lone parenthesized
            // number such as "(12)".
            string patternWithoutParanthesisFormat = @"(\(\d+\)\[\d+\-\d+\])|(\d+(\[\d+\])+(\[\d+\-\d+\])+)|(\(\d+\))";

            Regex reg = new Regex(patternWithParanthesisFormat + "|" + patternWithoutParanthesisFormat);
            MatchCollection matches = reg.Matches(regex);
            // When no shape matches, every run of digits becomes its own match and falls to the
            // single-number branch at the end. That branch overwrites rather than appends, so the
            // last run decides: "x12y34" yields 34 for both bounds.
            if (matches.Count == 0)
            {
                Regex regInt = new Regex(@"\d+");
                matches = regInt.Matches(regex);
            }

            try
            {
                foreach (var match in matches)
                {
                    // Branches are tried from most to least specific; each match contributes only
                    // through the first branch its text fits, and a match fitting none adds
                    // nothing.
                    Regex regWithParanthesis = new Regex(@"(\d+\|)+\d+\)\[\d+\-\d+\]");
                    if (regWithParanthesis.IsMatch(match.ToString()))
                    {
                        Regex r = new Regex(@"((\d+\|)+\d+\))|\[\d+\-\d+\]");
                        MatchCollection x = r.Matches(match.ToString());
                        // Needs exactly the alternation and one range. For "0|1)[0-9]" the numbers
                        // are sorted numerically, so 0 starts the minimum text and 1 the maximum,
                        // followed by the bounds getRangeMinMax returns for "[0-9]".
                        if (x.Count == 2)
                        {
                            string[] y = x[0].ToString().Split(new char[] { '(', ')', '|' },
                                                                  StringSplitOptions.RemoveEmptyEntries);
                            sMinVal += y.OrderBy(s => int.Parse(s)).First();
                            sMaxVal += y.OrderBy(s => int.Parse(s)).Last();
                            string z, q;
                            // The helper call sits left of "&&" so it always runs and fills its
                            // outputs; the flag only records whether any step has failed, and a
                            // failure ends the loop.
                            isSuccess = getRangeMinMax(x[1].ToString(), out z, out q) && isSuccess;
                            if (!isSuccess)
                                break;
                            sMinVal += z;
                            sMaxVal += q;
                        }
                    }
                    else
                    {
                        Regex regWithParanthesisOnly = new Regex(@"(\d+\|)+\d+\)");
                        if (regWithParanthesisOnly.IsMatch(match.ToString()))
                        {
                            // Alternation without a range: "1|5|3)" sets the bound texts to "1"
                            // and "5", replacing whatever earlier matches had appended.
                            string[] y = match.ToString().Split(new char[] {'(', ')', '|'}, StringSplitOptions.RemoveEmptyEntries);
                            sMinVal = y.OrderBy(s => int.Parse(s)).First();
                            sMaxVal = y.OrderBy(s => int.Parse(s)).Last();
                        }
                        else
                        {
                            // A single-digit range with a "{n}" repeat, optionally preceded by a
                            // prefix; "(1)[0-9]{2}" splits at '[' into "(1)" and "0-9]{2}".
                            Regex regWithRepeat = new Regex(@"\d+\[\d-\d\]\{\d+\}|\[\d-\d\]\{\d+\}");

                            if (regWithRepeat.IsMatch(match.ToString()))
                            {
                                string[] temp = match.ToString().Split(new char[] { '[' }, StringSplitOptions.RemoveEmptyEntries);
                                string startWith = temp[0];
                                string regIntRange = match.ToString();
                                // With a prefix, its parentheses are stripped and the number, here
                                // 1, is appended to both bounds, and the remainder "0-9]{2}" goes
                                // to getMinMaxInt. Without a prefix the whole match is passed on.
                                if (temp.Length == 2)
                                {
                                    temp[0] = temp[0].Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries)[0];
                                    sMinVal += temp[0];
                                    sMaxVal += temp[0];
                                    regIntRange = temp[1];
                                }
                                string a, b;
                                isSuccess = getMinMaxInt(regIntRange, out a, out b) && isSuccess;
                                if (!isSuccess)
                                    break;
                                sMinVal += a;
                                sMaxVal += b;

                            }
                            else
                            {
                                // A number or parenthesized number followed by a range is handed
                                // whole to parseNumberRangeFormat, whose integer bounds are
                                // appended as text.
                                Regex regNumberRange = new Regex(@"(\d+\[\d-\d\])|(\(\d+\)\[\d+\-\d+\])");
                                if (regNumberRange.IsMatch(match.ToString()))
                                {
                                    isSuccess = parseNumberRangeFormat(match.ToString(), out minVal, out maxVal) && isSuccess;
                                    if (!isSuccess)
                                        break;
                                    sMinVal += minVal;
                                    sMaxVal += maxVal;
                                }
                                else
                                {
                                    // For a shape like "1[2][0-5]", the "1[2]" head goes to
                                    // getMinMaxFromIntString and the "[0-5]" tail to
                                    // getRangeMinMax, each appending its bounds in that order.
                                    Regex regIntWithRange = new Regex(@"\d+(\[\d+\])+(\[\d+\-\d+\])+");
                                    if (regIntWithRange.IsMatch(match.ToString()))
                                    {
                                        Regex regInt = new Regex(@"\d+(\[\d+\])+");
                                        int a, b;
                                        var y = getMinMaxFromIntString(regInt.Match(match.ToString()).Value, out a, out b);
                                        sMinVal += a;
                                        sMaxVal += b;

                                        Regex regRange = new Regex(@"(\[\d+\-\d+\])+");
                                        string c, d;
                                        isSuccess = getRangeMinMax(regRange.Match(match.ToString()).Value, out c, out d) && isSuccess;
                                        if (!isSuccess)
                                            break;
                                        sMinVal += c;
                                        sMaxVal += d;
                                    }
                                    else
                                    {
                                        // Fixed digits in brackets without a range, as in "4[2]"
                                        // or "[2]", go whole to getMinMaxFromIntString.
                                        Regex regIntWithoutBrase = new Regex(@"\d+\[\d+\]|\[\d+\]");
                                        if (regIntWithoutBrase.IsMatch(match.ToString()))
                                        {
                                            isSuccess = getMinMaxFromIntString(match.ToString(), out minVal, out maxVal) && isSuccess;
                                            if (!isSuccess)
                                                break;
                                            sMinVal += minVal;
                                            sMaxVal += maxVal;
                                        }
                                        else
                                        {
                                            // A bare single-digit range such as "[3-7]"
                                            // contributes the bounds getRangeMinMax gives for it.
                                            Regex regOnlyRange = new Regex(@"\[\d-\d\]");
                                            if (regOnlyRange.IsMatch(match.ToString()))
                                            {
                                                string a, b;
                                                isSuccess = getRangeMinMax(match.ToString(), out a, out b) && isSuccess;
                                                if (!isSuccess)
                                                    break;
                                                sMinVal += a;
                                                sMaxVal += b;
                                            }
                                            else
                                            {
                                                // The class [^\d+] excludes digits and '+', so this
                                                // fits text holding exactly one run of digits and no
                                                // '+'. That number replaces both bounds outright.
                                                Regex regNum = new Regex(@"^[^\d+]*\d+[^\d+]*$");
                                                if (regNum.IsMatch(match.ToString()))
                                                {
                                                    Regex regOnlyNum = new Regex(@"\d+");
                                                    isSuccess = int.TryParse(regOnlyNum.Match(match.ToString()).Value, out minVal) && isSuccess;
                                                    sMinVal = sMaxVal = minVal.ToString();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Empty strings fail here, so a pattern that produced no digit text is rejected;
                // digit text too long for an int fails too. Because TryParse is evaluated first,
                // minVal and maxVal are assigned even after an earlier failure.
                isSuccess = int.TryParse(sMinVal, out minVal) && isSuccess;
                isSuccess = int.TryParse(sMaxVal, out maxVal) && isSuccess;
                if (isSuccess)
                {
                    // A result whose minimum exceeds its maximum is reported as failure.
                    isSuccess = minVal <= maxVal;
                }
            }
            catch
            {
                // Catches exceptions such as int.Parse overflow while sorting alternation numbers.
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads an integer pattern into its bounds. Accepted shapes are a run of single-digit
        /// ranges "[1-3][0-5]", one range with a repeat "[1-5]{3}", a '|' list "3|10|7", or a plain
        /// number. Anything else still succeeds if int.TryParse reads it, so "-5" gives -5 for both
        /// bounds.
        /// </summary>
        private static bool parseMinMaxInt(string regex, out int minVal, out int maxVal)
        {

            bool isSuccess = true;
            // Inverted sentinels let the '|' branch lower minVal and raise maxVal on the first
            // number it reads.
            minVal = Int32.MaxValue;
            maxVal = Int32.MinValue;

            string patternWithBraceAndRepeat = @"^\s*\[\s*\d\s*-\s*\d\s*]\s*{\s*\d+\s*}$";
            string patternWithBraceOnly = @"^(\s*\[\s*\d\s*-\s*\d\s*\]\s*)+$";
            string patternWithSeparatorOnly = @"^(\s*\d+\s*\|\s*)+\d+\s*$";
            string patternWithoutBraceAndSeparator = @"^(\s*\d+\s*)$";
            Regex regexBraceOnly = new Regex(patternWithBraceOnly);
            Regex patternWithBraceAndRepeatregex = new Regex(patternWithBraceAndRepeat);
            Regex regexSeparatorOnly = new Regex(patternWithSeparatorOnly);
            Regex regexWithoutBraceAndSeparator = new Regex(patternWithoutBraceAndSeparator);
            isSuccess = regexBraceOnly.IsMatch(regex) || patternWithBraceAndRepeatregex.IsMatch(regex)
                        || regexSeparatorOnly.IsMatch(regex) || regexWithoutBraceAndSeparator.IsMatch(regex);

            // On this path a failed parse leaves minVal at 0, as int.TryParse sets it, and maxVal
            // at Int32.MinValue.
            if (!isSuccess)
            {
                isSuccess = int.TryParse(regex, out minVal);
                if (isSuccess)
                {
                    maxVal = minVal;
                    return true;
                }
                return isSuccess;
            }

            // The branch is chosen by which separator is present, checked in the order '|', '{',
            // '-'.
            if (regex.Split('|').Length > 1)
            {
                foreach (string item in regex.Split('|'))
                {
                    int temp;
                    // int.TryParse tolerates the spaces the pattern allows around each number; for
                    // "3|10|7" the loop ends with 3 and 10. An unreadable item marks failure, but
                    // the loop goes on.
                    if (int.TryParse(item, out temp))
                    {
                        if (temp < minVal)
                            minVal = temp;
                        if (temp > maxVal)
                            maxVal = temp;
                    }
                    else
                    {
                        isSuccess = false;
                    }
                }
            }
            else if (regex.Split('{').Length > 1)
            {
                // For "[1-5]{3}", the text after the first '[' splits at ']' into "1-5" and "{3}".
                string[] splitedItems = regex.Split('[')[1].Split(']');
                string minValue = splitedItems[0].Trim();
                string maxValue = splitedItems[1].Trim();

                string[] minSplitedValues = minValue.Split('-');
                string min = "";
                string max = "";
                int repeatCount = 0;
                if (minSplitedValues.Length == 2)
                {
                    // Only the first character of each trimmed side is kept, matching the
                    // single-digit ranges the pattern allows; here "1" and "5".
                    min = minSplitedValues[0].Trim().ElementAt(0).ToString();
                    max = minSplitedValues[1].Trim().ElementAt(0).ToString();
                }
                // "{3}" splits at '}' into "{3" and an empty rest, then at '{' to expose the count
                // 3. Each bound digit is passed with that count to GetRepeatString before being
                // parsed.
                string[] splitMaxValue = maxValue.Split(new char[] { '}' }, 2);
                if (splitMaxValue.Length == 2)
                {
                    splitMaxValue = splitMaxValue[0].Split('{');
                    isSuccess = (int.TryParse(splitMaxValue[1].Trim(), out repeatCount)) && isSuccess;
                    min = min.GetRepeatString(repeatCount);
                    max = max.GetRepeatString(repeatCount);
                    isSuccess = int.TryParse(min, out minVal) && isSuccess;
                    isSuccess = int.TryParse(max, out maxVal) && isSuccess;
                }
            }
            else if (regex.Split('-').Length > 1)
            {
                //only range format with out brace
                string[] splitedItems = regex.Split('-');
                // Splitting "[1-3][0-5]" on '-' gives "[1", "3][0" and "5]". The last character of
                // every piece but the last builds min "10", and the first character of every piece
                // but the first builds max "35".
                string min = "";
                string max = "";
                for (int i = 0; i < splitedItems.Length; i++)
                {
                    if (i == 0)
                    {
                        string temp = splitedItems[i].Trim();
                        min += temp[temp.Length - 1].ToString();
                    }
                    else if (i == splitedItems.Length - 1)
                    {
                        string temp = splitedItems[i].Trim();
                        max += temp[0].ToString();
                    }
                    else
                    {
                        string temp = splitedItems[i].Trim();
                        min += temp[temp.Length - 1].ToString();
                        max += temp[0].ToString();
                    }

                    // Every adjacent pair is checked: the digit before each '-' must be smaller
                    // than the one after it, so "[5-5]" or "[7-2]" returns false at once.
                    if (!(i == splitedItems.Length - 1))
                    {
                        if (splitedItems.Length > i + 1)
                        {
                            string first = splitedItems[i].Trim();
                            string second = splitedItems[i + 1].Trim();
                            int first_val;
                            int.TryParse(first[first.Length - 1].ToString(), out first_val);
                            int second_val;
                            int.TryParse(second[0].ToString(), out second_val);

                            if (first_val > second_val || first_val == second_val)
                            {
                                return false;
                            }
                        }
                    }
                }

                isSuccess = int.TryParse(min, out minVal) && isSuccess;
                isSuccess = int.TryParse(max, out maxVal) && isSuccess;
            }
            else
            {
                // Reached for a lone number matched by the plain-number pattern; both bounds get
                // its value.
                isSuccess = int.TryParse(regex, out minVal);
                if (isSuccess)
                    maxVal = minVal;
                return isSuccess;
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads a letter pattern into its first and last letters as strings, choosing a branch by
        /// how the text ends. The first branch needs more than two pieces after splitting on '[',
        /// ']' and '-' and uses pieces 0 and 2. Since an ending letter also passes that first test,
        /// the second branch is reached only with two or fewer pieces; it uses pieces 0 and 1, so
        /// "A-Z" gives "A" and "Z". Text ending in ']', such as "[A-Z]", fits none and returns
        /// false with empty outputs.
        /// </summary>
        private static bool parseMinMaxCharRange(string regex, out string minVal, out string maxVal)
        {
            bool isSuccess = false;
            minVal = maxVal = string.Empty;
            string pattern1 = @"[A-Za-z]$";
            string pattern2 = @"[A-Z]$";
            string pattern3 = @"[a-z]$";
            string pattern4 = @"[A-Za-z]\{\d+\}$";
            Regex reg1 = new Regex(pattern1);
            Regex reg2 = new Regex(pattern2);
            Regex reg3 = new Regex(pattern3);
            Regex reg4 = new Regex(pattern4);
            if (reg1.IsMatch(regex) && regex.Split(new char[] { '[', ']', '-' }, StringSplitOptions.RemoveEmptyEntries).Length > 2)
            {
                var items = regex.Split(new char[] { '[', ']', '-' }, StringSplitOptions.RemoveEmptyEntries);
                minVal = items[0];
                maxVal = items[2];
                isSuccess = true;
            }
            else if (reg2.IsMatch(regex) || reg3.IsMatch(regex))
            {
                var items = regex.Split(new char[] { '[', ']', '-' }, StringSplitOptions.RemoveEmptyEntries);
                minVal = items[0];
                maxVal = items[1];
                isSuccess = true;
            }
            else if (reg4.IsMatch(regex))
            {
                var items = regex.Split(new char[] { '[', ']', '-', '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
                minVal = items[0];
                maxVal = items[2];
                int count = 0;
                // In the "{n}" branch pieces 0 and 2 are the letters and piece 3 the count; a
                // count that does not parse becomes 0 before GetRepeatString is applied.
                int.TryParse(items[3], out count);
                minVal = minVal.GetRepeatString(count);
                maxVal = maxVal.GetRepeatString(count);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// Inside each group the '|' alternatives split the words apart. The accepted text is
        /// therefore a single true, True, false or False, or one of the pairs "True|false" and
        /// "False|true", with optional surrounding spaces.
        /// </summary>
        private static bool parseBoolRegex(string regex)
        {
            bool isSuccess = true;
            Regex pattern = new Regex(@"^\s*((true|True\s*\|\s*false|False)|(false|False\s*\|\s*true|True)|(true|True|false|False))\s*$");

            isSuccess = pattern.IsMatch(regex);
            if (isSuccess == false)
                return false;

            return isSuccess;
        }

        /// <summary>
        /// Reads a decimal pattern built from an integer-part range and a fraction-part range. Each
        /// part is "[d-d]{d}" or "[d-d]{d,d}", and they are joined either by "\." or by one
        /// character between double quotes. For "[1-3]{1,2}\.[0-9]{1,2}" the two parts are read
        /// separately and their digit texts are joined around '.' to form each bound.
        /// </summary>
        private static bool parseMinMaxFloat(string regex, out decimal minVal, out decimal maxVal)
        {
            bool isSuccess = true;
            // Inverted sentinels as in parseMinMaxInt; they remain when no bounds are computed.
            minVal = new decimal(int.MaxValue);
            maxVal = new decimal(int.MinValue);

            string withBraceNDoubleFormat = @"(\[\s*\d\s*-\s*\d\s*\]\s*{\s*\d\s*,\s*\d\s*})";
            string withBraceNSingleFormat = @"(\[\s*\d\s*-\s*\d\s*\]\s*{\s*\d\s*})";
            string withNumrFormat = @"(\d+)";
            string startP = "^" + @"\s*";
            string endP = @"\s*" + "$";
            string regapCharSpecialSymbols = "\".\"";
            string regapCCharSpecialSymbols = @"\.";
            string expMB_DB = startP + withBraceNDoubleFormat + @"\s*" + "(" + regapCharSpecialSymbols + "|" + regapCCharSpecialSymbols + ")" + @"\s*" + withBraceNDoubleFormat + endP;
            string expMB_SB = startP + withBraceNSingleFormat + @"\s*" + "(" + regapCharSpecialSymbols + "|" + regapCCharSpecialSymbols + ")" + @"\s*" + withBraceNSingleFormat + endP;
            string regBraceSingle_n_BraceDouble = startP + withBraceNSingleFormat + @"\s*" + "(" + regapCharSpecialSymbols + "|" + regapCCharSpecialSymbols + ")" + @"\s*" + withBraceNDoubleFormat + endP;
            string regBraceDouble_n_BraceSingle = startP + withBraceNDoubleFormat + @"\s*" + "(" + regapCharSpecialSymbols + "|" + regapCCharSpecialSymbols + ")" + @"\s*" + withBraceNSingleFormat + endP;
            string expN_n_N = startP + withNumrFormat + @"\s*" + "(" + regapCharSpecialSymbols + "|" + regapCCharSpecialSymbols + ")" + @"\s*" + withNumrFormat + endP;

            Regex reg1 = new Regex(expMB_DB);
            Regex reg2 = new Regex(expMB_SB);
            Regex reg3 = new Regex(regBraceSingle_n_BraceDouble);
            Regex reg4 = new Regex(regBraceDouble_n_BraceSingle);
            Regex reg5 = new Regex(expN_n_N);
            isSuccess = reg1.IsMatch(regex) || reg2.IsMatch(regex) || reg3.IsMatch(regex) || reg4.IsMatch(regex);
            if (isSuccess)
            {
                // Bounds are computed only when splitting on '.' yields exactly two pieces. Each
                // piece is searched for the "[d-d]{d,d}" form, and getMinMaxInt supplies its
                // lowest and highest digit text.
                string[] y = regex.Split('.');
                if (y.Length == 2)
                {
                    Regex y1 = new Regex(withBraceNDoubleFormat);
                    Match x1 = y1.Match(y[0]);
                    Match x2 = y1.Match(y[1]);
                    string n1, n2;
                    isSuccess = getMinMaxInt(x1.ToString(), out n1, out n2);

                    string d1, d2;
                    isSuccess = getMinMaxInt(x2.ToString(), out d1, out d2) && isSuccess;
                    // The minimum joins the smallest integer and fraction texts around '.', the
                    // maximum the largest. decimal.TryParse here uses the current culture, so
                    // whether '.' reads as the decimal separator depends on it.
                    isSuccess = decimal.TryParse(n1 + "." + d1, out minVal) && isSuccess;
                    isSuccess = decimal.TryParse(n2 + "." + d2, out maxVal) && isSuccess;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Reads a date-time pattern cut at ")/(", ")-(" or ") (" into four pieces: month, day,
        /// year and time. Each of the first three may list '|' alternatives, each read with
        /// parseMultipleFormat, and the time piece goes to parseTime. Bounds start inverted (month
        /// 12 and 1, day 31 and 1, year 9999 and 1), so the first successful alternative replaces
        /// them. After any failure, later alternatives are still parsed but no longer widen the
        /// bounds.
        /// </summary>
        private static bool parseMinMaxDateTime(string regex, out DateTime minVal, out DateTime maxVal)
        {
            // DateTime.Now is what the caller receives in both outputs when parsing fails.
            minVal = maxVal = DateTime.Now;
            bool isSuccess = true;
            string[] dformat = regex.Split(new string[] { ")/(", ")-(", ") (" },
                                          StringSplitOptions.RemoveEmptyEntries);
            int minMonth = 12;
            int maxMonth = 1;
            int minDay = 31;
            int maxDay = 1;
            int minYr = 9999;
            int maxYr = 1;
            int hhMin, mmMin, ssMin, hhMax, mmMax, ssMax;
            hhMin = mmMin = ssMin = hhMax = mmMax = ssMax = 0;

            // Without exactly four pieces nothing is parsed, and the inverted starting values go
            // straight into the constructors below.
            if (dformat.Length == 4)
            {
                foreach (string part in dformat[0].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int min, max;
                    isSuccess = parseMultipleFormat(part, out min, out max) && isSuccess;
                    if (isSuccess)
                    {
                        minMonth = minMonth > min ? min : minMonth;
                        maxMonth = maxMonth < max ? max : maxMonth;
                    }
                }
                foreach (string part in dformat[1].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int min, max;
                    isSuccess = parseMultipleFormat(part, out min, out max) && isSuccess;
                    if (isSuccess)
                    {
                        minDay = minDay > min ? min : minDay;
                        maxDay = maxDay < max ? max : maxDay;
                    }
                }
                foreach (string part in dformat[2].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int min, max;
                    isSuccess = parseMultipleFormat(part, out min, out max) && isSuccess;
                    if (isSuccess)
                    {
                        minYr = minYr > min ? min : minYr;
                        maxYr = maxYr < max ? max : maxYr;
                    }
                }
                isSuccess = parseTime(dformat[3], out hhMin, out hhMax, out mmMin, out mmMax, out ssMin, out ssMax) && isSuccess;
            }
            if (isSuccess)
            {
                // The DateTime constructor throws when the combined month and day do not exist,
                // for example a maximum month of 2 with a maximum day of 31; unlike
                // parseMinMaxDateTimeNew, this method has no catch.
                minVal = new DateTime(minYr, minMonth, minDay, hhMin, mmMin, ssMin);
                maxVal = new DateTime(maxYr, maxMonth, maxDay, hhMax, mmMax, ssMax);
            }

            return isSuccess;
        }

        /// <summary>
        /// Splits text at any of the given separators except where the separator sits between two
        /// digits, so ranges such as "[1-9]" stay whole. With '/' and '-', "(0[1-9])/(1[0-2])"
        /// becomes "(0[1-9])" and "(1[0-2])". Separators at the first or last position never split,
        /// and text with no split point comes back as a one-item list.
        /// </summary>
        private static List<string> splitOnSeperater(string regex, char[] seperaters)
        {
            List<string> result = new List<string>();
            int temp = 0;
            for(int i = 0; i< regex.Length; i++)
            {
                if(i > 0 && i < regex.Length- 1 && seperaters.Contains(regex[i]))
                {
                    // Matching a one-character string against \d+ is a digit test on that
                    // character.
                    Regex R1 = new Regex(@"\d+");
                    if (R1.IsMatch(regex[i-1].ToString()))
                    {
                        if (R1.IsMatch(regex[i+1].ToString()))
                            continue;
                    }
                    result.Add(regex.Substring(temp, i - temp));
                    temp = i + 1;
                }
                
            }
            // The remainder after the last split is added only when it is at least two characters
            // long.
            if (temp > 0 && temp < regex.Length - 1)
                result.Add(regex.Substring(temp, regex.Length - temp));

            if (result.Count == 0)
                result.Add(regex);

            return result;
        }

        /// <summary>
        /// Reads a date-time pattern that parseDateTimeFormat has cut into a list: three month/day
        /// alternatives, a year piece and an optional time piece. In each alternative, the text
        /// before the first splitting '/' or '-' gives month bounds; the text after it, split on
        /// '|', gives day bounds, all read with parseMultipleFormatNew. The year piece is split on
        /// '|' the same way. Any exception, such as a list shorter than four entries or an
        /// impossible DateTime, turns into false.
        /// </summary>
        private static bool parseMinMaxDateTimeNew(string regex, out DateTime minVal, out DateTime maxVal)
        {
            minVal = maxVal = DateTime.Now;
            bool isSuccess = true;

            try
            {
                List<string> dateTimeFormat;
                parseDateTimeFormat(regex, out dateTimeFormat);
                // Inverted starting bounds let the first parsed value of each field replace them;
                // later values only widen the range.
                int minMonth = 12;
                int minDay = 31;
                int minYr = 9999;
                
                int maxMonth = 1;
                int maxDay = 1;
                int maxYr = 1;
                int hhMin, mmMin, ssMin, hhMax, mmMax, ssMax;
                hhMin = mmMin = ssMin = hhMax = mmMax = ssMax = 0;

                // Exactly the first three list entries are read as month/day alternatives.
                for (int i = 0; i < 3; i++)
                {
                    List<string> dateParts = splitOnSeperater( dateTimeFormat[i], new char[] { '/', '-' });
                    int min, max;
                    isSuccess = parseMultipleFormatNew(dateParts[0], out min, out max) && isSuccess;
                    if (isSuccess)
                    {
                        minMonth = minMonth > min ? min : minMonth;
                        maxMonth = maxMonth < max ? max : maxMonth;
                    }
                    List<string> MDYPart = splitOnSeperater(dateParts[1], new char[] { '|' });
                    foreach (string item in MDYPart)
                    {
                        isSuccess = parseMultipleFormatNew(item, out min, out max) && isSuccess;
                        // Once a day part fails, the rest of this alternative's day parts are
                        // skipped. Later alternatives still run, but with the flag false they no
                        // longer update any bound.
                        if (!isSuccess)
                        {
                            break;
                        }
                        minDay = minDay > min ? min : minDay;
                        maxDay = maxDay < max ? max : maxDay;
                    }
                }

                string[] YearPart = dateTimeFormat[3].Split(new char[] { '|' });
                foreach (var item in YearPart)
                {
                    int min, max;
                    isSuccess = parseMultipleFormatNew(item, out min, out max) && isSuccess;
                    if (isSuccess)
                    {
                        minYr = minYr > min ? min : minYr;
                        maxYr = maxYr < max ? max : maxYr;
                    }
                }
                // The time piece is optional; without it all time fields stay 0, so both bounds
                // fall at midnight.
                if (dateTimeFormat.Count == 5)
                {
                    isSuccess = parseTime(dateTimeFormat[4], out hhMin, out hhMax, out mmMin, out mmMax, out ssMin, out ssMax)
                                && isSuccess;

                }
                if (isSuccess)
                {
                    minVal = new DateTime(minYr, minMonth, minDay, hhMin, mmMin, ssMin);
                    maxVal = new DateTime(maxYr, maxMonth, maxDay, hhMax, mmMax, ssMax);
                }
            }
            catch
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Splits a date-time pattern into a list. The first balanced parenthesized group is cut at
        /// every ")|(", and the rest of the text is cut at spaces. For "((a)|(b)|(c)) y t" the list
        /// is "((a", "b", "c))", "y", "t", with the outer parentheses left on the first and last
        /// group pieces. Always returns true.
        /// </summary>
        private static bool parseDateTimeFormat(string regex, out List<string> formats)
        {
            bool isSuccess = true;
            formats = new List<string>();
            // stk tracks nesting depth and isDone records that a '(' has been seen; the scan stops
            // at the first ')' that brings the depth back to 0 after that.
            int stk = 0;
            bool isDone = false;
            int end = 0;

            for(int i = 0;i < regex.Length;i++)
            {
                if(regex[i] == '(')
                {
                    stk++;
                    isDone = true;
                }
                else if(regex[i] == ')')
                {
                    stk--;
                    if(stk == 0)
                    {
                        if(isDone)
                        {
                            end = i;
                            break;
                        }
                    }
                }
            }

            // If no group closes, end stays 0, so the group part is just the first character and
            // everything after it is split at spaces.
            string reg1 = regex.Substring(0, end + 1);
            string[] reg2 = regex.Substring(end + 1, regex.Length - end - 1).Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            string[] reg3 = reg1.Split(new string[] { ")|(" }, StringSplitOptions.RemoveEmptyEntries);
            formats.AddRange(reg3);
            formats.AddRange(reg2);
            return isSuccess;
        }

        /// <summary>
        /// Reads "hours:minutes:seconds" into six bounds; the text must split at ':' into exactly
        /// three parts, or all outputs stay 0. Hours may hold two '|' alternatives, each read with
        /// parseNumberRangeFormat and merged into the lowest minimum and highest maximum; with more
        /// than two, only the first is read. Minutes and seconds come from getRangeMinMax.
        /// </summary>
        private static bool parseTime(string regex, out int minHH, out int maxHH, out int minMM, out int maxMM, out int minSS, out int maxSS)
        {
            bool isSuccess = true;
            minHH = minMM = minSS = maxHH = maxMM = maxSS = 0;
            // When the literal text "[AP]" occurs exactly once, the first branch runs. It differs
            // from the other only in cutting the seconds text at its first space, so whatever
            // follows the seconds never reaches getRangeMinMax.
            string[] isAMPM = regex.Split(new string[] { "[AP]" }, StringSplitOptions.None);
            if (isAMPM.Length == 2)
            {
                isAMPM = regex.Split(new Char[] { ':' });
                if (isAMPM.Length == 3)
                {
                    string[] hhRanges = isAMPM[0].Split(new Char[] { '|' });
                    string minValue, maxValue;
                    if (hhRanges.Length == 2)
                    {
                        int min1, min2, max1, max2;
                        isSuccess = parseNumberRangeFormat(hhRanges[0], out min1, out max1) && isSuccess;
                        isSuccess = parseNumberRangeFormat(hhRanges[1], out min2, out max2) && isSuccess;
                        if (isSuccess)
                        {
                            // If the two hour alternatives give 0–9 and 10–23, the hour bounds
                            // become 0 and 23.
                            minHH = min1 < min2 ? min1 : min2;
                            maxHH = max1 > max2 ? max1 : max2;
                        }
                    }
                    else
                    {
                        isSuccess = parseNumberRangeFormat(hhRanges[0], out minHH, out maxHH) && isSuccess;
                    }
                    isSuccess = getRangeMinMax(isAMPM[1], out minValue, out maxValue) && isSuccess;
                    if (isSuccess)
                    {
                        // The TryParse results are not checked; text that does not parse leaves
                        // the value at 0.
                        int.TryParse(minValue, out minMM);
                        int.TryParse(maxValue, out maxMM);
                    }

                    isSuccess = getRangeMinMax(isAMPM[2].Split(new Char[] { ' ' })[0], out minValue, out maxValue) && isSuccess;
                    if (isSuccess)
                    {
                        int.TryParse(minValue, out minSS);
                        int.TryParse(maxValue, out maxSS);
                    }
                }
            }
            else
            {
                isAMPM = regex.Split(new Char[] { ':' });
                if (isAMPM.Length == 3)
                {
                    string[] hhRanges = isAMPM[0].Split(new Char[] { '|' });
                    string minValue, maxValue;
                    if (hhRanges.Length == 2)
                    {
                        int min1, min2, max1, max2;
                        isSuccess = parseNumberRangeFormat(hhRanges[0], out min1, out max1) && isSuccess;
                        isSuccess = parseNumberRangeFormat(hhRanges[1], out min2, out max2) && isSuccess;
                        if (isSuccess)
                        {
                            minHH = min1 < min2 ? min1 : min2;
                            maxHH = max1 > max2 ? max1 : max2;
                        }
                    }
                    else
                    {
                        isSuccess = parseNumberRangeFormat(hhRanges[0], out minHH, out maxHH) && isSuccess;
                    }
                    isSuccess = getRangeMinMax(isAMPM[1], out minValue, out maxValue) && isSuccess;
                    if (isSuccess)
                    {
                        int.TryParse(minValue, out minMM);
                        int.TryParse(maxValue, out maxMM);
                    }
                    isSuccess = getRangeMinMax(isAMPM[2], out minValue, out maxValue) && isSuccess;
                    if (isSuccess)
                    {
                        int.TryParse(minValue, out minSS);
                        int.TryParse(maxValue, out maxSS);
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns a message from CheckConstraintMessage when either end of the generator's range
        /// lies outside the check constraint's range, and an empty string when both ends fit. For a
        /// generator range of 5–50 against a constraint of 0–20, the maximum 50 exceeds 20, so the
        /// message describes "Random(5-50)".
        /// </summary>
        private static string CheckConstraintofTypeRandom<T>(Column column, T colGeneratorMinVal, T colGeneratorMaxVal, T checkConstraintMinVal, T checkConstraintMaxVal) where T : struct, IComparable
        {

            string result = string.Empty;

            try
            {
                // Together the four tests require both generator ends to lie between
                // checkConstraintMinVal and checkConstraintMaxVal inclusive; a value equal to
                // either constraint end counts as fitting.
                if (colGeneratorMinVal.CompareTo(checkConstraintMinVal) < 0
                 || colGeneratorMinVal.CompareTo(checkConstraintMaxVal) > 0
                 || colGeneratorMaxVal.CompareTo(checkConstraintMinVal) < 0
                 || colGeneratorMaxVal.CompareTo(checkConstraintMaxVal) > 0)
                {

                    return CheckConstraintMessage(column, "Random(" + colGeneratorMinVal.ToString()+"-"+ colGeneratorMaxVal.ToString() + ")");
                }
            }
            catch (Exception)
            {
                // The catch rethrows unchanged, so exceptions from CompareTo or
                // CheckConstraintMessage reach the caller as they are.
                throw;
            }
            return result;
        }

        #endregion
    }
}
