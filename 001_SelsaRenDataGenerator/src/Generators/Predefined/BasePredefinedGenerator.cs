/*
 * Generates values from built-in lists that are chosen by Area and Type. GetAreas and GetTypes
 * decide which choices are offered for a column's native SQL type. Setting Type sets GenType
 * through PredefinedHelper: RegEx hands off to an internal regular-expression generator whose
 * pattern is the first resource line, and Custom hands off to a generator made for that type. For
 * other types, the lines of the resource text become the source values, cut to
 * PredefinedColumnLength. GetGeneratedData copies the shared settings to the generator it hands
 * off to just before running it.
 */
using System;
using System.Collections;
using System.Linq;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;


namespace SelsaRen.DataGenerator.Generators.Predefined
{
	[Serializable]
public abstract class BasePredefinedGenerator<T> :BaseDataSourceGenerator<T,string>, IPredefinedGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Every predefined generator starts with Loop and Shuffle on and with a seed based on its
		/// hash code and the clock.
		/// </summary>
		public BasePredefinedGenerator()
		{
			
			//common properties for all Predefined Generators
			Loop = true;
			Shuffle = true; 
			RandomizeSeed();
		}
																 
		private Areas m_area;
		private string m_type;
		/// <summary>
		/// This generator is created when Type selects a Custom generator, and it is used only
		/// while GenType is Custom.
		/// </summary>
		private BaseGenerator m_customGen;
		private int m_predefinedColumnLength;
		/// <summary>
		/// This generator is used only while GenType is RegEx; its pattern is set in the Type
		/// setter.
		/// </summary>
		private VarCharRegExpGenerator reg = new VarCharRegExpGenerator();
		public Areas Area
		{
			get { return m_area; }
			set
			{
				if (m_area != value)
				{
					m_area = value;
					RaisePropertyChanged("Area");
				}
			}
		}

		public static  bool IsIntAndISO7812 { get; set; }
		public string Type
		{
			get { return m_type; }
			set
			{
				if (m_type != value)
				{
					// m_type and GenType are assigned before GetData runs, so GetData reads the
					// new type's resource and skips truncation for a pattern.
					m_type = value;
					//line for changing generator type; , where value is like "Numeric Auto Increment"
					GenType = PredefinedHelper.ChooseGenType(value);
					if (GenType == GeneratorType.RegEx)
					{
						reg.RegExp = GetData()[0];
					}
					//ako ovde je custom, postavi novi generator
					if (GenType == GeneratorType.Custom)
					{
						// Each change to a custom type makes a new generator, so parameters set on
						// the old one are not carried over.
						m_customGen = PredefinedHelper.ChooseGenByType(value);
					}					
					
					RaisePropertyChanged("Type");
				}
			}
		}
		
		public int PredefinedColumnLength
		{
			get
			{
				return m_predefinedColumnLength;
			}
			set
			{
				// The length also goes to an existing custom generator. GetGeneratedData copies it
				// again, so a custom generator created later still receives it.
				if (GenType == GeneratorType.Custom && m_customGen != null)
				{
					m_customGen.ColumnLength = value;
				}
				m_predefinedColumnLength = value;
			}
		}

		public bool IsDeprecated { get; set; }

		public int GetPrecision(Column column)
		{
			// Text columns declared with "max" report 8000; every other column reports its
			// declared precision.
			if (column.BaseColumn.NativeTypeName.Contains("text") && column.BaseColumn.TypeStatement.ToLower().Contains("max")) return 8000;
				return column.BaseColumn.Precision;
		}
		/// <summary>
		/// The seed multiplies two small numbers. The first is the hash code string with its first
		/// two characters and its last character kept; the second is the first two digits of the
		/// current tick count. Example: hash "123456789" gives 129, ticks starting "63" give 63, so
		/// the seed is 8127.
		/// </summary>
		public void RandomizeSeed()
		{
			string hash = GetHashCode().ToString();
			int hashLen = hash.Length - 1;
			int hashRandomPart = int.Parse(hash.Remove(2, hashLen - 2));
			string date = DateTime.Now.Ticks.ToString();
			int dateRandomPart = int.Parse(date.Remove(2, date.Length - 2));
			Seed = hashRandomPart * dateRandomPart;
		}

