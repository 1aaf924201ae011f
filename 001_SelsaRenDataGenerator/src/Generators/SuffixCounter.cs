using System;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Represents all possible suffix types that can be used in Regular Expression
	/// </summary>
	[Serializable]
	public enum SuffixCounter
	{
		/// <summary>
		/// Regular Expression contains insert counter
		/// </summary>
		InsertCounter,
		/// <summary>
		/// Represents ascending order of values
		/// </summary>
		SequenceOfDigitsInIncrementOrder,
		/// <summary>
		/// Represents decreasing order of values
		/// </summary>
		SequenceOfDigitsInDecrementOrder,
		/// <summary>
		/// Represents ascending order of letters
		/// </summary>
		SequenceOfCharsInIncrementOrder,
		/// <summary>
		/// Represents decreasing order of letters
		/// </summary>
		SequenceOfCharsInDecrementOrder,
		/// <summary>
		/// Represents ascending order of hexadecimal characters
		/// </summary>
		SequenceOfHexCharsInIncrementOrder,
		/// <summary>
		/// Represents decreasing order of hexadecimal characters
		/// </summary>
		SequenceOfHexCharsInDecrementOrder,
		/// <summary>
		/// No counter
		/// </summary>
		None
	}
}
