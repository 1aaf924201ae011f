/*
 * Converts a raw source value into the type a target column expects. Do is the entry point: it
 * passes null input straight through, then sends the value to a string, integer or date converter
 * depending on the column. UniversalParse instead trims strings to the column precision and calls
 * the target type's own static Parse(string). Failures do not throw to the caller; they come back
 * as default(T), and the exception is stored in the static DataException, which all callers share.
 */
using System;
using System.Linq;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators.DataSource
{
    public class Parsing
    {
        /// <summary>
        /// Edge columns return the item unchanged. For other columns, the length limit comes from
        /// the SQL type statement, and the text is cut to at most that many characters.
        /// </summary>
        private static T ToString<T>(Column targetColumn, object item)
        {
            int maxStringLength_ = 0;
            if (targetColumn is EdgeColumn) return (T)item;
            string userTypeMaxSize = targetColumn.BaseColumn.TypeStatement;
            // The checks run in this order because "varchar(max)" contains both "max" and "char";
            // putting "max" first gives it 8000 characters instead of its precision. A type that
            // matches none of the three has no limit.
            if (userTypeMaxSize.Contains("max")) { maxStringLength_ = 8000; }
            else if (userTypeMaxSize.Contains("text")) { maxStringLength_ = targetColumn.BaseColumn.Length; }
            else if (userTypeMaxSize.Contains("char")) { maxStringLength_ = targetColumn.BaseColumn.Precision; }
            else { maxStringLength_ = int.MaxValue; }
            // A DateTime at exactly midnight becomes a short date string, so the text holds no
            // "00:00:00" part; other values keep their default ToString form.
            item = CheckIfDateTime(item);
            string retval = "";
            // Take copes with a limit larger than the text, so "abc" with a limit of 8000 stays
            // "abc".
            foreach (var e in item.ToString().Take(maxStringLength_))
            {
                retval += e.ToString();
            }
            return (T)(object)retval;
        }

        private static object CheckIfDateTime(object item)
        {
            if (item is DateTime)
            {
                DateTime dt = Convert.ToDateTime(item);
                if (dt.TimeOfDay.Hours == 0 && dt.TimeOfDay.Minutes == 0 && dt.TimeOfDay.Seconds == 0)
                    item = new DateTime(dt.Year, dt.Month, dt.Day).ToString("d");
            }
            return item;
        }

        private static T ToNumeric<T>(Column targetColumn, object item)
        {
            try
            {
                // The value is parsed from its string form into the column's CLR integer type.
                // Columns of any other CLR type keep the item as it is and rely on the cast to T.
                if (targetColumn.CSharpType == typeof(byte))
                {
                    item = Convert.ToByte(item.ToString());

                }
                else if (targetColumn.CSharpType == typeof(Int16))
                {
                    item = Convert.ToInt16(item.ToString());

                }
                else if (targetColumn.CSharpType == typeof(Int32))
                {
                    item = Convert.ToInt32(item.ToString());
                }
                else if (targetColumn.CSharpType == typeof(Int64))
                {
                    item = Convert.ToInt64(item.ToString());
                }
                return (T)item;
            }
            catch (OverflowException numericOverflowException__)
            {
                // Overflow (such as "300" for a byte), a bad cast or a parse failure all end the
                // same way: the exception is kept in DataException and default(T) is returned.
                DataException = numericOverflowException__;
                return default(T);
            }
            catch (InvalidCastException typeCastException__)
            {
                DataException = typeCastException__;
                return default(T);
            }
            catch (Exception invalidCastException__)
            {
                DataException = invalidCastException__;
                return default(T);
            }
            
        }



        private static T ToDates<T>(Column targetColumn, object item)
        {
            try
            {
                TimeSpan tspan;
                DateTimeOffset dto;
                // TimeSpan is tried first, so time-only text such as "10:30" becomes 10:30 on
                // 0001-01-01 rather than a time on today's date.
                if (TimeSpan.TryParse(item.ToString(), out tspan))
                {
                    item = new DateTime(1,1,1) + tspan;
                }
                else if (DateTimeOffset.TryParse(item.ToString(), out dto))
                {
                    // Only the clock time as written is kept; the offset is dropped.
                    item = dto.DateTime;
                }
                else
                    item = Convert.ToDateTime((string)item);
                return (T)item;
            }
            catch (Exception e)
            {
                DataException = e;
                return default(T);
            }
        }

        /// <summary>
        /// Dispatch order: a null column casts the item directly, and a null item gives default(T).
        /// After that a string column goes to ToString, any user type whose name contains "int"
        /// goes to ToNumeric, and a DateTime column goes to ToDates. Anything else is cast as it
        /// is.
        /// </summary>
        public static T Do<T>(Column targetColumn, object item)
        {
            if (targetColumn == null)
            {
                return (item == null) ? default(T) : (T)item;
            }

            if (item == null)
            {
                return default(T);
            }

            Type csharpType = targetColumn == null ? typeof(T) : targetColumn.CSharpType;
            // DataException is cleared here so that, after a call through Do, it describes only
            // that call.
            DataException = null;

            if (csharpType == typeof(string))
            {
                return ToString<T>(targetColumn, item);
            }

            // This is a substring match, so "tinyint", "smallint", "int" and "bigint" all reach
            // ToNumeric.
            if(targetColumn.BaseColumn.UnqualifiedUserTypeName.Contains("int"))
            {
                return ToNumeric<T>(targetColumn, item);
            }


            if (csharpType == typeof(DateTime))
            {
                return ToDates<T>(targetColumn, item);
            }
            return (T)item;
        }

        /// <summary>
        /// Unlike Do, this method does not clear DataException first, so a value from an earlier
        /// failure stays until a later call fails.
        /// </summary>
        public static T UniversalParse<T>(Column targetColumn, object item)
        {
            try
            {
                if (targetColumn!= null && targetColumn.CSharpType == typeof(string))
                {
                        int maxChar = 1;
                        // A precision of -1 or 0 gives no usable size, so 1000 characters is the
                        // limit. For example, with precision 5, "abcdefg" becomes "abcde".
                        if(targetColumn.BaseColumn.Precision == -1 
                            || targetColumn.BaseColumn.Precision == 0)
                        {
                            maxChar = 1000;
                        }
                        else
                        {
                            maxChar = targetColumn.BaseColumn.Precision;
                        }
                        int length = item.ToString().Length;
                        item = ( maxChar < length) ? item.ToString().Substring(0, maxChar) : item;
                }
                // A type with a public static Parse(string), such as int, is parsed through it; a
                // type without one falls through to a direct cast.
                var candidateMethod = typeof(T).GetMethod("Parse", new[] { typeof(string) });
                if (candidateMethod != null)
                {
                    var invokeResult = candidateMethod.Invoke(typeof(T), new object[] { item.ToString() });
                    if (invokeResult != null)
                        return (T)invokeResult;
                }
                return (T)item;
            }
            catch (Exception ex)
            {
                DataException = ex;
                return default(T);
            }
        }

        /// <summary>
        /// This property is static, so every caller and every thread sees the exception from the
        /// most recent failing call.
        /// </summary>
        public static Exception DataException { get; set; }
    }



}
