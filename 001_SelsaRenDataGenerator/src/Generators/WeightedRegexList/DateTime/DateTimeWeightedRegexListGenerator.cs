/*
 * Converts each regex-generated string to a DateTime, parsing it with invariant-culture rules.
 */
using System;
using System.Globalization;

using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.DateTime
{
	[Serializable]
	public class DateTimeWeightedRegexListGenerator : BaseWeightedRegexListGenerator<System.DateTime>
	{
		protected override System.DateTime GetValue(string s)
		{
			try
			{
				return System.DateTime.Parse(s, CultureInfo.InvariantCulture);
			}
			catch
			{
				Log.d($"Error parsing to \"DateTime\" from \"{s}\"");
			}
			// Text that cannot be parsed is logged and replaced by the current local time, so
			// generation carries on instead of throwing.
			return System.DateTime.Now;
		}
	}
}
