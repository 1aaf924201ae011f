/*
 * Builds a default regular expression, or a reference to a named value type, for a column from its
 * native type class, type statement, table name and column name. GetDefaultExpression dispatches
 * on the type class: numeric, date/time, binary, spatial, hierarchy and system types get fixed
 * patterns, with a '%' placeholder sized from the column. String columns go through
 * GetResourceByColumn, which classifies the table and column names into an area, picks a type name
 * within that area, and then returns a predefined resource, a quoted "$" reference, or a sized
 * random-letters pattern.
 */
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Common.Scripting;
using System;
using System.Linq;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Helpers;

namespace SelsaRen.Generate.UI.Controls.StandardGenerators.RegularExpression
{
    public class DefaultHelper
    {
        private const string GUID_EXPRESSION = "([0-9]|[a-f]){8}-([0-9]|[a-f]){4}-([0-9]|[a-f]){4}-([0-9]|[a-f]){4}-([0-9]|[a-f]){12}";
        private const string HIERARCHY_ID_EXPRESSION = "/[1-9]+/";
        private const string BIT_EXPRESSION = "True|False";
        private const string DATE_TIME_EXPRESSION = "((02/(0[1-9]|(1|2)[0-8]))|((04|06|09|11)/(0[1-9]|(1|2)[0-9]|(30)))|(01|03|05|07|08|10|12)/(0[1-9]|(1|2)[0-9]|(3)[0-1]))/((1)[0-9]{3}|2[0][0-5][0-9]) ([1-9]|1[0-2]):([0-5][0-9]):([0-5][0-9]) [AP]M";
        private const string DATE_EXPRESSION = "((02/(0[1-9]|(1|2)[0-8]))|((04|06|09|11)/(0[1-9]|(1|2)[0-9]|(30)))|(01|03|05|07|08|10|12)/(0[1-9]|(1|2)[0-9]|(3)[0-1]))/((1)[0-9]{3}|2[0][0-5][0-9])";
        /// <summary>
        /// The '%' in RANDOM_CHARS and BINARY_EXPRESSION marks the upper repetition bound; it is
        /// filled with string Replace before the pattern is returned.
        /// </summary>
        private const string RANDOM_CHARS = "[A-Z]{1,%}";
        private const string TINY_INT_EXPRESSION = "[0-9]|1[0-9]|2[0-5]{2}";
        private const string SMALL_INT_EXPRESSION = "[0-9]{1,4}|2[0-9]{1,4}|[0-3][0-2]?[0-6]?[0-7][0-6]";
        private const string INT_EXPRESSION = "-?([0-9]{1}|[0-9]{2}|[0-9]{3,5})";
        private const string BIG_INT_EXPRESSION = "[0-9]|1[0-9]|2[0-5]{2}";
        private const string BINARY_EXPRESSION = "[A-F0-9]{2,%}";
        private const string TIME_EXPRESSION = "([1-9]|1[0-9]|2[0-2]):([0-5][0-9]):([0-5][0-9])";
        private const string SPATIAL_EXPRESSION = "POINT \"(\"[1-9]+ [1-9]+\")\"";

        /// <summary>
        /// Shared static state passes the area and type of the column being resolved between steps:
        /// GetResourceByColumn sets s_area before calling GetType, which reads s_area rather than
        /// taking it as an argument.
        /// </summary>
        private static Areas s_area;
        private static string s_type;

        /// <summary>
        /// Type classes not handled by the switch return an empty string. SystemTypes always gets
        /// the GUID pattern and Udt the hierarchy pattern, regardless of the exact type.
        /// </summary>
        internal static string GetDefaultExpression(Column m_column)
        {
            switch (m_column.BaseColumn.ClassOfThisNativeType)
            {
                case ClassOfNativeType.Numeric:
                    return GetExpressionsForNumeric(m_column);
                case ClassOfNativeType.StringCharacter:
                case ClassOfNativeType.StringUnicode:
                    return GetResourceByColumn(m_column);
                case ClassOfNativeType.DateTime:
                    return GetDateTimeExpression(m_column);
                case ClassOfNativeType.SystemTypes:
                    return GUID_EXPRESSION;
                case ClassOfNativeType.Udt:
                    return HIERARCHY_ID_EXPRESSION;
                case ClassOfNativeType.Others:
                    return GetAnotherExpression(m_column);
                case ClassOfNativeType.StringBinary:
                    return GetBinaryExpression(m_column);
            }
            return "";
        }

