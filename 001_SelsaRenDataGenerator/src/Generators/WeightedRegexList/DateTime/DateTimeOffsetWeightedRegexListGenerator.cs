/*
 * Converts each regex-generated string to a DateTimeOffset, parsing it with invariant-culture
 * rules.
 */
using System;
using System.Globalization;

using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.DateTime
{
	[Serializable]
	public class DateTimeOffsetWeightedRegexListGenerator : BaseWeightedRegexListGenerator<DateTimeOffset>
	{
		protected override DateTimeOffset GetValue(string s)
		{
			try
			{
				return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"DateTimeOffset\" from \"{s}\"");
			}
			// Text that cannot be parsed is logged and replaced by the current local time, so
			// generation carries on instead of failing.
			return DateTimeOffset.Now;
		}
	}
}