		internal string[] GetData()
		{
			// The flag is cleared on each load and set again if any line is too long for the
			// current column length.
			IsDeprecated = false;
			// FileParser splits the resource text into lines; a type with no resource text gives
			// null, which ends up as an empty array here.
			string[] srcData = FileParser.ParseFile(PredefinedHelper.GetResourceFile(Type));

			//removing values that are bigger from char type length specified
			if (GenType != GeneratorType.RegEx && srcData != null)
			{
				for (int i = 0; i < srcData.Length; i++)
				{
					IsDeprecated = IsDeprecated || (srcData[i].Length > PredefinedColumnLength && PredefinedColumnLength != 0);
					// A length of 0 means no limit. Otherwise longer lines are cut, e.g.
					// "Washington" becomes "Washi" for a length of 5.
					if (srcData[i].Length > PredefinedColumnLength && PredefinedColumnLength != 0)
					{
						var limitList = System.Linq.Enumerable.Take(srcData[i], PredefinedColumnLength);
						string finalWord = string.Empty;
						foreach (var letter in limitList)
						{
							finalWord += letter.ToString();
						}
						srcData[i] = finalWord;
					}
				}
			}

			List<string> newSource = new List<string>();
			if (srcData!=null)
			{
				newSource.AddRange(srcData);
			}

			return newSource.ToArray();
		}
		
		protected override void FillSrcValues()
		{
			// The resource is read again on each fill, so changes to Type or
			// PredefinedColumnLength take effect on the next run.
			srcValues = GetData();
		}
		
		public override void SetValuesFromParent(IGenerator generator, Table table,bool isNullable, bool isDbUnique)
		{
			base.SetValuesFromParent(generator,table, isNullable, isDbUnique);
			if (!isDbUnique)
			{
				generator.GetType().GetProperty("Loop").SetValue(generator, table.Loop);
			}
			// Unlike Loop, the table's Shuffle setting is copied even for columns that are unique
			// in the database.
			generator.GetType().GetProperty("Shuffle").SetValue(generator, table.Shuffle);
		} 

		/// <summary>
		/// Choices depend on the exact native type name for the number types, while any name
		/// containing "datetime" counts as a date. Every other type, such as character columns,
		/// gets all eleven areas. These lists need to stay in step with the per-type branches in
		/// GetTypes.
		/// </summary>
		public Areas[] GetAreas(Column selectedColumn)
		{
			if (selectedColumn.BaseColumn.NativeTypeName == ("int"))
			{
				return new[] {
								 Areas.Personal,
								 Areas.Geographical,
								 Areas.Payment,
								 Areas.AutoIndustry,
							     Areas.Business,
								 Areas.Product
				};
			}
			if (selectedColumn.BaseColumn.NativeTypeName == ("smallint"))
			{
				return new[] {
								 Areas.Personal,
								 Areas.Geographical,
								 Areas.Payment,
								 Areas.AutoIndustry
				};
			}
			if (selectedColumn.BaseColumn.NativeTypeName == ("tinyint"))
			{
				return new[] {
								 Areas.Personal,
								 Areas.Geographical,
								 Areas.Payment
				};
			}
			if (selectedColumn.BaseColumn.NativeTypeName == ("bigint"))
			{
				return new[] {
								 Areas.Personal,
								 Areas.Geographical,
								 Areas.Payment,
								 Areas.AutoIndustry,
								 Areas.Business,
								 Areas.Product
				};
			}
			if (selectedColumn.BaseColumn.NativeTypeName == ("date") || selectedColumn.BaseColumn.NativeTypeName.Contains("datetime"))
			{
				return new[] {
								 Areas.Personal
				};
			}
			if (selectedColumn.BaseColumn.NativeTypeName == ("float") || selectedColumn.BaseColumn.NativeTypeName == ("money") || selectedColumn.BaseColumn.NativeTypeName == ("decimal") || selectedColumn.BaseColumn.NativeTypeName == ("real"))
			{
				return new[] {
								 Areas.Personal
								,Areas.Business
				};
			}
			return new[]{					 
						 Areas.Art,
					     Areas.AutoIndustry,
						 Areas.Business,
						 Areas.Education,
						 Areas.FoodAndBeverage,
						 Areas.Geographical,
						 Areas.Health,
						 Areas.IT,
						 Areas.Payment,
						 Areas.Personal,
						 Areas.Product,

					 };	
		}

