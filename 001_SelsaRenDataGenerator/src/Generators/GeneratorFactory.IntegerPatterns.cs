/*
 * Turns a digit pattern built from bracket tokens into the smallest and largest integers it can
 * produce. parseMultipleFormat finds tokens shaped like 12[345], [345], 12[3-5]{2}, [3-5]{2},
 * 12[3-5] and [3-5]. It hands each token to one of four helpers according to its shape and appends
 * the helper's low and high parts to two running strings. Only after the last token are those
 * strings parsed as ints and checked so that the low is not above the high. The helpers share no
 * state and read only the token text they are given.
 */
using SelsaRen.DataGenerator.Extensions;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelsaRen.DataGenerator.Generators
{
    public partial class GeneratorFactory
    {
        /// <summary>
        /// Returns false if any token fails, if no token is found (an empty string does not parse),
        /// if a joined string overflows int, or if min ends up above max. Text between tokens is
        /// not added to either string.
        /// </summary>
        private static bool parseMultipleFormat(string regex, out int minVal, out int maxVal)
        {
            minVal = maxVal = 0;
            var minStr = string.Empty;
            var maxStr = string.Empty;

            var success = true;

            // Alternation picks the first alternative that matches at a position, so the repeat
            // forms come before the plain range forms. Otherwise "12[3-5]{2}" would match as
            // "12[3-5]" and its "{2}" would be left behind.
            var myReg = new Regex(@"\d+\[\d+\]|\[\d+\]|(\d+\[\d-\d\]\{\d+\})|\d+\[\d-\d\]|(\[\d-\d\]\{\d+\})|\[\d-\d\]");
            var matches = myReg.Matches(regex);

            foreach (var match in matches)
            {
                var oneToOneRegex = new Regex(@"\d+\[\d+\]|\[\d+\]");

                // IsMatch is not anchored, so the checks must run in this order. The pattern
                // \d+\[\d-\d\] would also match inside a repeat token such as "12[3-5]{2}".
                if (oneToOneRegex.IsMatch(match.ToString()))
                {
                    // Each bracketed digit string adds its first and last digit, e.g. "12[345]"
                    // gives 123 and 125.
                    success &= getMinMaxFromIntString(match.ToString(), out minVal, out maxVal);

                    if (!success)
                        break;

                    // The value is appended as a parsed int rather than as text, so a token such
                    // as "0[12]" adds "1" and "2", not "01" and "02".
                    minStr += minVal;
                    maxStr += maxVal;
                    continue;
                }
                else
                {
                    var onToOneWithRepeatRegex = new Regex(@"\d+\[\d-\d\]\{\d+\}|\[\d-\d\]\{\d+\}");
                    if (onToOneWithRepeatRegex.IsMatch(match.ToString()))
                    {
                        // For "12[3-5]{2}" the split gives "12" and "3-5]{2}". The 12 goes to both
                        // strings and the rest is expanded by getMinMaxInt. For "[3-5]{2}" there
                        // is one piece, so the whole token is passed on.
                        var regs = match.ToString().Split(new[] { '[' }, StringSplitOptions.RemoveEmptyEntries);
                        string repeatReg = match.ToString(); ;
                        var number = regs[0];
                        if (regs.Length == 2)
                        {
                            minStr += regs[0];
                            maxStr += regs[0];
                            repeatReg = regs[1];
                        }

                        string repeatMin, repeatMax;
                        success &= getMinMaxInt(repeatReg, out repeatMin, out repeatMax);

                        if (!success)
                            break;

                        minStr += repeatMin;
                        maxStr += repeatMax;
                        continue;
                    }
                    else
                    {
                        var multiToMultiRegex = new Regex(@"\d+\[\d-\d\]");

                        if (multiToMultiRegex.IsMatch(match.ToString()))
                        {
                            // "12[3-5]" splits into 12, 3 and 5, giving 123 and 125.
                            success &= parseNumberRangeFormat(match.ToString(), out minVal, out maxVal);

                            if (!success)
                                break;

                            minStr += minVal;
                            maxStr += maxVal;
                        }
                        else
                        {
                            var rangeRegex = new Regex(@"\[\d-\d\]");

                            if (rangeRegex.IsMatch(match.ToString()))
                            {
                                string rangeMin, rangeMax;
                                // A bare "[3-5]" adds the strings "3" and "5", so leading zeros
                                // such as in "[0-9]" are kept.
                                success &= getRangeMinMax(match.ToString(), out rangeMin, out rangeMax);

                                if (!success)
                                    break;

                                minStr += rangeMin;
                                maxStr += rangeMax;
                            }
                        }

                    }

                }
            }

            // These parses overwrite any values the helpers left in minVal and maxVal. Only the
            // joined strings decide the result.
            success &= int.TryParse(minStr, out minVal);
            success &= int.TryParse(maxStr, out maxVal);

            if (success)
                success &= minVal <= maxVal;

            return success;
        }

        /// <summary>
        /// Returns true with both values at 0 when the split does not give two or three parts. Two
        /// parts read as [a-b]. Three parts put the leading number in front of each bound.
        /// </summary>
        private static bool parseNumberRangeFormat(string regex, out int minVal, out int maxVal)
        {
            minVal = maxVal = 0;

            var myStrs = regex.Split(new[] { '-', '[', ']', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);

            var success = true;

            if (myStrs.Length == 2)
            {
                var numberMinStr = myStrs[0].Trim();
                var numberMaxStr = myStrs[1].Trim();

                success &= int.TryParse(numberMinStr, out minVal);
                success &= int.TryParse(numberMaxStr, out maxVal);

                if (success)
                    success &= minVal <= maxVal;
            }

            else if (myStrs.Length == 3)
            {
                var number = myStrs[0].Trim();
                var numberMinStr = myStrs[1].Trim();
                var numberMaxStr = myStrs[2].Trim();
                success &= int.TryParse(number + numberMinStr, out minVal);
                success &= int.TryParse(number + numberMaxStr, out maxVal);

                if (success)
                    success &= minVal <= maxVal;

            }

            return success;
        }

        /// <summary>
        /// Leading digits outside the brackets become a prefix shared by both results. Each
        /// bracketed group must pass IsInAscSequence, and only its first and last characters are
        /// used, so "[135]" gives 1 and 5.
        /// </summary>
        private static bool getMinMaxFromIntString(string regex, out int minVal, out int maxVal)
        {
            maxVal = minVal = 0;

            var myStrs = regex.Split(new[] { '[', ']', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);

            var success = true;

            string stminVal = "";
            string stmaxVal = "";
            var isPrefix = !regex.TrimStart().StartsWith("[");
            foreach (var numStr in myStrs)
            {
                var num = numStr.Trim();

                if (isPrefix)
                {
                    isPrefix = false;
                    stminVal += num;
                    stmaxVal += num;
                    continue;
                }

                // Fails at once, without parsing anything, if a group does not pass
                // IsInAscSequence.
                if (!num.IsInAscSequence())
                    return false;

                stminVal += num[0];
                stmaxVal += num[num.Length - 1];
            }
            success &= int.TryParse(stminVal, out minVal);
            success &= int.TryParse(stmaxVal, out maxVal);

            return success;
        }

        /// <summary>
        /// After the split, even positions are joined into the min string and odd positions into
        /// the max string. An odd number of parts leaves both strings empty and still returns true.
        /// </summary>
        private static bool getRangeMinMax(string regex, out string minVal, out string maxVal)
        {
            minVal = maxVal = "";
            var success = true;

            var myStrs = regex.Split(new[] { '[', '-', ']', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
            string stminVal = "";
            string stmaxVal = "";
            if (myStrs.Length % 2 == 0)
            {
                for (int i = 0; i < myStrs.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        var num = myStrs[i].Trim();
                        stminVal += num;
                        continue;
                    }
                    else
                    {
                        var num = myStrs[i].Trim();
                        stmaxVal += num;
                    }

                }

                int tmpMinVal, tmpMaxVal;
                // These parses only check that the strings are numeric. The results are discarded
                // and the text is returned as it is.
                success &= int.TryParse(stminVal, out tmpMinVal);
                success &= int.TryParse(stmaxVal, out tmpMaxVal);

                minVal = stminVal;
                maxVal = stmaxVal;
            }

            return success;
        }

        /// <summary>
        /// Expects text such as "3-5]{2}" or "[3-5]{2}" that has at least two parts once split on
        /// brackets. Only the first character of each bound is kept.
        /// </summary>
        private static bool getMinMaxInt(string regex, out string minVal, out string maxVal)
        {
            minVal = "";
            maxVal = "";
            int convMinVal;
            int convMaxVal;
            int convMinRepeatVal;
            int convMaxRepeatVal;
            var success = true;

            string minValue = "";
            string maxValue = "";
            string minValueRepeat = "";
            string maxValueRepeat = "";

            var myStrs = regex.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);

            var num = myStrs[0].Trim();
            var repeatN = myStrs[1].Trim();

            var nums = num.Split(new[] { '-' });

            if (nums.Length == 2)
            {
                minValue = nums[0].Trim().ElementAt(0).ToString();
                maxValue = nums[1].Trim().ElementAt(0).ToString();
            }

            // The count inside the braces may be a single value used for both results, or an "a,b"
            // pair that gives separate counts for the min and the max.
            var nRepeat = repeatN.Split(new[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries)[0].Split(new[] { ',' });
            if (nRepeat.Length == 2)
            {
                minValueRepeat = nRepeat[0].Trim();
                maxValueRepeat = nRepeat[1].Trim();
            }
            else
            {
                minValueRepeat = maxValueRepeat = nRepeat[0].Trim();
            }

            // TryParse sets a failed value to 0. GetRepeatString below still runs with that count,
            // but the method then returns false.
            success &= int.TryParse(minValue, out convMinVal);
            success &= int.TryParse(maxValue, out convMaxVal);
            success &= int.TryParse(minValueRepeat, out convMinRepeatVal);
            success &= int.TryParse(maxValueRepeat, out convMaxRepeatVal);

            minValue = minValue.GetRepeatString(convMinRepeatVal);
            maxValue = maxValue.GetRepeatString(convMaxRepeatVal);

            minVal = minValue;
            maxVal = maxValue;

            return success;
        }
    }
}