        private static string GetBinaryExpression(Column m_column)
        {
            int length = m_column.BaseColumn.Length;
            // Each byte takes two hex characters, so a length of 16 gives "[A-F0-9]{2,32}". A
            // length of -1 uses 30 instead of doubling.
            return BINARY_EXPRESSION.Replace("%", (length == -1 ? 30 : length * 2).ToString());
        }

        private static string GetAnotherExpression(Column m_column)
        {
            // The type statement is lowercased here, so "[Geometry]" and "[geometry]" both match.
            // A hierarchyid column reaching this class gets the same pattern as the Udt case.
            string type = m_column.BaseColumn.TypeStatement.ToLower();

            if (type.Contains("geometry") || type.Contains("geography"))
            {
                return SPATIAL_EXPRESSION;
            }
            else if (type.Contains("hierarchyid"))
            {
                return HIERARCHY_ID_EXPRESSION;
            }
            return "";
        }

        private static string GetExpressionsForNumeric(Column m_column)
        {
            // Matching is exact, including the square brackets and letter case. Any other numeric
            // statement, such as "[bigint]" or "[decimal](18, 2)", falls to the default
            // INT_EXPRESSION.
            switch (m_column.BaseColumn.TypeStatement)
            {
                case "[bit]":
                    return BIT_EXPRESSION;
                case "[tinyint]":
                    return TINY_INT_EXPRESSION;
                case "[smallint]":
                    return SMALL_INT_EXPRESSION;
                case "[int]":
                    return INT_EXPRESSION;
                default:
                    return INT_EXPRESSION;
            }
        }

        private static string GetDateTimeExpression(Column column)
        {
            string typeStatement = column.BaseColumn.TypeStatement;

            // Order matters because "datetime" contains "time". Statements such as
            // "[datetime2](7)" or "[smalldatetime]" take the date-and-time pattern first, "[date]"
            // must match exactly, and only what remains, such as "[time](7)", reaches
            // TIME_EXPRESSION.
            if (typeStatement.Contains("datetime"))
            {
                return DATE_TIME_EXPRESSION;
            }
            else if (typeStatement.Equals("[date]"))
            {
                return DATE_EXPRESSION;
            }
            else if (typeStatement.Contains("time"))
            {
                return TIME_EXPRESSION;
            }
            return "";
        }

        private static string GetResourceByColumn(Column m_column)
        {
            // GetArea must run before GetType, because GetType switches on the s_area value stored
            // here.
            s_area = GetArea(m_column);
            s_type = GetType(m_column);

            if (ChooseGenType(s_type) == GeneratorType.Predefined)
            {
                return GetRegularExpressionFromType(s_type);
            }
            else
            {
                // An empty type means no area rule matched. The pattern then becomes random
                // uppercase letters up to the column size: "(max)" columns use 500, character
                // columns use Precision and Unicode columns use Length. For example, Precision 20
                // gives "[A-Z]{1,20}".
                if (s_type == "")
                {
                    if (m_column.BaseColumn.TypeStatement.Contains("(max)"))
                    {
                        return RANDOM_CHARS.Replace("%", "500");
                    }
                    else if (m_column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.StringCharacter)
                    {
                        return RANDOM_CHARS.Replace("%", m_column.BaseColumn.Precision.ToString());
                    }
                    else if (m_column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.StringUnicode)
                    {
                        return RANDOM_CHARS.Replace("%", m_column.BaseColumn.Length.ToString());
                    }
                    return "";
                }
                else
                {
                    // A non-predefined type name is returned as "$" followed by the quoted name,
                    // for example "US City" becomes $"US City".
                    return $"${"\"" + s_type + "\""}";
                }
            }
        }