		public List<string> GetSortedTypes(Column selectedColumn)
		{
			// Types are sorted with the default string comparer, so the order shown does not
			// depend on the order of the literals in GetTypes.
			var Types = GetTypes(Area, selectedColumn);
			List<string> SortedTypes = new List<string>();
			var IT = from t in Types
					 orderby t
					 select t;
			SortedTypes = IT.ToList();
			return SortedTypes;
		}

		public string AreaName
		{
			get
			{
				// Two enum names are shown with spaces; every other area is shown under its enum
				// name.
				if (Area.ToString() == "FoodAndBeverage")
				{
					return "Food and beverage";
				}
				else if (Area.ToString() == "AutoIndustry")
				{
					return "Auto industry";
				}
				else
				{
					return Area.ToString();
				}
			}
			set
			{
				if (value== "Food and beverage")
				{
					Area = Areas.FoodAndBeverage;
				}
				else if (value == "Auto industry")
				{
					Area = Areas.AutoIndustry;
				}
				else
				{
					// Names are matched case-sensitively, and a name that is not an Areas member
					// makes Enum.Parse throw ArgumentException.
					Area = (Areas)Enum.Parse(typeof(Areas), value);
				}
				// Area's setter has already raised "Area"; this also notifies bindings that use
				// the display name.
				RaisePropertyChanged("AreaName");
			}
		}

