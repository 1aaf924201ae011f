/*
 * Maps the display name of a predefined data type to how its values are produced. ChooseGenType
 * sorts each name into RegEx, Custom or Source. GetResourceFile returns the embedded resource text
 * for a name. ChooseGenByType builds a fresh generator object for the Custom names.
 * SetPredefinedGenerator takes the generator PredefinedConditions finds for a column and attaches
 * it only when that generator has both an area and a type. All three lookups match the same name
 * strings exactly and case-sensitively, so a name added to one switch must be spelled identically
 * in every other switch that should handle it.
 */
using System;
using System.IO;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.Properties;
using System.ComponentModel;
using SelsaRen.Common.Extensions;

namespace SelsaRen.DataGenerator.Helpers
{
	/// <summary>
	/// Has no instance state and only static members. The one piece of shared state it touches is
	/// the static IsIntAndISO7812 flag on BasePredefinedGenerator&lt;string&gt;, which
	/// GetResourceFile reads and clears.
	/// </summary>
	public class PredefinedHelper
	{
		/// <summary>
		/// Returns the generator it attached to the column, or null when none applies. On every
		/// null path the column's Generator property is left untouched.
		/// </summary>
		public static IGenerator SetPredefinedGenerator(Column column)
		{
			// The candidate comes from PredefinedConditions, which receives the whole column. A
			// null result means no predefined type fits, and the method stops before reading any
			// generator member.
			var generator = PredefinedConditions.CheckConditions(column);
			if (generator == null)
			{
				return null;
            }

			// A candidate counts only if its Area is not None and its Type is neither null nor
			// empty. The IsNull test comes before Equals because calling Equals on a null Type
			// would throw. For example, a candidate with Area None, or with Type "", is dropped
			// and null is returned even though CheckConditions found it.
			if (generator.Area != Areas.None && !generator.Type.IsNull() && !generator.Type.Equals(string.Empty))
			{
				// The generator is attached only after passing the check above. Its column length
				// is taken for this specific column through GetPrecision and stored before
				// returning, so callers receive it with PredefinedColumnLength already set.
				column.Generator = generator;
				generator.PredefinedColumnLength = generator.GetPrecision(column);
				return generator;
			}

			// Reached when a candidate exists but fails the area/type test.
			return null;
		}

		/// <summary>
		/// Classifies a type name by exact, case-sensitive match. Names in the first group give
		/// RegEx and the seven in the second give Custom. Every other string, including unknown
		/// names and null, falls through to Source. For example, "Email" gives RegEx, "MAC address"
		/// gives Custom and "First name" gives Source.
		/// </summary>
		public static GeneratorType ChooseGenType(string type)
		{
			switch (type)
			{
				// Every name in this RegEx group also has its own case in GetResourceFile, so a
				// RegEx type still gets a non-empty resource string from that method.
				case "Companies":
				case "Initials":
				case "Working age":
				case "Passport number":
				case "Username":
				case "Weight":
				case "Height":
				case "Title":
				case "Phone number (US)":
				case "US Region":
				case "Credit card number (VISA)":
				case "File name":
				case "Website (Url)":
				case "ZIP code":
				case "Email":
				case "Social security number":
				case "File path":
				case "Product name":
				case "Size unit":
				case "Weight unit":
				case "Price":
				case "International Standard Music Number (ISMN)":
				case "International Standard Music Number (ISMN-13)":
				case "Credit card issue number":
				case "Swift code":
				case "Payment method":
				case "Credit card number (American Express)":
				case "International Standard Book Number (ISBN)":
				case "International Standard Book Number (ISBN-13)":
				case "International Standard Serial Number (ISSN)":
				case "International Standard Serial Number (ISSN-13)":
				case "Bibliographic code":
				case "International Mobile Station Equipment Identity (IMEI)":
				case "Post tracking number":
				case "IPv4":
				case "IPv6":
				case "International Bank Account Number (IBAN)":
				case "Credit card expire year":
				case "Credit card expire date":
				case "Email (internet safe)":
				case "Fax number":
				case "Lead sources":
				case "Headquarters":
				case "Routing transit number":
				case "Gender":
				case "Roman numerals":
				case "ID":
				case "Version":
				case "Product number":
				case "Password (encrypted)":
				case "Password (SALT)":
				case "Employment status":
				case "ID (composite)":
				case "Longitude":
				case "Latitude":
				case "Months":
				case "Months (numbers)":
				case "Weekdays":
				case "Weekdays (numbers)":
				case "Year":
				case "ICD-9 codes":
				case "ICD-9 E codes":
				case "ICD-9 V codes":
				case "Medication names":
				case "National drug code (NDC)":
				case "National health service number (NHS)":
				case "Marital status (code)":
				case "Age":
				case "Age (working)":
				case "Age (teenage)":
				case "Phone number (home)":
				case "Phone number (international)":
				case "Server name":
				case "Production year":
				case "License plate number":
				case "Vehicle price":
				case "Guid":
				case "Serial key":
				case "Gender (char)":
				case "Birth date":
				case "Salary (annual)":
				case "Salary (monthly)":
				case "Annual revenue":
				case "International Article Number (EAN-13)":
				case "Price look-up code (PLU)":
				case "Movie rating":
				case "Shipping method":
				case "Universal Product Code (UPC-A)":
				case "Vehicle Identification Number (VIN)":
				case "Amazon Standard Identification Number (ASIN)":
				case "Cell phone manufacturer":
				case "VAT identification number":
				case "Nickname":
				case "Phone number (toll free)":
				case "Credit card number (ISO 7812)":
				case "Credit card security code":
					return GeneratorType.RegEx;

				// Each of these seven names has a matching case in ChooseGenByType and none in
				// GetResourceFile, so a Custom type gets a generator object but an empty resource
				// string.
				case "Base64 Image Url":
				case "Domain name":
				case "Hex color":
				case "JSON array":
				case "MAC address":
				case "MongoDB ObjectID":
				case "Naughty string":
					return GeneratorType.Custom;
			}

			// Source is the fallback, so any name missing from both groups, including a name
			// spelled slightly differently from a listed one, is treated as Source rather than
			// rejected.
			return GeneratorType.Source;
		}


