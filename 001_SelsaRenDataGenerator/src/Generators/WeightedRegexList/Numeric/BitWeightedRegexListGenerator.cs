/*
 * Maps each regex-generated string to a bool.
 */
using System;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric
{
	[Serializable]
	public class BitWeightedRegexListGenerator : BaseWeightedRegexListGenerator<bool>
	{
		protected override bool GetValue(string s)
		{
			try
			{
				return bool.Parse(s);
			}
			catch
			{
				Log.d($"Error parsing to \"bool\" from \"{s}\"");
			}
			// Only "true" or "false" in any letter case parse; any other text, "1" included, is
			// logged and yields false.
			return false;
		}
	}
}