		/// <summary>
		/// The result mixes boxed Areas values with the two spaced labels, which are plain strings.
		/// It is sorted by the text each item displays, and those labels are the forms the AreaName
		/// setter accepts.
		/// </summary>
		public object[] AreaNames(Column selectedColumn)
		{
			List<object> myAreas = new List<object>();
			foreach (var area in GetAreas(selectedColumn))
			{
				object item = area;
				if (item.ToString() == "FoodAndBeverage")
				{
					myAreas.Add("Food and beverage");
				}
				else if (item.ToString() == "AutoIndustry")
				{
					myAreas.Add("Auto industry");
				}
				else 
				{
					myAreas.Add(item);
				}
			}
			var query = from a in myAreas.Cast<object>()
					   orderby a.ToString() 
					   select a;
			return query.ToArray();
		}
        /// <summary>
        /// Within each area, number and date columns get a short list of types that fit their
        /// values. Any other column type falls through to the full list for that area. An Areas
        /// value with no case gives an empty array.
        /// </summary>
        public string[] GetTypes(Areas area, Column selectedColumn)
		{
			switch (area)
			{
				case Areas.Personal:
					if (selectedColumn.BaseColumn.NativeTypeName == ("tinyint"))
					{
						return new[] {
							"Age",
							"Working age",
							"Age (teenage)",
							   };
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("smallint"))
					{
						return new[] {
							"Age",
							"Working age",
							"Age (teenage)",
							"Salary (monthly)"
							   };
					}
					// int and bigint add "Salary (annual)", while smallint gets only the monthly
					// salary.
					if (selectedColumn.BaseColumn.NativeTypeName == ("int") || selectedColumn.BaseColumn.NativeTypeName == ("bigint"))
					{
						return new[] {
							"Age",
							"Working age",
							"Age (teenage)",
							"Salary (annual)",
							"Salary (monthly)"
							   };
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("date") || selectedColumn.BaseColumn.NativeTypeName.Contains("datetime"))
					{
						return new[] {
							"Birth date"
							   };
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("float") || selectedColumn.BaseColumn.NativeTypeName == ("money") || selectedColumn.BaseColumn.NativeTypeName == ("decimal") || selectedColumn.BaseColumn.NativeTypeName == ("real"))
					{
						return new[] {
							"Salary (annual)",
							"Salary (monthly)"
							   };
					}
					return new[] {
						"First name",
						"First name (female)",
						"First name (male)",
						"Last name",
						"Full name",
						"Gender",
						"Gender (char)",
						"Occupation",
						"Job title",
						"Age",
						"Working age",
						"Age (teenage)",
						"Height",
						"Weight",
						"Passport number",
						"College",
						"Academic major",
						"Username",
						"Initials",
						"Title",
						"Phone number (home)",
						"Phone number (international)",
						"Phone number (US)",
						"Email",
						"Email (internet safe)",
						"Social security number",
						"Marital status",
						"Marital status (code)",
						"Marital status (description)",
						"Citizenship",
						"Hobby",						
						"Birth date",
						"Salary (annual)",
						"Salary (monthly)",
						"Phone type",
						"Phone number (toll free)",
						"Nickname"
					};

				case Areas.Geographical:
					if (selectedColumn.BaseColumn.NativeTypeName == ("int") || selectedColumn.BaseColumn.NativeTypeName == ("bigint"))
					{
						return new[] {							
							"US Area Code",							
							"FR postal codes",														
							"ZIP code",							
							"Months (numbers)",
							"Weekdays (numbers)",
							"Year"
							
						};
					}

					if (selectedColumn.BaseColumn.NativeTypeName == ("tinyint"))
					{
						return new[] {
							"Months (numbers)",
							"Weekdays (numbers)"

								};
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("smallint"))
					{
						return new[] {
                            "Months (numbers)",
							"Weekdays (numbers)",
							"Year",
                            

						 };
					}
					return new[] {
						"Airports",
						"Airport codes",
						"Country",
						"Country (North America)",
						"Country (South America)",
						"Country (Europe)",
						"Country (Africa)",
						"Country (Asia)",
						"Country (Oceania)",
						"Capitals",
						"Capitals (North America)",
						"Capitals (South America)",
						"Capitals (Europe)",
						"Capitals (Africa)",
						"Capitals (Asia)",
						"Capitals (Oceania)",
						"US State",
						"US State Capital",
						"US City",
						"US Region",
						"US Address",
						"US Area Code",
						"FR postal codes",
						"French cities",
						"German cities",
						"German states",
						"UK Country",
						"UK City",
						"UK Towns",
						"UK Address",
						"NYC streets",
						"Continent",
						"ZIP code",
						"Country code",
						"International calling codes",
						"Time zones",
						"Time zone codes",
						"US holidays dates",
						"US holidays names",
						"Latitude",
						"Longitude",
						"Language",
						"Language code ISO 639 3 lc",
						"Language code ISO 639 3 uc",
						"Language code ISO 639 2 uc",
						"Language code ISO 639 2 lc",
						"Months",
						"Months (numbers)",
                        "Races",
                        "Weekdays",
                        "Weekdays (numbers)",
                        "Year",
						"Address type",
						"Building unit",
						"Country code (alpha)",
						"Country code (numeric)",
                        "Ethnic group"

					};
				case Areas.Art:
					return new[] {
						"Art movements",
						"Museums and gallaries",
						"Composers",
						"Movie genres",
						"Movie titles",
						"Music genres",
						"Painters",
						"Authors",
						"Poets",
						"Book titles",
                        "Book genres",
						"Movie rating",
						"Musical instruments",
                        "Movie directors"
                        
                    };
				case Areas.Business:
					if (selectedColumn.BaseColumn.NativeTypeName == ("float") || selectedColumn.BaseColumn.NativeTypeName == ("money") || selectedColumn.BaseColumn.NativeTypeName == ("decimal") || selectedColumn.BaseColumn.NativeTypeName == ("real") || selectedColumn.BaseColumn.NativeTypeName == ("int") || selectedColumn.BaseColumn.NativeTypeName == ("bigint")) 
					{
						return new[] {						
							"Annual revenue"
								}; 
					}
					return new[] {
						"ID",
						"ID (composite)",
						"Companies",
						"Headquarters",
						"Industry sector",
                        "Lead sources",
						"Fax number",
						"Department Name",
	
						"International Bank Account Number (IBAN)",
						"Industries",
						"Employment status",

						"Annual revenue"
					};
				case Areas.IT:
					return new[] {
						"Programming language",
						"Password (encrypted)",
						"Password (SALT)",
						"CPU",
						"Server name",
						"IPv4",
						"IPv6",
						"File name",
						"File extension",
						"File path",
						"Guid",						
						"Serial key",
						"Website (Url)",
						"Roman numerals",
						"Ordinal numbers",
						"Version",
						"Robotic parts",
						"Cell phone manufacturer",
						"Social network",
						"Base64 Image Url",
						"Domain name",
						"Hex color",
						"JSON array",
						"MAC address",
						"MongoDB ObjectID",
						"Naughty string"
					};
					
				case Areas.Product:
					// Only bigint is offered the 13-digit EAN and the 12-digit UPC; int gets only
					// PLU.
					if (selectedColumn.BaseColumn.NativeTypeName == ("bigint"))
					{
						return new[] {
						"International Article Number (EAN-13)",
						"Price look-up code (PLU)",						
						"Universal Product Code (UPC-A)"							
					};
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("int"))
					{
						return new[] {
						"Price look-up code (PLU)"						
					};
					}
					return new[] {
						"Product name",
						"Product category",
						"Product number",
						"Size unit",
						"Weight unit",
						"Price",
						"Color",
						"International Standard Music Number (ISMN)",
						"International Standard Music Number (ISMN-13)",
						"International Standard Book Number (ISBN)",
						"International Standard Book Number (ISBN-13)",
						"International Article Number (EAN-13)",
						"Price look-up code (PLU)",
						"Shipping method",
						"Universal Product Code (UPC-A)",
						"Amazon Standard Identification Number (ASIN)",
						"International Standard Serial Number (ISSN)",
						"International Standard Serial Number (ISSN-13)",
						"Bibliographic code",
						"International Mobile Station Equipment Identity (IMEI)",
						"Post tracking number"
					};
					
				case Areas.Payment:
					if (selectedColumn.BaseColumn.NativeTypeName == ("int"))
					{
						return new[] {
						"Credit card issue number",
						"Credit card expire year",
						"Routing transit number",
						"Currency code (numeric)",
						"Credit card security code",
						"Credit card number (ISO 7812)"
						
					};
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("bigint"))
					{
						return new[] {
						"Credit card number (VISA)",
						"Credit card issue number",
						"Credit card expire year",
						"Routing transit number",
						"Currency code (numeric)",
						"Credit card security code",
						"Credit card number (ISO 7812)"
						
					};
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("smallint"))
					{
						return new[] {
						"Credit card issue number",
						"Credit card expire year",
						"Currency code (numeric)",
						"Credit card security code",
						
					};
					}
					if (selectedColumn.BaseColumn.NativeTypeName == ("tinyint"))
					{
						return new[] {
						"Credit card issue number",
						
					};
					}
					return new[] {
						"Credit Card Type",
						"Credit card number (American Express)",
						"Credit card number (VISA)",
						"Credit card issue number",
						"Credit card expire date",
						"Credit card expire year",
						"Routing transit number",
						"Swift code",
						"Currency",
						"Currency code (alpha-3)",
						"Payment method",
						"Currency code (numeric)",
						"VAT identification number",
						"Credit card security code",
						"Credit card number (ISO 7812)"

					};
					


				case Areas.Health:
					return new[] {
						"ICD-9 codes",
						"ICD-9 E codes",
						"ICD-9 V codes",
						"Medication names",
						"National drug code (NDC)",
						"National health service number (NHS)",
						"Nutrients",
						"Nutrients categories",
						"Medical procedures"
					};
				case Areas.Education:
					return new[] {
						"European colleges",
						"Chemical elements (name)",
						"Chemical elements (symbol)",
						"Science",
						"Insects (Common name)",
						"Insects (Scientific name)",
						"Mammals (Common name)",
						"Mammals (Scientific name)",
						"Flowers (Common name)",
						"Flowers (Scientific name)",
						"Historical figures",
						"Historical empires",
						"Wars",						
						"Archeological sites",
						"Time periods"
					};

				case Areas.AutoIndustry:
					if (selectedColumn.BaseColumn.NativeTypeName == ("int") || selectedColumn.BaseColumn.NativeTypeName == ("smallint") || selectedColumn.BaseColumn.NativeTypeName == ("bigint"))
					{
						return new[] {							
							"Production year"
							
						};
					}
					return new[] {						
						"Car parts",						
						"Vehicle type",
						"License plate number",
						"Manufacturer",
						"Production year",
						"Convenience features",
						"Safety features",
						"Transmission type",
						"Vehicle price",
						"Vehicle Identification Number (VIN)"
					};
				case Areas.FoodAndBeverage:

					return new[] {
						"Beverage",
						"Spices and herbs",
						"Condiments",
						"Fruits",
						"Vegetables",
						"French cuisine",
						"Italian cuisine",
						"Wine list"
					};

				default:
					return new string[0];
			}
		}
		