		/// <summary>
		/// Returns the text of the resource tied to a type name, read through the Resources class
		/// in the Properties namespace. Any name without a case gets string.Empty, and so do null
		/// and the Custom names. Resource identifiers do not always echo the display name: "First
		/// name" maps to Male_and_female_names and "Authors" maps to Writers. When adding an entry,
		/// match on the display string rather than deriving it from the resource identifier.
		/// </summary>
		public static String GetResourceFile(String type)
		{
			// Case labels are compared ordinally, so casing and punctuation in callers' strings
			// must match these literals exactly, parentheses and spacing included.
			switch (type)
			{
				case "First name (female)":
					return Resources.FirstNames;
				case "Last name":
					return Resources.LastNames;
				case "Full name":
					return Resources.FullNames;
				case "First name":
					return Resources.Male_and_female_names;
				case "First name (male)":
					return Resources.Male_names;
				case "Occupation":
					return Resources.Occupations;
				case "Job title":
					return Resources.Job_title;
				case "Passport number":
					return Resources.Passport_number;
				case "Working age":
					return Resources.Working_age;
				case "Academic major":
					return Resources.Academic_major;
				case "College":
					return Resources.College;
				case "Height":
					return Resources.Height;
				case "Weight":
					return Resources.Weight;
				case "Username":
					return Resources.Usernames;
				case "Initials":
					return Resources.Initials;
				case "Title":
					return Resources.Titles;
				case "Phone number (home)":
					return Resources.Phone_number__number_;
				case "Phone number (international)":
					return Resources.Phone_number__international_;
				case "Phone number (US)":
					return Resources.US_Phone;
				case "Email":
					return Resources.Email;
				case "Email (internet safe)":
					return Resources.Email___internet_safe;
				case "Social security number":
					return Resources.SocialSecurityNumber;
				case "Gender":
					return Resources.Gender;
				case "US holidays dates":
					return Resources.US_holidays_dates;
				case "US holidays names":
					return Resources.US_holidays_names;
				case "Marital status":
					return Resources.Married_status;
				case "Marital status (code)":
					return Resources.Marital_status__code_;
				case "Marital status (description)":
					return Resources.Married_status__description_;
				case "Age":
					return Resources.Age;
				case "Age (working)":
					return Resources.Age__working_;
				case "Age (teenage)":
					return Resources.Age__teenage_;
				case "Gender (char)":
					return Resources.Gender_char_;
				case "Citizenship":
					return Resources.Citizenship;
				case "Hobby":
					return Resources.Hobbies;
				case "Birth date":
					return Resources.BirthDate;
				case "Salary (annual)":
					return Resources.Annual_Salary;
				case "Salary (monthly)":
					return Resources.Salary_Monthly;
				case "Phone type":
					return Resources.Phone_type;
				case "Phone number (toll free)":
					return Resources.Phone_number_toll_free;
				case "Nickname":
					return Resources.Nickname;

				case "Country":
					return Resources.Countries;
				case "Country (North America)":
					return Resources.NorthAmerica_countries;
				case "Country (South America)":
					return Resources.SouthAmerica_countries;
				case "Country (Europe)":
					return Resources.Europe_countries;
				case "Country (Africa)":
					return Resources.Africa_countries;
				case "Country (Asia)":
					return Resources.Asia_countries;
				case "Country (Oceania)":
					return Resources.Oceania_countries_and_territories;

				case "Capitals":
					return Resources.World_capitals;
				case "Capitals (North America)":
					return Resources.NorthAmerica_capitals;
				case "Capitals (South America)":
					return Resources.SouthAmerica_capitals;
				case "Capitals (Europe)":
					return Resources.Europe_capitals;
				case "Capitals (Africa)":
					return Resources.Africa_capitals;
				case "Capitals (Asia)":
					return Resources.Asia_capitals;
				case "Capitals (Oceania)":
					return Resources.Oceania_capitals;

				case "US City":
					return Resources.US_Cities;
				case "US State":
					return Resources.US_States;

				case "UK Country":
					return Resources.UK_Countries;
				case "UK City":
					return Resources.UK_Cities;

				case "UK Address":
					return Resources.UK_Addresses;
				case "US Address":
					return Resources.US_Address;
				case "US Region":
					return Resources.US_Regions;
				case "Continent":
					return Resources.Continents;

				case "ZIP code":
					return Resources.Zip_Code;
				case "Country code":
					return Resources.CountryCode;
				case "Time zones":
					return Resources.Time_zones;
				case "Time zone codes":
					return Resources.Time_zone_codes;

				case "US Area Code":
					return Resources.US_area_codes;

				case "US State Capital":
					return Resources.US_State_capitals;
				case "UK Towns":
					return Resources.UK_Towns;
				case "International calling codes":
					return Resources.International_calling_codes;
				case "Airports":
					return Resources.Airports;
				case "Airport codes":
					return Resources.Airport_codes;
				case "FR postal codes":
					return Resources.FR_postal_codes;
				case "French cities":
					return Resources.French_cities;
				case "German cities":
					return Resources.German_cities;
				case "German states":
					return Resources.German_states;
				case "NYC streets":
					return Resources.NYC_streets;
				case "Latitude":
					return Resources.Latitude;
				case "Longitude":
					return Resources.Longitude;
				case "Months":
					return Resources.Months;
				case "Months (numbers)":
					return Resources.Months__number_;
				case "Races":
					return Resources.Races;
				case "Weekdays":
					return Resources.Week_days;
				case "Weekdays (numbers)":
					return Resources.Week_day__number_;
				case "Year":
					return Resources.Year;
				case "Language":
					return Resources.Language;
				case "Language code ISO 639 3 lc":
					return Resources.language_code_ISO_639_3_lc;
				case "Language code ISO 639 3 uc":
					return Resources.language_code_ISO_639_3_uc;
				case "Language code ISO 639 2 lc":
					return Resources.language_code_ISO_639_2_lc;
				case "Language code ISO 639 2 uc":
					return Resources.language_code_ISO_639_2_uc;
				case "Address type":
					return Resources.Address_type;
				case "Building unit":
					return Resources.Building_unit;
				case "Country code (alpha)":
					return Resources.Country_code_alpha;
				case "Country code (numeric)":
					return Resources.Country_code_numeric;
				case "Ethnic group":
					return Resources.Ethnic_group;


				case "Art movements":
					return Resources.Artistic_movements;
				case "Composers":
					return Resources.Composers;
				case "Movie genres":
					return Resources.Movie_genres;
				case "Music genres":
					return Resources.Music_genres;
				case "Painters":
					return Resources.Painters;
				case "Authors":
					return Resources.Writers;
				case "Poets":
					return Resources.Poets;
				case "Museums and gallaries":
					return Resources.Museums_and_gallaries;
				case "Book titles":
					return Resources.Books;
				case "Movie titles":
					return Resources.Movie_titles;
				case "Book genres":
					return Resources.Book_genres;
				case "Movie rating":
					return Resources.Movie_rating;
				case "Musical instruments":
					return Resources.Musical_instruments;
				case "Movie directors":
					return Resources.Movie_directors;


				case "ID":
					return Resources.ID;
				case "ID (composite)":
					return Resources.ID__composite_;
				case "Employment status":
					return Resources.Employment_status;
				case "Companies":
					return Resources.Companies;
				case "Department Name":
					return Resources.Department_Name;
				case "International Bank Account Number (IBAN)":
					return Resources.IBAN;
				case "Headquarters":
					return Resources.Headquarters;
				case "Industry sector":
					return Resources.Industry_sectors;
				case "Lead sources":
					return Resources.Lead_sources;
				case "Fax number":
					return Resources.Fax_number;
				case "Industries":
					return Resources.Industries;
				case "Annual revenue":
					return Resources.Annual_revenue;
				case "Programming language":
					return Resources.Programming_languages;
				case "File path":
					return Resources.File_path;
				case "IPv4":
					return Resources.IPv4;
				case "IPv6":
					return Resources.IPv6;
				case "File name":
					return Resources.File_Name;
				case "File extension":
					return Resources.File_Extensions;
				case "Website (Url)":
					return Resources.Website__Url_;
				case "Roman numerals":
					return Resources.Roman_numerals;
				case "Ordinal numbers":
					return Resources.Ordinal_numbers__letters__1___100_;
				case "Version":
					return Resources.Version214;
				case "CPU":
					return Resources.CPU;
				case "Robotic parts":
					return Resources.Robotic_parts;
				case "Password (encrypted)":
					return Resources.Password__encrypted_;
				case "Password (SALT)":
					return Resources.Password_salt;
				case "Server name":
					return Resources.Server_name;
				case "Guid":
					return Resources.Guid;
				case "Serial key":
					return Resources.Serial_key;
				case "Cell phone manufacturer":
					return Resources.CellPhoneBrands;
				case "Social network":
					return Resources.Social_network;

				case "Product name":
					return Resources.Product_name;
				case "Product number":
					return Resources.ProductNumber;
				case "Size unit":
					return Resources.Size_unit;
				case "Weight unit":
					return Resources.Weight_unit;
				case "Price":
					return Resources.Price;
				case "Color":
					return Resources.Colors;
				case "International Standard Music Number (ISMN)":
					return Resources.ISMN;
				case "International Standard Music Number (ISMN-13)":
					return Resources.ISMN___13_digits;
				case "International Standard Book Number (ISBN)":
					return Resources.ISBN;
				case "International Standard Book Number (ISBN-13)":
					return Resources.ISBN___13_digits;
				case "International Standard Serial Number (ISSN)":
					return Resources.ISSN;
				case "International Standard Serial Number (ISSN-13)":
					return Resources.ISSN___13_digits;
				case "Bibliographic code":
					return Resources.Bibliographic_code;
				case "Post tracking number":
					return Resources.Post_tracking_number;
				case "International Mobile Station Equipment Identity (IMEI)":
					return Resources.IMEI;
				case "Product category":
					return Resources.Product_categories;
				case "Wine list":
					return Resources.Wine_list;
				case "International Article Number (EAN-13)":
					return Resources.EAN;
				case "Price look-up code (PLU)":
					return Resources.PLU;
				case "Shipping method":
					return Resources.Shipping_method;
				case "Universal Product Code (UPC-A)":
					return Resources.UPC;
				case "Amazon Standard Identification Number (ASIN)":
					return Resources.ASIN;


				case "Credit Card Type":
					return Resources.Credit_Card_Name;
				case "Credit card number (American Express)":
					return Resources.Credit_card_number__American_Express_;
				case "Credit card number (VISA)":
					return Resources.Credit_Card__VISA_;
                case "Credit card issue number":
					return Resources.Credit_card___issue_number;
				case "Credit card security code":
					return Resources.Credit_card_security_code;
				case "Credit card number (ISO 7812)":
					// This name alone depends on shared state, choosing between two resources by
					// the static flag. Example: when the flag is true, one call returns
					// Credit_card_number_ISO_7812_int and clears the flag, and the next call for
					// the same name returns Credit_card_number_ISO_7812 unless the flag was set
					// again in between.
					if (BasePredefinedGenerator<string>.IsIntAndISO7812)
					{
                        // Clearing the flag makes the int variant a one-shot answer per time the
                        // flag is set. The flag is static on the closed type
                        // BasePredefinedGenerator<string>, so setting it on another type argument
                        // would not affect this check.
                        BasePredefinedGenerator<string>.IsIntAndISO7812 = false;
						return Resources.Credit_card_number_ISO_7812_int;
					}
					// The default variant, returned whenever the flag is false.
					return Resources.Credit_card_number_ISO_7812;
				case "Swift code":
					return Resources.Swift_code;
				case "Payment method":
					return Resources.Payment_method;
				case "Credit card expire date":
					return Resources.Credit_card___expiration_date;
				case "Credit card expire year":
					return Resources.Credit_card___expiration_year;

				case "Routing transit number":
					return Resources.Routing_transit_number;

				case "Currency code (alpha-3)":
					return Resources.Currency_Code;
				case "Currency":
					return Resources.Currency_Name;
				case "Currency code (numeric)":
					return Resources.Currency_code_numeric;

				case "VAT identification number":
					return Resources.VAT;

				case "Chemical elements (symbol)":
					return Resources.Elements_symbols;
				case "Chemical elements (name)":
					return Resources.Elements;
				case "European colleges":
					return Resources.European_colleges;
				case "Science":
					return Resources.Science;
				case "Mammals (Common name)":
					return Resources.Mammals_CommonNames;
				case "Mammals (Scientific name)":
					return Resources.Mammals_ScientificNames;
				case "Insects (Common name)":
					return Resources.Insects_CommonName;
				case "Insects (Scientific name)":
					return Resources.Insects_ScientificName;
				case "Flowers (Common name)":
					return Resources.Flowers_CommonName;
				case "Flowers (Scientific name)":
					return Resources.Flowers_ScientificName;
				case "Historical figures":
					return Resources.Historical_figures;
				case "Historical empires":
					return Resources.History_Empires;
				case "Wars":
					return Resources.History_Wars;
				case "Archeological sites":
					return Resources.Archeological_sites;
				case "Time periods":
					return Resources.Time_periods;
				case "Medical procedures":
					return Resources.Medical_procedures;
				case "Nutrients categories":
					return Resources.Nutrients_category;
				case "Nutrients":
					return Resources.Nutrients;
				case "ICD-9 codes":
					return Resources.ICD_9_codes;
				case "ICD-9 E codes":
					return Resources.ICD_9__E_codes_;
				case "ICD-9 V codes":
					return Resources.ICD_9__V_codes_;
				case "Medication names":
					return Resources.Medication_names;
				case "National drug code (NDC)":
					return Resources.National_drug_code__NDC_;
				case "National health service number (NHS)":
					return Resources.National_health_service_number__NHS_;
				case "Beverage":
					return Resources.Beverages;
				case "Spices and herbs":
					return Resources.Spices_and_Herbs;
				case "Condiments":
					return Resources.Condiments;
				case "Fruits":
					return Resources.Fruits;
				case "Vegetables":
					return Resources.Vegetables;
				case "French cuisine":
					return Resources.French_cuisine;
				case "Italian cuisine":
					return Resources.Italian_cuisine;
				case "Car parts":
					return Resources.Car_parts;
				case "Vehicle type":
					return Resources.Vehicle_type;
				case "Manufacturer":
					return Resources.Car_manufacturers;
				case "Production year":
					return Resources.Car_production_year;
				case "License plate number":
					return Resources.License_plates;
				case "Convenience features":
					return Resources.Car_convenience_features;
				case "Safety features":
					return Resources.Car_safety_features;
				case "Transmission type":
					return Resources.Car_transmission_type;
				case "Vehicle price":
					return Resources.Car_price;
				case "Vehicle Identification Number (VIN)":
					return Resources.VIN;
				// Covers unknown names, the Custom names and null, since a null switch value
				// matches no case label.
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Builds a new generator instance on every call, so two columns asking for the same Custom
		/// name never share one object. The handled names are exactly the seven that ChooseGenType
		/// classifies as Custom.
		/// </summary>
		internal static BaseGenerator ChooseGenByType(string value)
		{
			switch (value)
			{
				case "Base64 Image Url":
					return new Base64ImageUrlRandomGenerator();

				case "Domain name":
					return new DomainNameRandomGenerator();

				case "Hex color":
					return new HexColorRandomGenerator();

				case "JSON array":
					return new JSONArrayRandomGenerator();

				case "MAC address":
					return new MacAddressRandomGenerator();

				case "MongoDB ObjectID":
					return new MongoDBIdRandomGenerator();

				case "Naughty string":
					return new NaughtyStringRandomGenerator();
			}

			// Returned for RegEx, Source and unknown names alike, so callers must not treat null
			// as an error for those types.
			return null;
		}
	}
}
