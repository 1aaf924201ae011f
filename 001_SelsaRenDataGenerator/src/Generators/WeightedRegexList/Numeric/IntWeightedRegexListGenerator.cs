/*
 * Parses each regex-generated string as a 32-bit int under invariant culture.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
	[Serializable]
	public class IntWeightedRegexListGenerator : BaseWeightedRegexListGenerator<int>
	{
		protected override int GetValue(string s)
		{
			try
			{
				return int.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"int\" from \"{s}\"");
			}
			// Non-numeric text, or text beyond the int range such as "3000000000", is logged and
			// yields 0.
			return 0;
		}
	}
}
