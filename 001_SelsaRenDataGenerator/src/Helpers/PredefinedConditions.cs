/*
 * Picks a predefined data generator and a preset (an area plus a type name) for a database column
 * by matching its lower-cased column name, and its table's name, against substring patterns.
 * CheckConditions is the entry point. For supported native types it gets a predefined generator
 * from GeneratorFactory and runs CheckFirstCondition, which builds the shared static rule list in
 * InitRules, applies every rule through CheckRules and then a few hard-coded checks. It then runs
 * CheckBothConditions, which looks at the table and column names together. All of these write
 * straight into the same generator's Area and Type, so a later match overwrites an earlier one,
 * and the order of rules and checks decides the result. For numeric and date columns the chosen
 * preset is then checked against what the generator offers; a null result means the column gets
 * the default generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Helpers
{
    /// <summary>
    /// Holds only static members; the rule list it builds is shared by every call in the process.
    /// </summary>
    public class PredefinedConditions
    {
        /// <summary>
        /// One naming rule: a set of alternative conditions and the preset to apply when any of
        /// them matches a column name. Rules are built with fluent calls; for example,
        /// AddRule("name").Add("person").Set(Areas.Personal, "First name") fires for any name
        /// containing "name" or "person".
        /// </summary>
        internal class PredefinedRule
        {
            /// <summary>
            /// Alternatives joined by OR. Each string is itself a list of parts joined by '&amp;'
            /// (AND). Each part may carry a one-character prefix: '=' means equals, '~' means
            /// starts with, '!' means must not contain, and no prefix means contains. Parts are
            /// compared with an already lower-cased name, so they can only match when written in
            /// lower case.
            /// </summary>
            public List<string> Conditions { get; set; } = new List<string>();

            /// <summary>
            /// Area and type name written to the generator when a condition matches. It starts as
            /// null and Check reads it on a match, so Set must be called before Check; every rule
            /// built in InitRules ends with Set.
            /// </summary>
            public Tuple<Areas, string> Preset { get; set; }

            /// <summary>
            /// Records the preset and returns the same rule so it can end a fluent chain; a second
            /// call replaces the first preset.
            /// </summary>
            public PredefinedRule Set(Areas a, string s)
            {
                Preset = new Tuple<Areas, string>(a, s);

                return this;
            }

            /// <summary>
            /// Appends one more alternative condition and returns the rule for chaining, with the
            /// same effect as passing several strings to AddRule.
            /// </summary>
            public PredefinedRule Add(string s)
            {
                Conditions.Add(s);

                return this;
            }

            /// <summary>
            /// Tests the lower-cased name against each alternative in order. On the first one whose
            /// parts all hold, it writes Preset into predef and stops. If none matches, predef is
            /// left exactly as it was, so earlier rules' results stand. Example with
            /// 'address&amp;!mail': 'homeaddress' splits into 'address' (contained) and '!mail'
            /// (absent), so it passes; 'mailingaddress' fails on the second part.
            /// </summary>
            public void Check(string val, IPredefinedGenerator predef)
            {
                foreach (string c in Conditions)
                {
                    // pass starts true for each alternative and is ANDed with every part, so a
                    // condition with no failing part matches.
                    bool pass = true;

                    foreach (string p in c.Split('&'))
                    {
                        if (p.StartsWith("="))
                        {
                            // '=' requires the whole name to equal the rest of the part, so '=ssn'
                            // matches 'ssn' but not 'ssnumber'. Substring(1, Length - 1) drops
                            // just the prefix character.
                            pass = pass && val.Equals(p.Substring(1, p.Length - 1));
                        }
                        else if (p.StartsWith("~"))
                        {
                            // '~' anchors the text at the start of the name: '~race' matches
                            // 'racecode' but not 'trace'.
                            pass = pass && val.StartsWith(p.Substring(1, p.Length - 1));
                        }
                        else if (p.StartsWith("!"))
                        {
                            // '!' passes when the text is absent from the name, which lets a
                            // condition exclude a word, such as 'mail' in 'address&!mail'.
                            pass = pass && !val.Contains(p.Substring(1, p.Length - 1));
                        }
                        else
                        {
                            // A part without a prefix is a plain substring test, so short parts
                            // match widely: 'age' also matches 'language' and 'page'.
                            pass = pass && val.Contains(p);
                        }

                        // Once one part fails the condition can't recover, so the remaining parts
                        // are skipped.
                        if (!pass)
                            break;
                    }

                    // A failed alternative falls through to the next one. All alternatives of a
                    // rule share one Preset, so returning on the first success loses nothing.
                    if (pass)
                    {
                        predef.Area = Preset.Item1;
                        predef.Type = Preset.Item2;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Shared rule list, null until InitRules fills it on the first CheckFirstCondition call.
        /// Its order matters: CheckRules applies every rule and each match overwrites the last, so
        /// more specific rules sit below the general ones they refine.
        /// </summary>
        private static List<PredefinedRule> s_rules;

        /// <summary>
        /// Returns a generator with Area and Type already chosen, or null when the column should
        /// get the default generator. A supported native type goes through all the name checks. An
        /// unsupported type that is a primary key with 'id' in its name gets Business/ID directly.
        /// Anything else gets null.
        /// </summary>
        public static IPredefinedGenerator CheckConditions(Column column)
        {
            IPredefinedGenerator predef = null;

            // Only these native type names are matched by name. The 'int' test is a substring
            // test, so bigint, smallint and tinyint pass it too.
            if (column.BaseColumn.NativeTypeName == "nvarchar" ||
                column.BaseColumn.NativeTypeName == "varchar" ||
                column.BaseColumn.NativeTypeName == "ntext" ||
                column.BaseColumn.NativeTypeName == "nchar" ||
                column.BaseColumn.NativeTypeName == "char" ||
                column.BaseColumn.NativeTypeName.Contains("int") ||
                column.BaseColumn.NativeTypeName == "date" ||
                column.BaseColumn.NativeTypeName == "datetime" ||
                column.BaseColumn.NativeTypeName == "datetime2" ||
                column.BaseColumn.NativeTypeName == "money" ||
                column.BaseColumn.NativeTypeName == "decimal" ||
                column.BaseColumn.NativeTypeName == "float" ||
                column.BaseColumn.NativeTypeName == "real")
            {
                // The factory supplies the generator object that every following check mutates.
                // Its Area and Type before any match are whatever the factory set, and they are
                // kept if nothing matches.
                predef = (IPredefinedGenerator)GeneratorFactory.Instance.GetGenerator(column, DataGeneratorProject.GeneratorType.GT_PREDEFINED);

                // Must run first because it initialises s_rules and applies the name-only checks.
                // Since CheckBothConditions runs after it, a table-plus-column match overrides any
                // name-only match.
                CheckFirstCondition(column, predef);

                CheckBothConditions(column, predef);

                // Extra check for numeric and date types: the chosen preset is kept only if the
                // generator itself offers it for this column. Character types are absent from this
                // list, so for them the generator is returned without this check. Example: an int
                // column named 'Age' gets Personal/'Age' from the rules. It keeps that only if
                // GetAreas lists Personal and GetTypes for Personal lists 'Age'.
                if (new[] { "bigint", "bit", "tinyint", "smallint", "int", "date", "smalldatetime", "time", "datetime", "datetime2", "datetimeoffset", "decimal", "numeric", "float", "real", "money", "smallmoney" }
                    .Contains(column.BaseColumn.NativeTypeName))
                {
                    var areas = predef.GetAreas(column);
                    var types = predef.GetTypes(predef.Area, column);

                    // GetTypes is asked for the types of the area actually chosen, so the two
                    // tests together require that exact area/type pair to exist for this column.
                    if (!areas.Contains(predef.Area) || !types.Contains(predef.Type))
                    {
                        // Invalid values, use default generator
                        predef = null;
                    }
                }
            }
            else if (column.BaseColumn.InPrimaryKey && column.BaseColumn.Name.ToLower().Contains("id"))
            {
                // Columns of other native types are matched only by this primary-key test. No
                // rules run for them, and Area and Type are set here directly.
                predef = (IPredefinedGenerator)GeneratorFactory.Instance.GetGenerator(column, DataGeneratorProject.GeneratorType.GT_PREDEFINED);
                predef.Area = Areas.Business;
                predef.Type = "ID";
            }
            else
            {
                // Not predefined
                predef = null;
            }

            return predef;
        }

        /// <summary>
        /// Builds a rule from one or more alternative conditions and appends it to s_rules at once,
        /// so the order of AddRule calls is the order in which CheckRules applies them. It relies
        /// on s_rules already existing, which holds because it is only called inside InitRules
        /// after the list is created. The returned rule is then finished with Add and Set.
        /// </summary>
        private static PredefinedRule AddRule(params string[] c)
        {
            var rule = new PredefinedRule();

            rule.Conditions.AddRange(c);

            s_rules.Add(rule);

            return rule;
        }

        /// <summary>
        /// Runs every rule against the lower-cased column name without stopping at the first hit.
        /// Each matching rule overwrites predef's Area and Type, so the last matching rule in
        /// s_rules wins. InitRules must have run first, otherwise s_rules is null.
        /// </summary>
        private static void CheckRules(Column column, IPredefinedGenerator predef)
        {
            string val = column.BaseColumn.Name.ToLower();

            foreach (var r in s_rules)
            {
                r.Check(val, predef);
            }
        }

        /// <summary>
        /// Builds the rule list once; later calls find a non-null list and do nothing. Matching is
        /// last-wins, so each rule that narrows another, such as 'name&amp;last' after 'name', must
        /// stay below it.
        /// </summary>
        private static void InitRules()
        {
            if (s_rules == null)
            {
                s_rules = new List<PredefinedRule>();

                // Worked example of the ordering: 'LastName' becomes 'lastname' and matches 'name'
                // (First name), then 'name&last' (Last name). No later rule matches it, so the
                // result is Last name.
                AddRule("name")
                    .Add("person")
                    .Set(Areas.Personal, "First name");

                // 'female' contains 'male', so a name like 'firstnamefemale' matches this rule
                // too. It ends as 'First name (female)' only because the next rule comes after
                // this one.
                AddRule("name&male")
                    .Set(Areas.Personal, "First name (male)");

                AddRule("name&female")
                    .Set(Areas.Personal, "First name (female)");

                AddRule("name&last")
                    .Set(Areas.Personal, "Last name");

                AddRule("name&full")
                    .Add("employee")
                    .Add("supervisor")
                    .Add("person&ref")
                    .Set(Areas.Personal, "Full name");

                AddRule("citizen", "nationality")
                    .Set(Areas.Personal, "Citizenship");

                AddRule("occupation", "profession", "worksas")
                    .Set(Areas.Personal, "Occupation");

                // 'jobtitle' matches this rule and then the later 'title' rule, so the rules alone
                // leave Personal/'Title'. CheckBothConditions can still set 'Job title' when the
                // table name contains 'job'.
                AddRule("job")
                    .Set(Areas.Personal, "Job title");

                // Plain substring match: 'language' also contains 'age' and gets Age here.
                // CheckFirstCondition's 'lang' check then replaces that with Language.
                AddRule("age")
                    .Set(Areas.Personal, "Age");

                AddRule("height")
                    .Set(Areas.Personal, "Height");

                AddRule("weight")
                    .Set(Areas.Personal, "Weight");

                AddRule("passport", "pass&num")
                    .Set(Areas.Personal, "Passport number");

                AddRule("college")
                    .Set(Areas.Personal, "College");

                AddRule("academ&major")
                    .Set(Areas.Personal, "Academic major");

                AddRule("user", "login")
                    .Set(Areas.Personal, "Username");

                AddRule("initials")
                    .Set(Areas.Personal, "Initials");

                AddRule("title")
                    .Set(Areas.Personal, "Title");

                AddRule("phone")
                    .Set(Areas.Personal, "Phone number (US)");

                AddRule("phone&type")
                    .Set(Areas.Personal, "Phone type");

                AddRule("phone&free")
                    .Set(Areas.Personal, "Phone number (toll free)");

                AddRule("mail")
                    .Set(Areas.Personal, "Email");

                AddRule("nick")
                    .Set(Areas.Personal, "Nickname");

                AddRule("mail&safe")
                    .Set(Areas.Personal, "Email (internet safe)");

                // '=ssn' matches only a column named exactly 'ssn'; the other two alternatives
                // need both words somewhere in the name.
                AddRule("social&num", "sec&num", "=ssn")
                    .Set(Areas.Personal, "Social security number");

                // '~race' requires the name to start with 'race', so names that merely contain
                // those letters, like 'trace', don't match.
                AddRule("~race")
                    .Set(Areas.Personal, "Races");

                AddRule("hobby", "hobbies")
                    .Set(Areas.Personal, "Hobby");

                AddRule("birth")
                    .Set(Areas.Personal, "Birth date");

                AddRule("salary", "income")
                    .Set(Areas.Personal, "Salary (annual)");

                AddRule("salary&month", "income&month")
                    .Set(Areas.Personal, "Salary (monthly)");

                // geopraphical

                AddRule("countr")
                    .Set(Areas.Geographical, "Country");

                AddRule("countr&north", "countr&america")
                    .Set(Areas.Geographical, "Country (North America)");

                AddRule("countr&south")
                    .Set(Areas.Geographical, "Country (South America)");

                AddRule("countr&eu")
                    .Set(Areas.Geographical, "Country (Europe)");

                AddRule("countr&africa")
                    .Set(Areas.Geographical, "Country (Africa)");

                AddRule("countr&ocean")
                    .Set(Areas.Geographical, "Country (Oceania)");

                AddRule("countr&asia")
                    .Set(Areas.Geographical, "Country (Asia)");

                AddRule("capital")
                    .Set(Areas.Geographical, "Capitals");

                AddRule("capital&north", "capital&america")
                    .Set(Areas.Geographical, "Capitals (North America)");

                AddRule("capital&south")
                    .Set(Areas.Geographical, "Capitals (South America)");

                AddRule("capital&eu")
                    .Set(Areas.Geographical, "Capitals (Europe)");

                AddRule("capital&africa")
                    .Set(Areas.Geographical, "Capitals (Africa)");

                AddRule("capital&asia")
                    .Set(Areas.Geographical, "Capitals (Asia)");

                AddRule("capital&ocean")
                    .Set(Areas.Geographical, "Capitals (Oceania)");

                AddRule("state")
                    .Set(Areas.Geographical, "US State");

                AddRule("state&capital")
                    .Set(Areas.Geographical, "US State Capital");

                AddRule("city", "cities")
                    .Set(Areas.Geographical, "US City");

                AddRule("region")
                    .Set(Areas.Geographical, "US Region");

                // The '!mail' part keeps mail-related columns out. 'mailingaddress' fails it,
                // while 'homeaddress' passes. For 'emailaddress', the Email chosen by the earlier
                // 'mail' rule survives because this rule rejects it.
                AddRule("address&!mail", "street&!mail")
                    .Set(Areas.Geographical, "US Address");

                AddRule("area", "extension")
                    .Set(Areas.Geographical, "US Area Code");

                AddRule("countr&uk", "countr&king")
                    .Set(Areas.Geographical, "UK Country");

                AddRule("cit&uk", "cit&king")
                    .Set(Areas.Geographical, "UK City");

                AddRule("town&uk", "town&king")
                    .Set(Areas.Geographical, "UK Towns");

                AddRule("address&uk", "address&king")
                    .Set(Areas.Geographical, "UK Address");

                AddRule("continent")
                    .Set(Areas.Geographical, "Continent");

                AddRule("zip", "postal", "postcode")
                    .Set(Areas.Geographical, "ZIP code");

                AddRule("countr&code")
                    .Set(Areas.Geographical, "Country code");

                AddRule("code&call", "code&dial")
                    .Set(Areas.Geographical, "International calling codes");

                AddRule("time&zone")
                    .Set(Areas.Geographical, "Time zones");

                AddRule("code&time", "code&zone")
                    .Set(Areas.Geographical, "Time zone codes");

                AddRule("longitude")
                    .Set(Areas.Geographical, "Longitude");

                AddRule("latitude")
                    .Set(Areas.Geographical, "Latitude");

                // art

                AddRule("art&movement", "art&style", "paint&movement", "paint&style")
                    .Set(Areas.Art, "Art movements");

                AddRule("museum&galler")
                    .Set(Areas.Art, "Museums and gallaries");

                AddRule("composer")
                    .Set(Areas.Art, "Composers");

                // A column named exactly 'genre' ends here as Movie genres. Any name containing
                // 'movie' also matches the next rule and is carried on to Movie titles.
                AddRule("movie", "=genre")
                    .Set(Areas.Art, "Movie genres");

                AddRule("movie&title", "movie", "film&title", "film&movie")
                    .Set(Areas.Art, "Movie titles");

                AddRule("music&genre", "music&style")
                    .Set(Areas.Art, "Music genres");

                AddRule("painter", "artist")
                    .Set(Areas.Art, "Painters");

                AddRule("writer", "author")
                    .Set(Areas.Art, "Authors");

                // Listed after the Art rules 'writer' and 'author', so a column like 'authoremail'
                // ends in the Personal area as Email rather than as Authors.
                AddRule("writer&email", "author&email")
                    .Set(Areas.Personal, "Email");

                AddRule("poet")
                    .Set(Areas.Art, "Poets");

                // '=book' and '=books' match only those exact names; other names with 'book' also
                // need 'name'.
                AddRule("book&name", "=book", "=books")
                    .Set(Areas.Art, "Book titles");

                AddRule("movie&rating", "movie&rate", "film&rating", "film&rate")
                    .Set(Areas.Art, "Movie rating");

                AddRule("mus&instrument")
                    .Set(Areas.Art, "Musical instruments");

                // business

                AddRule("compan")
                    .Set(Areas.Business, "Companies");

                AddRule("headquarter", "office", "building", "=facility", "=facilities")
                    .Set(Areas.Business, "Headquarters");

                AddRule("industr", "sector")
                    .Set(Areas.Business, "Industry sector");

                AddRule("source&lead")
                    .Set(Areas.Business, "Lead sources");

                AddRule("fax")
                    .Set(Areas.Business, "Fax number");

                AddRule("department")
                    .Set(Areas.Business, "Department Name");

                AddRule("iban", "account&num", "account&no")
                    .Set(Areas.Business, "International Bank Account Number (IBAN)");

                AddRule("revenue", "income&annual", "income&year")
                    .Set(Areas.Business, "Annual revenue");

                // IT

                AddRule("prog&lang")
                    .Set(Areas.IT, "Programming language");

                AddRule("ip&address", "ip&v4", "=ip")
                    .Set(Areas.IT, "IPv4");

                AddRule("password")
                    .Set(Areas.IT, "Password (encrypted)");

                // 'passwordsalt' matches the 'password' rule first and is switched to the salt
                // type here because this rule comes later.
                AddRule("passwordsalt")
                    .Set(Areas.IT, "Password (SALT)");

                AddRule("ip&v6")
                    .Set(Areas.IT, "IPv6");

                AddRule("file&name", "=file")
                    .Set(Areas.IT, "File name");

                AddRule("file&ex")
                    .Set(Areas.IT, "File extension");

                AddRule("path")
                    .Set(Areas.IT, "File path");

                AddRule("web", "url", "homepage")
                    .Set(Areas.IT, "Website (Url)");

                AddRule("roman&num")
                    .Set(Areas.IT, "Roman numerals");

                AddRule("ord&num", "ordinal")
                    .Set(Areas.IT, "Ordinal numbers");

                AddRule("version")
                    .Set(Areas.IT, "Version");

                AddRule("social&network")
                    .Set(Areas.IT, "Social network");

                // product

                AddRule("product&name", "=product")
                    .Set(Areas.Product, "Product name");

                AddRule("product&num", "productnum", "productid")
                    .Set(Areas.Product, "Product number");

                AddRule("product&cat", "categor")
                    .Set(Areas.Product, "Product category");

                AddRule("size")
                    .Set(Areas.Product, "Size unit");

                AddRule("weight&unit")
                    .Set(Areas.Product, "Weight unit");

                AddRule("price")
                    .Set(Areas.Product, "Price");

                AddRule("color", "colour")
                    .Set(Areas.Product, "Color");

                AddRule("ismn", "music&num")
                    .Set(Areas.Product, "International Standard Music Number (ISMN)");

                AddRule("isbn", "book&num")
                    .Set(Areas.Product, "International Standard Book Number (ISBN)");

                AddRule("issn", "journal&num", "magazine&num")
                    .Set(Areas.Product, "International Standard Serial Number (ISSN)");

                AddRule("post&track", "ship&track", "ship&num")
                    .Set(Areas.Product, "Post tracking number");

                AddRule("imei")
                    .Set(Areas.Product, "International Mobile Station Equipment Identity (IMEI)");

                AddRule("bibliographic", "bibliographic&code", "bibl&code")
                    .Set(Areas.Product, "Bibliographic code");

                AddRule("article&num", "article&no", "=ean")
                    .Set(Areas.Product, "International Article Number (EAN-13)");

                AddRule("=plu")
                    .Set(Areas.Product, "Price look-up code (PLU)");

                AddRule("=shipping", "ship&via")
                    .Set(Areas.Product, "Shipping method");

                AddRule("=upc", "=upc-a", "product&code")
                    .Set(Areas.Product, "Universal Product Code (UPC-A)");

                // payment

                AddRule("card&name", "card&type", "credit card")
                    .Set(Areas.Payment, "Credit Card Type");

                AddRule("american&num", "american&express")
                    .Set(Areas.Payment, "Credit card number (American Express)");

                AddRule("visa&num", "=visa")
                    .Set(Areas.Payment, "Credit card number (VISA)");

                AddRule("card&issue", "issue&num")
                    .Set(Areas.Payment, "Credit card issue number");

                AddRule("expir&date")
                    .Set(Areas.Payment, "Credit card expire date");

                AddRule("expir&year")
                    .Set(Areas.Payment, "Credit card expire year");

                AddRule("rout&num", "trans&num")
                    .Set(Areas.Payment, "Routing transit number");

                AddRule("swift", "bic&code")
                    .Set(Areas.Payment, "Swift code");

                AddRule("currenc")
                    .Set(Areas.Payment, "Currency");

                AddRule("currenc&code")
                    .Set(Areas.Payment, "Currency code (alpha-3)");

                AddRule("pay")
                    .Set(Areas.Payment, "Payment method");

                AddRule("card&security")
                    .Set(Areas.Payment, "Credit card security code");

                // education

                AddRule("hist&person", "hist&people", "hist&fig")
                    .Set(Areas.Education, "Historical figures");

                AddRule("hist&empire")
                    .Set(Areas.Education, "Historical empires");

                // '=war' is an exact test; a plain 'war' part would also match names like
                // 'software' or 'reward'.
                AddRule("=war", "war&name")
                    .Set(Areas.Education, "Wars");
            }


        }

        /// <summary>
        /// Applies the name-only checks: first the whole rule list, then a few hard-coded tests.
        /// Each test that fires overwrites predef's Area and Type. Because the hard-coded tests
        /// come after CheckRules, they win over any rule.
        /// </summary>
        private static void CheckFirstCondition(Column column, IPredefinedGenerator predef)
        {
            string val = column.BaseColumn.Name.ToLower();

            // Must precede CheckRules, which iterates s_rules and would fail on a null list.
            InitRules();

            CheckRules(column, predef);

            // Gender is split on the precision the generator reports for the column: a precision
            // of 1 gets the single-character variant, anything else the word form.
            if (val.Contains("gender"))
            {
                if(predef.GetPrecision(column)==1)
                {
                    // personal/gender (char(1))
                    predef.Area = Areas.Personal;
                    predef.Type = "Gender (char)";
                }
                else
                {
                    // personal/gender
                    predef.Area = Areas.Personal;
                    predef.Type = "Gender";
                }
            }

            // languages
            if (val.Contains("lang"))
            {
                // With 'code' and '3' in the name, 'lc'/'lower' picks the lower-case three-letter
                // type and 'uc'/'upper' the upper-case one. If both appear, the uc test runs
                // second and wins. With 'code' but no '3', only 'uc'/'upper' sets a type here.
                // Otherwise the earlier result stays, and CheckBothConditions may still choose one
                // from the table name.
                if (val.Contains("code"))
                {
                    if (val.Contains("3"))
                    {
                        // geographical/language_code_iso_639_3_alpha_3_lc
                        if (val.Contains("lc") || val.Contains("lower"))
                        {
                            predef.Area = Areas.Geographical;
                            predef.Type = "Language code ISO 639 3 lc";
                        }

                        // geographical/language_code_iso_639_3_alpha_3_uc
                        if (val.Contains("uc") || val.Contains("upper"))
                        {
                            predef.Area = Areas.Geographical;
                            predef.Type = "Language code ISO 639 3 uc";
                        }
                    }
                    else if (val.Contains("uc") || val.Contains("upper"))
                    {
                        // geographical/language_code_iso_639_2_alpha_2_uc
                        predef.Area = Areas.Geographical;
                        predef.Type = "Language code ISO 639 2 uc";
                    }
                }
                else
                {
                    // geographical/languages
                    predef.Area = Areas.Geographical;
                    predef.Type = "Language";
                }
            }

            // business
            if (column.BaseColumn.InPrimaryKey && val.Contains("id"))
            {
                // Any primary-key column with 'id' in its name becomes Business/ID, overriding
                // whatever the rules chose. For example, a key column 'productid' loses 'Product
                // number' and becomes 'ID'.
                predef.Area = Areas.Business;
                predef.Type = "ID";
            }

            // payment
            if (val.Contains("card") && val.Contains("num"))
            {
                // Tested after the primary-key check, so a key column with both 'card' and 'num'
                // ends in Payment rather than Business. CheckBothConditions can still replace the
                // ISO 7812 type when the table name contains 'credit' or 'card'.
                predef.Area = Areas.Payment;

                if (column.BaseColumn.NativeTypeName.Equals("int"))
                {
                    // A static flag on the shared generic generator type, set only when the native
                    // type is exactly 'int'. This method never sets it back to false.
                    BasePredefinedGenerator<string>.IsIntAndISO7812 = true;
                }

                // payment/regex/iso7812
                predef.Type = "Credit card number (ISO 7812)";
            }
        }

        /// <summary>
        /// Applies checks that need both the table name (ParentName) and the column name, both
        /// lower-cased. It runs last in CheckConditions, so its matches override the rules and
        /// CheckFirstCondition, and within it later blocks override earlier ones. When nothing here
        /// matches, predef keeps the result of the earlier steps.
        /// </summary>
        private static void CheckBothConditions(Column column, IPredefinedGenerator predef)
        {
            string column_parent = column.BaseColumn.ParentName.ToLower();
            string column_val = column.BaseColumn.Name.ToLower();

            // personal
            if ((column_parent.Contains("person") || column_parent.Contains("contact") || column_parent.Contains("employee")))
            {
                // Only a column named exactly 'name' becomes Full name. 'firstname' in the same
                // table goes to First name just below, and other names keep the earlier result.
                if (column_val.Equals("name"))
                {
                    // personal/full_name
                    predef.Area = Areas.Personal;
                    predef.Type = "Full name";
                }

                if (column_val.Contains("first") && column_val.Contains("name"))
                {
                    // personal/first_name
                    predef.Area = Areas.Personal;
                    predef.Type = "First name";
                }
            }

            // job
            if (column_parent.Contains("job"))
            {
                // In a job table, a 'name', 'title' or 'desc' column becomes Job title, whatever
                // the rules gave it.
                if (column_val.Contains("name") || column_val.Contains("title") || column_val.Contains("desc"))
                {
                    // personal/job_title
                    predef.Area = Areas.Personal;
                    predef.Type = "Job title";
                }
            }

            // occupation
            if (column_parent.Contains("occupation"))
            {
                if (column_val.Contains("name") || column_val.Contains("title") || column_val.Contains("desc"))
                {
                    // personal/occupation
                    predef.Area = Areas.Personal;
                    predef.Type = "Occupation";
                }
            }

            // passport
            if (column_parent.Contains("passport") && column_val.Contains("num"))
            {
                // personal/passport_number
                predef.Area = Areas.Personal;
                predef.Type = "Passport number";
            }

            // college
            if (column_parent.Contains("college") && column_val.Contains("name"))
            {
                // personal/college
                predef.Area = Areas.Personal;
                predef.Type = "College";
            }

            // phone
            if (column_parent.Contains("phone"))
            {
                // Three independent tests, so a column with several keywords ends with the last
                // one. 'tollfreenum' in a phone table is set to Phone number (US) and then to toll
                // free.
                if (column_val.Contains("num"))
                {
                    // personal/phone_number
                    predef.Area = Areas.Personal;
                    predef.Type = "Phone number (US)";
                }

                if (column_val.Contains("type"))
                {
                    // personal/phone_type
                    predef.Area = Areas.Personal;
                    predef.Type = "Phone type";
                }

                if (column_val.Contains("free"))
                {
                    // personal/phone_number_toll_free
                    predef.Area = Areas.Personal;
                    predef.Type = "Phone number (toll free)";
                }
            }

            // country
            if (column_parent.Contains("countr"))
            {
                // Generic country checks first; the region-specific blocks below refine them
                // because they run later. Example: table 'southamericacountries', column
                // 'countryname'. This block sets Country, the 'america' block sets North America,
                // and the 'south' block, coming after it, sets South America.
                if (column_val.Contains("name"))
                {
                    // geographical/country
                    predef.Area = Areas.Geographical;
                    predef.Type = "Country";
                }

                // 'num' is tested first so a numeric code column doesn't fall into the alphabetic
                // case, which only needs 'code'.
                if (column_val.Contains("code") && column_val.Contains("num"))
                {
                    // geographical/country_code_numeric
                    predef.Area = Areas.Geographical;
                    predef.Type = "Country code (numeric)";
                }
                else if (column_val.Contains("code"))
                {
                    // geographical/country_code_alpha
                    predef.Area = Areas.Geographical;
                    predef.Type = "Country code (alpha)";
                }
            }

            // country_am
            if (column_parent.Contains("countr") && column_parent.Contains("america") && column_val.Contains("name"))
            {
                // geographical/country_am
                predef.Area = Areas.Geographical;
                predef.Type = "Country (North America)";
            }

            // country_am_south
            if (column_parent.Contains("countr") && column_parent.Contains("south") && column_val.Contains("name"))
            {
                // geographical/country_am_south
                predef.Area = Areas.Geographical;
                predef.Type = "Country (South America)";
            }

            // country_eu
            if (column_parent.Contains("countr") && column_parent.Contains("eu") && column_val.Contains("name"))
            {
                // geographical/country_eu
                predef.Area = Areas.Geographical;
                predef.Type = "Country (Europe)";
            }

            // country_asia
            if (column_parent.Contains("countr") && column_parent.Contains("asia") && column_val.Contains("name"))
            {
                // geographical/country_asia
                predef.Area = Areas.Geographical;
                predef.Type = "Country (Asia)";
            }

            // country_africa
            if (column_parent.Contains("countr") && column_parent.Contains("africa") && column_val.Contains("name"))
            {
                // geographical/country_africa
                predef.Area = Areas.Geographical;
                predef.Type = "Country (Africa)";
            }

            // capitals
            if (column_parent.Contains("capital") && column_val.Contains("name"))
            {
                // geographical/capitals
                predef.Area = Areas.Geographical;
                predef.Type = "Capitals";
            }

            // capitals_eu
            if (column_parent.Contains("capital") && column_parent.Contains("eu") && column_val.Contains("name"))
            {
                // geographical/capitals_eu
                predef.Area = Areas.Geographical;
                // Runs after the general capitals block, so a table containing 'eu' narrows
                // Capitals to Capitals (Europe).
                predef.Type = "Capitals (Europe)";
            }

            // states
            if (column_parent.Contains("state") && column_val.Contains("name"))
            {
                // geographical/us_state
                predef.Area = Areas.Geographical;
                predef.Type = "US State";
            }

            // state_capital
            if (column_parent.Contains("state") && column_val.Contains("capital"))
            {
                // geographical/city_capital
                predef.Area = Areas.Geographical;
                predef.Type = "US State Capital";
            }

            // cities
            if ((column_parent.Contains("city") || column_parent.Contains("cities")) && column_val.Contains("name"))
            {
                // geographical/city
                predef.Area = Areas.Geographical;
                predef.Type = "US City";
            }

            // region
            if (column_parent.Contains("region") && column_val.Contains("name"))
            {
                // geographical/us_region
                predef.Area = Areas.Geographical;
                predef.Type = "US Region";
            }

            // address
            if (column_parent.Contains("address"))
            {
                if (column_val.Contains("name"))
                {
                    // geographical/us_address
                    predef.Area = Areas.Geographical;
                    predef.Type = "US Address";
                }

                if (column_val.Contains("type"))
                {
                    // geographical/address_type
                    predef.Area = Areas.Geographical;
                    predef.Type = "Address type";
                }
            }

            // Overrides the block above for a table whose name contains both 'address' and 'type'.
            // Its 'name' column was just set to US Address there and becomes Address type here.
            if (column_parent.Contains("address") && column_parent.Contains("type") && column_val.Contains("name"))
            {
                // geographical/address_type
                predef.Area = Areas.Geographical;
                predef.Type = "Address type";
            }

            // area
            if (column_parent.Contains("area") && column_val.Contains("code"))
            {
                // geographical/us_area_code
                predef.Area = Areas.Geographical;
                predef.Type = "US Area Code";
            }

            // continent
            if (column_parent.Contains("continent") && column_val.Contains("name"))
            {
                // geographical/continent
                predef.Area = Areas.Geographical;
                predef.Type = "Continent";
            }

            //languages
            if (column_parent.Contains("lang"))
            {
                if (column_val.Contains("name"))
                {
                    // geographical/lanuages
                    predef.Area = Areas.Geographical;
                    predef.Type = "Language";
                }

                // The same code logic as in CheckFirstCondition, applied here to code columns of a
                // language table.
                if (column_val.Contains("code"))
                {
                    if (column_val.Contains("3"))
                    {
                        // geographical/language_code_iso_639_3_alpha_3_lc
                        if (column_val.Contains("lc") || column_val.Contains("lower"))
                        {
                            predef.Area = Areas.Geographical;
                            predef.Type = "Language code ISO 639 3 lc";
                        }

                        // geographical/language_code_iso_639_3_alpha_3_uc
                        if (column_val.Contains("uc") || column_val.Contains("upper"))
                        {
                            predef.Area = Areas.Geographical;
                            predef.Type = "Language code ISO 639 3 uc";
                        }
                    }
                    else if (column_val.Contains("uc") || column_val.Contains("upper"))
                    {
                        // geographical/language_code_iso_639_2_alpha_2_uc
                        predef.Area = Areas.Geographical;
                        predef.Type = "Language code ISO 639 2 uc";
                    }
                }
                else if (!column_val.Contains("name"))
                {
                    // geographical/language_code_iso_639_2_alpha_2_lc
                    predef.Area = Areas.Geographical;
                    // Reached only when the column has neither 'code' nor 'name'. For example,
                    // column 'iso' in table 'languages' gets the lower-case two-letter code type.
                    predef.Type = "Language code ISO 639 2 lc";
                }
            }

            // ethnic groups
            if (column_parent.Contains("ethnic") && column_val.Contains("name"))
            {
                // geographical/ethnic_group
                predef.Area = Areas.Geographical;
                predef.Type = "Etnic group";
            }

            // business
            if (column_parent.Contains("compan") && column_val.Contains("name"))
            {
                // business/company
                predef.Area = Areas.Business;
                predef.Type = "Companies";
            }

            if (column_parent.Contains("department") && column_val.Contains("name"))
            {
                // business/department_name
                predef.Area = Areas.Business;
                predef.Type = "Department Name";
            }

            // file
            if (column_parent.Contains("file"))
            {
                // Independent tests: a column such as 'filenamepath' is set to File name and then
                // to File path.
                if (column_val.Contains("name"))
                {
                    // it/file_name
                    predef.Area = Areas.IT;
                    predef.Type = "File name";
                }

                if (column_val.Contains("extension"))
                {
                    // it/file_extension	
                    predef.Area = Areas.IT;
                    predef.Type = "File extension";
                }

                if (column_val.Contains("path"))
                {
                    // it/file_path	
                    predef.Area = Areas.IT;
                    predef.Type = "File path";
                }
            }

            // product
            if (column_parent.Contains("product"))
            {
                if (column_val.Contains("name"))
                {
                    // product/product_name
                    predef.Area = Areas.Product;
                    predef.Type = "Product name";
                }

                if (column_val.Contains("cat"))
                {
                    // product/product_category
                    predef.Area = Areas.Product;
                    predef.Type = "Product category";
                }

                if (column_val.Contains("code"))
                {
                    // product/upc_a_code
                    predef.Area = Areas.Product;
                    predef.Type = "Universal Product Code (UPC-A)";
                }
            }

            // credit cards
            if (column_parent.Contains("credit") || column_parent.Contains("card"))
            {
                if (column_val.Contains("name") || column_val.Contains("type"))
                {
                    // payment/card_type
                    predef.Area = Areas.Payment;
                    predef.Type = "Credit Card Type";
                }

                // In a credit or card table, any column with 'num' becomes the American Express
                // number type, replacing the ISO 7812 type CheckFirstCondition may have chosen.
                // The int flag set there is left as it is.
                if (column_val.Contains("num"))
                {
                    // payment/card_num_american_express
                    predef.Area = Areas.Payment;
                    predef.Type = "Credit card number (American Express)";
                }

                if (column_val.Contains("issue"))
                {
                    // payment/card_issue			
                    predef.Area = Areas.Payment;
                    predef.Type = "Credit card issue number";
                }

                // 'ex' is a bare substring, so 'exp', 'expiry' and 'expire' all qualify, as does
                // any other name containing those two letters.
                if (column_val.Contains("ex") && column_val.Contains("date"))
                {
                    // payment/card_expire_date				
                    predef.Area = Areas.Payment;
                    predef.Type = "Credit card expire date";
                }

                if (column_val.Contains("ex") && column_val.Contains("year"))
                {
                    // payment/card_expire_year				
                    predef.Area = Areas.Payment;
                    predef.Type = "Credit card expire year";
                }
            }

            // currencies
            if (column_parent.Contains("currenc"))
            {
                if (column_val.Contains("name"))
                {
                    // payment/currency				
                    predef.Area = Areas.Payment;
                    predef.Type = "Currency";
                }

                // A column with both 'name' and 'code' in a currency table ends as the currency
                // code type, because this test runs second.
                if (column_val.Contains("code"))
                {
                    // payment/currency_code
                    predef.Area = Areas.Payment;
                    predef.Type = "Currency code (alpha-3)";
                }
            }

            // pay_method
            if (column_parent.Contains("pay") && column_val.Contains("method"))
            {
                // payment/pay_method				
                predef.Area = Areas.Payment;
                predef.Type = "Payment method";
            }

            // book
            if (column_parent.Contains("book"))
            {
                if (column_val.Contains("title"))
                {
                    // art/book_titles
                    predef.Area = Areas.Art;
                    predef.Type = "Book titles";
                }

                if (column_val.Contains("genre"))
                {
                    // art/book_genres
                    predef.Area = Areas.Art;
                    predef.Type = "Book genres";
                }
            }

            // movie
            if (column_parent.Contains("movie"))
            {
                // Separate tests again: a movie column whose name holds more than one keyword
                // takes the type of the last test it passes, in the order title, genre, rating,
                // director.
                if (column_val.Contains("title"))
                {
                    // art/movie_titles
                    predef.Area = Areas.Art;
                    predef.Type = "Movie titles";
                }

                if (column_val.Contains("genre"))
                {
                    // art/movie_genres
                    predef.Area = Areas.Art;
                    predef.Type = "Movie genres";
                }

                if (column_val.Contains("rating"))
                {
                    // art/movie_rating
                    predef.Area = Areas.Art;
                    predef.Type = "Movie rating";
                }

                if (column_val.Contains("director"))
                {
                    // art/movie_directors
                    predef.Area = Areas.Art;
                    predef.Type = "Movie directors";
                }
            }

            // music_instrument
            if (column_parent.Contains("music") && column_val.Contains("instrument"))
            {
                // art/music_instruments
                predef.Area = Areas.Art;
                predef.Type = "Musical instruments";
            }
        }
    }
}