        /// <summary>
        /// The type name is passed unchanged to PredefinedHelper, so it must match the names
        /// produced by the SetTypeFor methods.
        /// </summary>
        private static string GetRegularExpressionFromType(string s_type)
        {
            return PredefinedHelper.GetResourceFile(s_type);
        }

        /// <summary>
        /// Only these exact names are routed to predefined resources. Every other name, including
        /// names produced below such as "Country" or "Currency Code", and the empty string, counts
        /// as a regular expression.
        /// </summary>
        public static GeneratorType ChooseGenType(string type)
        {
            switch (type)
            {
                case "Initials":
                case "Titles":
                case "Username":
                case "US Phone":
                case "US Region":
                case "ZIP code":
                case "Companies":
                case "Credit Card (VISA)":
                case "File Name":
                case "Website (Url)":
                case "Email":
                case "Social security number":
                    return GeneratorType.Predefined;
            }

            return GeneratorType.RegularExpression;
        }


        private static Areas GetArea(Column column)
        {
            string table = column.BaseColumn.ParentName.ToLower();// Содержит Таблицу
            string name = column.BaseColumn.Name.ToLower(); // Содержит имя столбца

            // Only string columns are classified, and the first matching group wins. Personal is
            // tested first, so a table "customer_address" with column "city" is Personal, not
            // Geographical, and any column name containing "user" is Personal regardless of table.
            if (column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.StringUnicode || column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.StringCharacter)
            {
                if (table.Contains("person") || table.Contains("contact") || table.Contains("customer")
                    || table.Contains("employee") || table.Contains("school") || table.Contains("subject")
                    || table.Contains("user") || name.Contains("user"))
                {
                    return Areas.Personal;
                }
                else if (table.Contains("country") || table.Contains("countries") || table.Contains("city")
                     || table.Contains("cities") || table.Contains("state") || table.Contains("geograph")
                     || name.Equals("country") || name.Equals("address") || name.Equals("city") || table.Contains("continent")
                     || (new[] { "zip", "postal" }.Any(z => table.Contains(z) && table.Contains("code"))
                     || new[] { "postal", "zip" }.Any(c => name.Contains(c))))
                {
                    return Areas.Geographical;
                }
                else if (table.Contains("Atistic") || table.Contains("art ") || table.Contains("art_") || table.Contains("music")
                    || table.Contains("song") || table.Contains("composition") || table.Contains("song") || table.Contains("movie")
                    || table.Contains("film") || table.Contains("paint") || table.Contains("picture") || table.Contains("book")
                    || table.Contains("comic") || table.Contains("readings") || table.Contains("novel") || table.Contains("composer")
                    || table.Contains("writer") || table.Contains("painter"))
                {
                    return Areas.Art;
                }
                else if (table.Contains("business") || table.Contains("job") || table.Contains("work") || table.Contains("compan")
                    || (table.Contains("card") && name.Contains("name") || table.Contains("currency") || table.Contains("file") || table.Contains("product")
                    || table.Contains("credit") || table.Contains("card") || table.Contains("department") || table.Contains("document")
                    || (name.Contains("file") && name.Contains("name") || name.Equals("file") || table.Contains("product"))))
                {
                    return Areas.Business;
                }
            }

            return Areas.None;
        }

        private static string GetType(Column column)
        {
            // Areas.None and any unmatched area give an empty type, which GetResourceByColumn
            // turns into the random-letters pattern.
            switch (s_area)
            {
                case Areas.Personal:
                    return SetTypeForPersonal(column);
                case Areas.Geographical:
                    return SetTypeForGeographical(column);
                case Areas.Art:
                    return SetTypeForArt(column);
                case Areas.Business:
                    return SetTypeForBusiness(column);
            }

            return "";
        }

