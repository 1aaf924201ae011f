/*
 * Parses each regex-generated string as a decimal under invariant culture.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
	[Serializable]
	public class DecimalWeightedRegexListGenerator : BaseWeightedRegexListGenerator<decimal>
	{
		protected override decimal GetValue(string s)
		{
			try
			{
				return decimal.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				// The log message leaves out the failing text; any format or overflow failure
				// falls through to 0.
				Log.d("Error parsing to \"decimal\" from source");
			}
			return 0;
		}
	}
}
