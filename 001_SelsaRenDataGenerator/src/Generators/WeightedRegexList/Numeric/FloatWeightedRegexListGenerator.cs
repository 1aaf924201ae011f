/*
 * Parses each regex-generated string as a double using invariant culture.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
	[Serializable]
	public class FloatWeightedRegexListGenerator : BaseWeightedRegexListGenerator<double>
	{
		protected override double GetValue(string s)
		{
			try
			{
				// Invariant culture fixes the dot as the decimal separator, so "3.5" gives 3.5
				// whatever the machine locale; failures are logged and yield 0.
				return double.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"double\" from \"{s}\"");
			}
			return 0;
		}
	}
}