        private static string SetTypeForPersonal(Column column)
        {
            string name = column.BaseColumn.Name.ToLower(); // Содержит имя столбца

            // Any table containing "school" maps to school subjects whatever the column is called;
            // a table containing "subject" also needs "name" in the column.
            if (column.BaseColumn.ParentName.ToLower().Contains("school")
                || (column.BaseColumn.ParentName.ToLower().Contains("subject") && name.Contains("name")))
            {
                return "School subjects";
            }
            else if (name.Contains("name") && name.Contains("female"))
            {
                return "Female name";
            }
            else if (name.Contains("name") && name.Contains("last"))
            {
                return "Last name";
            }
            else if (name.Contains("name") && name.Contains("full"))
            {
                return "Full name";
            }
            else if (name.Contains("name") && name.Contains("male"))
            {
                return "Male name";
            }
            else if (name.Contains("user"))
            {
                return "First name";
            }
            else if (name.Contains("name"))
            {
                return "First name";
            }
            else if (name.Contains("initial"))
            {
                return "Initials";
            }
            else if (name.Contains("title"))
            {
                return "Titles";
            }
            else if (name.Contains("phone"))
            {
                return "US Phone";
            }
            else if (name.Contains("web") || name.Contains("site") || name.Contains("url"))
            {
                return "Website (Url)";
            }
            else if (name.Contains("credit") || name.Contains("card"))
            {
                if (name.Contains("num") || name.Contains("no"))
                {
                    return "Credit Card (VISA)";
                }
            }

            // The "no" test is a plain substring, so any name containing those two letters counts,
            // for example "ordinalno".
            if (name.Contains("place") || name.Contains("position") || (name.Contains("ordinal") && (name.Contains("num") || name.Contains("no"))))
            {
                return "Ordinal numbers";
            }
            else if (name.Contains("email"))
            {
                return "Email";
            }
            else if (name.Contains("social") || name.Contains("security"))
            {
                if (name.Contains("num") || name.Contains("no"))
                {
                    return "Social security number";
                }
            }

            return "";
        }

        private static string SetTypeForGeographical(Column column)
        {
            string table = column.BaseColumn.ParentName.ToLower();// Содержит Таблицу
            string name = column.BaseColumn.Name.ToLower(); // Содержит имя столбца

            // "uk" or "kingdom" anywhere in the lowercased table name selects the UK branch, which
            // returns "" if none of its three rules match and so never reaches the US rules.
            if (table.Contains("uk") || table.Contains("kingdom"))
            {
                if (name.Contains("address"))
                {
                    return "UK Address";
                }
                else if (name.Contains("city") || table.Contains("cities")
                    || ((table.Contains("city") || table.Contains("cities")) && name.Equals("name")))
                {
                    return "UK City";
                }
                else if ((table.Contains("country") || table.Contains("countries")) && name.Equals("name")
                    || (name.Contains("country") || name.Contains("countries")) && name.Equals("name"))
                {
                    return "UK Country";
                }

                return "";
            }

            // Country is checked before city, state and address, so a column "countryname" in a
            // "cities" table becomes "Country".
            if ((table.Contains("country") || table.Contains("countries")) && name.Equals("name")
                || (name.Contains("name") && name.Contains("country")
                || (name.Contains("name") && name.Contains("countries"))
                || name.Equals("country")))
            {
                return "Country";
            }

            // A column named exactly "city", or any column containing "name" in a city table, maps
            // to US cities.
            if (name.Equals("city")
                || (table.Contains("city") && name.Contains("name") || table.Contains("cities") && name.Contains("name")))
            {
                return "US City";
            }

            // After city, the remaining checks run in order: state name, any "address" column, any
            // "region" column, continent, then zip or postal codes. A column "region_address"
            // therefore becomes "US Address".
            if (name.Contains("states") && name.Contains("name") || name.Contains("state") && name.Contains("name"))
            {
                return "US State";
            }
            else if (name.Contains("address"))
            {
                return "US Address";
            }
            else if (name.Contains("region"))
            {
                return "US Region";
            }
            else if ((table.Contains("continent") && name.Contains("name") || name.Contains("continent")))
            {
                return "Continent";
            }
            else if (((table.Contains("zip") || table.Contains("postal")) && name.Contains("value")
                || (name.Contains("zip") || name.Contains("postal")) && name.Contains("code")))
            {
                return "ZIP code";
            }

            return "";
        }

