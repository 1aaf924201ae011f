/*
 * Holds one row of type facts per SQL Server system type and copies a row onto a column. The
 * static constructor fills a case-insensitive table through Add. Callers test a name with
 * IsSystemType and then call Apply. Apply resolves synonyms and copies the row's class, type id,
 * length, precision and scale onto the column. It then lets the row's argument kind override those
 * values from the given arguments and builds the column's TypeStatement. Numeric arguments pass
 * through Number, whose int.Parse throws FormatException on text that is not a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelsaRen.Common.Scripting
{
    /// <summary>
    /// SQL Server's system types: what a column of each type reports (class, type id, length, precision, scale)
    /// </summary>
    internal static class NativeTypes
    {
        /// <summary>
        /// How a type's arguments are read: none at all, a length or max, a precision and a scale,
        /// or a count of fractional-second digits.
        /// </summary>
        private enum Args { None, Length, PrecisionScale, FractionalDigits }

        /// <summary>
        /// One row of the table: the values Apply copies onto a column before argument handling,
        /// and the argument kind that chooses that handling.
        /// </summary>
        private class Info
        {
            public ClassOfNativeType Class;
            public int TypeId;
            public int Length;
            public int Precision;
            public int Scale;
            public Args Args;
        }

        /// <summary>
        /// Keys compare case-insensitively, so INT and int find the same row.
        /// </summary>
        private static readonly Dictionary<string, Info> s_types = new Dictionary<string, Info>(StringComparer.OrdinalIgnoreCase);

        static NativeTypes()
        {
            // Each row gives the name, class, type id, length, precision, scale and argument kind;
            // for types that take arguments, Apply replaces some of these from the arguments or
            // from its own defaults.
            Add("bit", ClassOfNativeType.Numeric, 104, 1, 1, 0);
            Add("tinyint", ClassOfNativeType.Numeric, 48, 1, 3, 0);
            Add("smallint", ClassOfNativeType.Numeric, 52, 2, 5, 0);
            Add("int", ClassOfNativeType.Numeric, 56, 4, 10, 0);
            Add("bigint", ClassOfNativeType.Numeric, 127, 8, 19, 0);
            Add("money", ClassOfNativeType.Numeric, 60, 8, 19, 4);
            Add("smallmoney", ClassOfNativeType.Numeric, 122, 4, 10, 4);
            Add("decimal", ClassOfNativeType.Numeric, 106, 9, 18, 0, Args.PrecisionScale);
            Add("numeric", ClassOfNativeType.Numeric, 108, 9, 18, 0, Args.PrecisionScale);
            Add("float", ClassOfNativeType.ApproximateNumericClass, 62, 8, 53, 0);
            Add("real", ClassOfNativeType.ApproximateNumericClass, 59, 4, 24, 0);
            Add("date", ClassOfNativeType.DateTime, 40, 3, 0, 0);
            Add("smalldatetime", ClassOfNativeType.DateTime, 58, 4, 0, 0);
            Add("datetime", ClassOfNativeType.DateTime, 61, 8, 3, 3);
            Add("datetime2", ClassOfNativeType.DateTime, 42, 8, 7, 7, Args.FractionalDigits);
            Add("datetimeoffset", ClassOfNativeType.DateTime, 43, 10, 7, 7, Args.FractionalDigits);
            Add("time", ClassOfNativeType.DateTime, 41, 5, 7, 7, Args.FractionalDigits);
            Add("char", ClassOfNativeType.StringCharacter, 175, 1, 1, 0, Args.Length);
            Add("varchar", ClassOfNativeType.StringCharacter, 167, 1, 1, 0, Args.Length);
            Add("text", ClassOfNativeType.StringCharacter, 35, int.MaxValue, int.MaxValue, 0);
            Add("nchar", ClassOfNativeType.StringUnicode, 239, 1, 1, 0, Args.Length);
            Add("nvarchar", ClassOfNativeType.StringUnicode, 231, 1, 1, 0, Args.Length);
            Add("ntext", ClassOfNativeType.StringUnicode, 99, 1073741823, 1073741823, 0);
            Add("binary", ClassOfNativeType.StringBinary, 173, 1, 1, 0, Args.Length);
            Add("varbinary", ClassOfNativeType.StringBinary, 165, 1, 1, 0, Args.Length);
            Add("image", ClassOfNativeType.StringBinary, 34, int.MaxValue, int.MaxValue, 0);
            Add("timestamp", ClassOfNativeType.StringBinary, 189, 8, 0, 0);
            Add("uniqueidentifier", ClassOfNativeType.SystemTypes, 36, 16, 0, 0);
            Add("hierarchyid", ClassOfNativeType.Udt, 240, 892, 0, 0);
            Add("geometry", ClassOfNativeType.Others, 240, -1, 0, 0);
            Add("geography", ClassOfNativeType.Others, 240, -1, 0, 0);
            Add("xml", ClassOfNativeType.Others, 241, -1, 0, 0);
            Add("sql_variant", ClassOfNativeType.Others, 98, 8016, 0, 0);
        }

        private static void Add(string name, ClassOfNativeType cls, int typeId, int length, int precision, int scale, Args args = Args.None)
        {
            // A later Add with the same name replaces the earlier row.
            s_types[name] = new Info { Class = cls, TypeId = typeId, Length = length, Precision = precision, Scale = scale, Args = args };
        }

        public static bool IsSystemType(string name)
        {
            // Synonyms count as known because Synonym maps each of them to a row of the table.
            return s_types.ContainsKey(name) || IsSynonym(name);
        }

        private static bool IsSynonym(string name)
        {
            // A null list makes Synonym only answer, without adding sysname's length to anything.
            return Synonym(name, null) != null;
        }

        /// <summary>
        /// rowversion, sysname and the ANSI spellings, as the system type and arguments they stand for
        /// </summary>
        private static string Synonym(string name, List<string> args)
        {
            switch (name.ToLowerInvariant())
            {
                case "rowversion": return "timestamp";
                // sysname adds the length 128 to the arguments, so Apply reads it as nvarchar with
                // a length of 128.
                case "sysname": args?.Add("128"); return "nvarchar";
                case "integer": return "int";
                case "dec": return "decimal";
                case "character": return "char";
                case "national": return "nchar";
                default: return null;
            }
        }

        /// <summary>
        /// Sets the column's type members from a system type name and its arguments ("max" or numbers)
        /// </summary>
        public static void Apply(SqlColumn column, string typeName, List<string> args)
        {
            // Works on a copy because Synonym may add to the list, which would otherwise change
            // the caller's list, such as an alias type's stored arguments.
            args = new List<string>(args);
            string name = Synonym(typeName, args) ?? typeName.ToLowerInvariant();
            // float(n) with n up to 24 becomes real, the 4-byte row; a larger n, or no argument,
            // stays float.
            if (name == "float" && args.Count > 0 && Number(args[0]) <= 24)
                name = "real";
            // rowversion has already been mapped to timestamp by Synonym, so both spellings set
            // this flag.
            if (name == "timestamp")
                column.IsTimestamp = true;
            // The indexer throws KeyNotFoundException for a name that is neither in the table nor
            // a synonym; callers test the name with IsSystemType first.
            Info info = s_types[name];
            column.NativeTypeName = name;
            column.ClassOfThisNativeType = info.Class;
            column.SystemTypeId = info.TypeId;
            column.Length = info.Length;
            column.Precision = info.Precision;
            column.Scale = info.Scale;
            // TypeStatement starts as the quoted type name; the cases below append its arguments.
            string statement = SqlLexer.Quote(name);
            switch (info.Args)
            {
                case Args.Length:
                    // No argument means length 1 and max means -1: varchar(50) gives Length and
                    // Precision 50 and the text (50), while varchar(max) gives -1 and the text
                    // (max).
                    int length = args.Count == 0 ? 1 : args[0].Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : Number(args[0]);
                    column.Length = column.Precision = length;
                    statement += length < 0 ? "(max)" : "(" + length.ToString(CultureInfo.InvariantCulture) + ")";
                    break;
                case Args.PrecisionScale:
                    column.Precision = args.Count > 0 ? Number(args[0]) : 18;
                    column.Scale = args.Count > 1 ? Number(args[1]) : 0;
                    // Storage bytes follow the precision band: 1 to 9 take 5, 10 to 19 take 9, 20
                    // to 28 take 13, and more take 17; decimal(12, 2) gives Length 9 and the text
                    // (12, 2).
                    column.Length = column.Precision <= 9 ? 5 : column.Precision <= 19 ? 9 : column.Precision <= 28 ? 13 : 17;
                    statement += string.Format(CultureInfo.InvariantCulture, "({0}, {1})", column.Precision, column.Scale);
                    break;
                case Args.FractionalDigits:
                    // One argument sets both precision and scale; without one, the row's 7 stays,
                    // so datetime2 alone still gets the text (7).
                    if (args.Count > 0)
                        column.Precision = column.Scale = Number(args[0]);
                    statement += "(" + column.Precision.ToString(CultureInfo.InvariantCulture) + ")";
                    break;
            }
            column.TypeStatement = statement;
        }

        private static int Number(string text)
        {
            // Parsed with the invariant culture, so the result does not depend on the machine's
            // settings; non-numeric text throws FormatException, which the script reader's
            // statement loop reports.
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
