/*
 * Parses each regex-generated string as a single-precision float under invariant culture.
 */
using System;
using System.Globalization;

using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
	[Serializable]
	public class RealWeightedRegexListGenerator : BaseWeightedRegexListGenerator<float>
	{
		protected override float GetValue(string s)
		{
			try
			{
				// The dot is the decimal separator regardless of locale; text that fails to parse
				// or overflows is logged and yields 0.
				return float.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"float\" from \"{s}\"");
			}
			return 0;
		}
	}
}