        private static string SetTypeForArt(Column column)
        {
            string table = column.BaseColumn.ParentName.ToLower();// Содержит Таблицу
            string name = column.BaseColumn.Name.ToLower(); // Содержит имя столбца

            // Order decides overlaps: "movement" wins first, then creator-like columns. A column
            // "film_genre_creator" in a movie table becomes "Composers", not "Movie genres".
            if (name.Contains("movement")) // movement
            {
                return "Art movements";
            }
            else if (name.Contains("composer") || name.Contains("creator") || (name.Contains("made") && name.Contains("by"))) // created by
            {
                return "Composers";
            }
            else if ((table.Contains("movie") || table.Contains("film")) && name.Contains("genre")
                || (name.Contains("movie") || name.Contains("film")) && name.Contains("genre")) // movie genre
            {
                return "Movie genres";
            }
            else if ((table.Contains("song") || table.Contains("music")) && name.Contains("genre")
                || (name.Contains("song") || name.Contains("music")) && name.Contains("genre")) // music genre
            {
                return "Music genres";
            }
            else if ((table.Contains("paint") || table.Contains("picture")) && name.Contains("creat") // painter creator
                || table.Contains("painter") && name.Contains("name") && name.Contains("painter")) // painter has paintings tables
            {
                return "Painters";
            }
            else if ((table.Contains("book") || table.Contains("comic") || table.Contains("novel")) && (name.Contains("created") || name.Contains("wrtten") || name.Contains("by") || name.Contains("creator"))
                || table.Contains("writer") && name.Contains("name")) // book writers
            {
                return "Writers";
            }

            return "";
        }

        private static string SetTypeForBusiness(Column column)
        {
            string table = column.BaseColumn.ParentName.ToLower();// Содержит Таблицу
            string name = column.BaseColumn.Name.ToLower(); // Содержит имя столбца

            // Company names need both a "compan" table and a "name" column. A card or credit table
            // with a "name" column stops here as a card name, ahead of currency and department
            // rules.
            if (table.Contains("compan") && name.Contains("name")) // company
            {
                return "Companies";
            }
            else if (table.Contains("card") || table.Contains("credit")) // Credit CARD NAME
            {
                if (name.Contains("name"))
                {
                    return "Credit Card Name";
                }
            }

            if (table.Contains("currenc") && name.Contains("code")) // currency code
            {
                return "Currency Code";
            }
            else if (table.Contains("currenc") && name.Contains("name")) // currency name
            {
                return "Currency Name";
            }
            else if (name.Contains("department") || table.Contains("department") && name.Equals("name")) // Department name
            {
                return "Department Name";
            }
            else if (table.Contains("file") || name.Contains("file")) // file EXTENTION
            {
                if (name.Contains("ext"))
                {
                    return "File Extensions";
                }
            }

            // Product rules run before the card-number, file-name and website fallbacks. A product
            // table with a column named exactly "name" is treated as a category.
            if ((table.Contains("product") || name.Contains("product")) && name.Contains("category")
                || table.Contains("product") && name.Equals("name")) // product category
            {
                return "Product Category";
            }
            else if (table.Contains("credit") || table.Contains("card")) // CREDIT CARD
            {
                if (name.Contains("num") || name.Contains("no")) // carsd number is the name od the field
                {
                    return "Credit Card (VISA)";
                }
            }

            if (table.Contains("file") || name.Contains("file")) // FILE NAME
            {
                if (name.Contains("name"))
                {
                    return "File Name";
                }
            }

            // The website rule is the last fallback, matched on either the table or the column
            // name. Anything left returns "" and gets the random-letters pattern.
            if (table.Contains("web") || table.Contains("site") || name.Contains("web") || name.Contains("site") || name.Contains("url"))
            {
                return "Website (Url)";
            }

            return "";
        }
    }
}
