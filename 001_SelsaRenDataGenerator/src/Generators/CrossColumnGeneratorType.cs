using System;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Represents all possible cross column generator types
	/// </summary>
	[Serializable]
	public enum CrossColumnGeneratorType
	{
		/// <summary>
		/// Represents cross column generator used for generation initials
		/// depending on first and/or last name
		/// </summary>
		TYPE_INITIALS,
		/// <summary>
		/// Represents cross column generator used for date of birth depending
		/// on one or all of level, age_high and age_low generators
		/// </summary>
		TYPE_AGE,
		/// <summary>
		/// Represents cross column generator used for generation vote numbers
		/// based on passed data
		/// </summary>
		TYPE_VOTE,
		/// <summary>
		/// Represents cross column generator used for generation data based on
		/// some formule
		/// </summary>
		TYPE_CALCULATION,
		/// <summary>
		/// Represents cross column generator used for generation data that can be
		/// greater than some value
		/// </summary>
		TYPE_GREATER_THAN,
		/// <summary>
		/// Represents cross column generator used for generation data that can be
		/// less than some value
		/// </summary>
		TYPE_LESS_THAN,
		/// <summary>
		/// Represents cross column generator used for generation percents
		/// </summary>
		TYPE_PERCENT
	}
}
