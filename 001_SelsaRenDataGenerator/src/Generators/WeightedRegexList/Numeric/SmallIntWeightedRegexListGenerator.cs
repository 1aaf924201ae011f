/*
 * Parses each regex-generated string as a 16-bit short under invariant culture.
 */
using System;
using System.Globalization;

using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
	[Serializable]
	public class SmallIntWeightedRegexListGenerator : BaseWeightedRegexListGenerator<short>
	{
		protected override short GetValue(string s)
		{
			try
			{
				return short.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"short\" from \"{s}\"");
			}
			// Values outside -32768 to 32767, such as "40000", or non-numeric text are logged and
			// yield 0.
			return 0;
		}
	}
}
