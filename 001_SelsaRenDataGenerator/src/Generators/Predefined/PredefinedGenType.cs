namespace SelsaRen.DataGenerator.Generators.Predefined
{
	/// <summary>
	/// Represents all areas that contain predefined generators
	/// </summary>
	public enum Areas
	{
		/// <summary>
		/// Represents none area
		/// </summary>
		None,
		/// <summary>
		/// Represents general personal preset generators area
		/// </summary>
		Personal,
		/// <summary>
		/// Represents address preset generators area
		/// </summary>
		Geographical,
		/// <summary>
		/// Represents arts preset generators area
		/// </summary>
		Art,
		/// <summary>
		/// Represents financial preset generators area
		/// </summary>
		Business,
		/// <summary>
		/// Represents product preset generators area
		/// </summary>
		Product,
		/// <summary>
		/// Represents IT and Mobile preset generators area
		/// </summary>
		IT,
		/// <summary>
		/// Represents payment preset generators area
		/// </summary>
		Payment,
		/// <summary>
		/// Represents health preset generators area
		/// </summary>
		Health,
		/// <summary>
		/// Represents education preset generators area
		/// </summary>
		Education,
		/// <summary>
		/// Represents auto industry preset generators area
		/// </summary>
		AutoIndustry,
		/// <summary>
		/// Represents Food and Beverage preset generators area
		/// </summary>
		FoodAndBeverage
	}

	/// <summary>
	/// Represents the left part of predefined generator which can be
	///	hardcoded source list of data, specified RegExp or some implemented logic
	/// </summary>
	public enum GeneratorType
	{
		/// <summary>
		/// Hardcoded source list of data
		/// </summary>
		Source,
		/// <summary>
		/// Use specified RegExp that will be used for type generation
		/// </summary>
		RegEx,
		/// <summary>
		/// Use generator that uses some implemented logic
		/// (e.g. EmailGenerator or IPGenerator)
		/// </summary>
		Custom
	}
}