		public override string ToString()
		{
			// The text shown is the chosen type name, which is null until Type is set.
			return Type;
			
		}

		/// <summary>
		/// Settings are copied at call time, so changes made after the type was picked still reach
		/// the generator that does the work.
		/// </summary>
		public override IEnumerator GetGeneratedData(int i = -1)
		{
			if (GenType == GeneratorType.RegEx)
			{
				//here, we should pass paramters from predefind to regexp: shuffle/seed etc, because of InfiniteLoop etc
				if (Shuffle)
				{
					// Without Shuffle the regular-expression generator keeps its own seed.
					reg.Seed = Seed;
				}
				reg.NullsEnabled = NullsEnabled;
				reg.RandomizeByTimeStamp = RandomizeByTimeStamp;
				reg.Unique = Unique;
				reg.Count = Count;
				reg.Nulls = Nulls;
				reg.Loop = Loop;
				reg.ColumnLength = PredefinedColumnLength;
				reg.IsPredefined = true;
				return reg.GetGeneratedData(i);
				
			}
    
            // m_customGen exists only after Type has chosen a Custom generator.
            if (GenType == GeneratorType.Custom)
            {									
                m_customGen.RandomizeByTimeStamp = RandomizeByTimeStamp;
                m_customGen.Unique = Unique;
                m_customGen.Count = Count;
                m_customGen.Nulls = Nulls;
                m_customGen.Seed = Seed;
                m_customGen.ColumnLength = PredefinedColumnLength;
                m_customGen.NullsEnabled = NullsEnabled;                 

                return m_customGen.GetGeneratedData(i);                
            }
			
			
			// Ordinary list types draw their values from srcValues, which FillSrcValues loads.
			return base.GetGeneratedData(i);
		}

