/*
 * Converts .NET values into T-SQL literal text for INSERT statements. A dictionary maps each
 * supported type to a composite format pattern. Parse looks up a pattern, falling back to the
 * plain "{0}" pattern for unknown types. FormatFieldValue handles nulls, apostrophes, spatial
 * SRIDs, XML, wrapped bytes, floats and dates, then fills the pattern under invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using SelsaRen.DataGenerator.Generators;
using System.Web;
using System.Xml;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.OutputGenerators.Sql
{
    /// <summary>
    /// Provides methods and initializes dictionary that defines 
    /// how information types should be converted to SQL.
    /// </summary>
    public static class SqlFormatStrings
    {
        /// <summary>
        /// These types are compared with == against o.GetType(), so only exact types match and
        /// derived types fall through to the general case.
        /// </summary>
        private static Type TYPE_BYTE_ARR = typeof(byte[]);
        private static Type TYPE_BITMAP = typeof(Bitmap);
        private static Type TYPE_XML = typeof(XmlDocument);
        private static Type TYPE_FLOAT = typeof(float);
        private static Type TYPE_DOUBLE = typeof(double);
        private static Type TYPE_DATETIME = typeof(DateTime);
        private static Type TYPE_STRING = typeof(string);
        private static Type TYPE_GEOMETRY = typeof(SqlGeometry);
        private static Type TYPE_GEOGRAPHY = typeof(SqlGeography);
        private static Type TYPE_WRAPPED_BYTES = typeof(WrappedBytes);

        /// <summary>
        /// Holds the format texts of type given as a key.
        /// </summary>
        private static readonly Dictionary<Type, string> s_conversion = new Dictionary<Type, string>()
        {
            { typeof(bool), "CAST('{0}' AS BIT)" },
            { typeof(byte), "{0}" },
            { typeof(short), "{0}" },
            { typeof(int), "{0}" },
            { typeof(long), "{0}" },
            { typeof(float), "{0}" },
            { typeof(double), "{0}" },
            { typeof(DateTime), "CAST('{0}' AS DATETIME)" },
            { typeof(DateTimeOffset), "CAST('{0}' AS DATETIMEOFFSET)" },
            { typeof(TimeSpan), "CAST('{0}' AS TIME)" },
            { typeof(System.Data.SqlTypes.SqlMoney), "{0}" },
            { typeof(System.Data.SqlTypes.SqlDecimal), "{0}" },
            { typeof(decimal), "{0}" },
            { typeof(byte[]), "0x{0}" },
            { typeof(string), "N'{0}'" },
            { typeof(XmlDocument), "N'{0}'" },
            { typeof(System.Data.SqlTypes.SqlGuid), "CAST('{0}' AS UNIQUEIDENTIFIER)" },
            { typeof(System.Guid), "CAST('{0}' AS UNIQUEIDENTIFIER)" },
            { typeof(Microsoft.SqlServer.Types.SqlGeography), "geography::STPointFromText('{0}', {1})" },
            { typeof(Microsoft.SqlServer.Types.SqlGeometry), "geometry::STPointFromText('{0}', {1})" },
            { typeof(Microsoft.SqlServer.Types.SqlHierarchyId), "hierarchyid::Parse('{0}')" }
        };

        /// <summary>
        /// Gets the formatted string for given type.
        /// </summary>
        /// <param name="type">Type as a key to dictionary.</param>
        /// <returns>Formatted string.</returns>
        public static string Parse(Type type)
        {
            try
            {
                // The lookup is by exact type. A missing key throws KeyNotFoundException, and the
                // catch then returns the int pattern "{0}", so the value's own text is written
                // unquoted; WrappedBytes, for example, has no key.
                return s_conversion[type];
            }
            catch
            {
                return s_conversion[typeof(int)];
            }
        }

        /// <summary>
        /// Gets the SQL formatted string for given object value.
        /// </summary>
        /// <param name="o">Object to format.</param>
        /// <param name="dateFormat">Specifies the format in which 
        /// date data type will be returned.</param>
        public static string FormatFieldValue(object o, string dateFormat)
        {
            Type type;
            // Null and DBNull.Value both become the bare keyword NULL, whatever the column's type.
            if ((o != null) && (o != DBNull.Value))
            {
                type = o.GetType();
            }
            else
            {
                return "NULL";
            }

            // Doubles apostrophes so they can sit inside a quoted SQL literal, for example O'Brien
            // becomes O''Brien. o then holds the escaped text, but type keeps the original type,
            // so a string still gets N'{0}' and yields N'O''Brien'.
            if (o.ToString().Contains("'"))
            {
                System.Text.StringBuilder workString = new StringBuilder();
                string heroString = o.ToString();
                for (int j = 0; j < heroString.Length; j++)
                {
                    char odd = heroString[j];
                    workString.Append(odd);
                    // Each character is ASCII-encoded and its first byte compared with 39, the
                    // apostrophe. Characters outside ASCII encode as '?' and never match.
                    byte[] gg = System.Text.Encoding.ASCII.GetBytes(odd.ToString());
                    if (gg[0] == 39)
                    {
                        workString.Append("'");
                    }
                }
                o = workString;
            }
            // The spatial patterns take two arguments: the value's text and its SRID, read from
            // whichever of the two casts below succeeds.
            if (type == TYPE_GEOMETRY || type == TYPE_GEOGRAPHY)
            {
                SqlGeometry geometry = o as SqlGeometry;
                SqlGeography geography = o as SqlGeography;
                return string.Format(
                    CultureInfo.InvariantCulture, SqlFormatStrings.Parse(type),
                    o, geometry == null ? geography.STSrid : geometry.STSrid);
            }
            if (type == TYPE_XML)
            {
                // XML uses InnerXml with its own apostrophes doubled, wrapped as N'...'.
                string temp = ((XmlDocument)o).InnerXml.Replace("'", "''");
                return string.Format(CultureInfo.InvariantCulture, SqlFormatStrings.Parse(type), temp);
            }
            if (type == TYPE_WRAPPED_BYTES)
            {
                // WrappedBytes is written as uppercase hex with a 0x prefix, for example bytes
                // 0x0A and 0xFF give 0x0AFF. Because its type has no key, Parse returns "{0}" and
                // the text is inserted unchanged.
                string bytesString = "0x";
                var bytes = (o as WrappedBytes).Bytes;
                foreach (byte b in bytes)
                {
                    bytesString += b.ToString("X2", CultureInfo.InvariantCulture);
                }
                return string.Format(CultureInfo.InvariantCulture, SqlFormatStrings.Parse(typeof(WrappedBytes)), bytesString);
            }
            if (type == TYPE_FLOAT)
            {
                // The "r" round-trip format keeps enough digits to read the same float back, for
                // example 0.1f is written as 0.1.
                return string.Format(CultureInfo.InvariantCulture, SqlFormatStrings.Parse(type), ((float)o).ToString("r", CultureInfo.InvariantCulture));
            }
            if (type == TYPE_DATETIME)
            {
                if (dateFormat == null)
                {
                    // Without a format, the DateTime is written with the invariant culture's
                    // default date and time text inside CAST('...' AS DATETIME).
                    return string.Format(CultureInfo.InvariantCulture, SqlFormatStrings.Parse(type), o);
                }
                // With a format such as "yyyy-MM-dd HH:mm:ss", the date text comes from
                // ToString(dateFormat). That call uses the current culture for any
                // culture-dependent parts.
                return string.Format(CultureInfo.InvariantCulture, "CAST('{0}' AS DATETIME)", ((DateTime)o).ToString(dateFormat));
            }
            // General case: the type's pattern filled with the value's invariant-culture text. For
            // example, 1.5 becomes 1.5 rather than 1,5, true becomes CAST('True' AS BIT), and a
            // Guid is wrapped in CAST('...' AS UNIQUEIDENTIFIER). A byte array is first passed to
            // HexString.GetByteArrayValue and placed after 0x.
            return string.Format(CultureInfo.InvariantCulture, SqlFormatStrings.Parse(type),
                type == typeof(byte[]) ? HexString.GetByteArrayValue(o as byte[]) : o);
        }
    }
}
