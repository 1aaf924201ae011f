/*
 * Parses each regex-generated string as a 64-bit integer under invariant culture.
 */
using System;
using System.Globalization;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
	[Serializable]
	public class BigIntWeightedRegexListGenerator : BaseWeightedRegexListGenerator<long>
	{
		protected override long GetValue(string s)
		{
			try
			{
				return long.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"long\" from \"{s}\"");
			}
			// Text that is non-numeric or outside the long range is logged and yields 0.
			return 0;
		}
	}
}
