/*
 * Converts each regex-generated string to a TimeSpan, parsing it with invariant culture.
 */
using System;
using System.Globalization;

using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.DateTime
{
	[Serializable]
	public class TimeWeightedRegexListGenerator : BaseWeightedRegexListGenerator<TimeSpan>
	{
		protected override TimeSpan GetValue(string s)
		{
			try
			{
				return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"TimeSpan\" from \"{s}\"");
			}
			// Unparseable text is logged and becomes zero length, while valid text such as
			// "01:30:00" parses to ninety minutes.
			return TimeSpan.Zero;
		}
	}
}