		[XmlIgnore]
		public GeneratorType GenType { get; set; }

		/// <summary>
		/// The JSON array generator accepts only MinValue and MaxValue, both converted to Int32,
		/// and other names are ignored. For any other custom generator, the value is set through
		/// reflection on a public property with that name. Unknown names are ignored, and the value
		/// must fit the property's type.
		/// </summary>
		public virtual void SetCustomParameter(string paramName, object value)
		{
            JSONArrayRandomGenerator curr = m_customGen as JSONArrayRandomGenerator;
            if(curr != null)
            {
                switch (paramName)
                {
                    case "MinValue":
                        curr.MinValue = Convert.ToInt32(value);
                        break;
                    case "MaxValue":
                        curr.MaxValue = Convert.ToInt32(value);
                        break;
                }
            }
            else
            {
                if (m_customGen != null)
                {
                    var property = m_customGen.GetType().GetProperty(paramName);
                    if(property != null)
                    {
                        property.SetValue(m_customGen, value);
                    }
                }
            }
		}

        /// <summary>
        /// This mirrors SetCustomParameter. It returns null when there is no custom generator, the
        /// property does not exist, or a JSON array generator is asked for any name other than
        /// MinValue or MaxValue.
        /// </summary>
        public virtual object GetCustomParameter(string paramName)
        {
            JSONArrayRandomGenerator curr = m_customGen as JSONArrayRandomGenerator;
            if(curr != null)
            {
                switch(paramName)
                {
                    case "MinValue":
                        return curr.MinValue;
                    case "MaxValue":
                        return curr.MaxValue;
                }
            }
            else
            {
                if (m_customGen != null)
                {
                    var property = m_customGen.GetType().GetProperty(paramName);
                    if (property != null)
                    {
                        return property.GetValue(m_customGen);
                    }
                }
            }
            return null;
        }
	}

    
}
