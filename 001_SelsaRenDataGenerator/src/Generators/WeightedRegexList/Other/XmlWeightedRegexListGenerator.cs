/*
 * Passes each regex-generated string through unchanged as the XML value, with no parsing or
 * well-formedness check.
 */
using System;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Other
{
	[Serializable]
	public class XmlWeightedRegexListGenerator : BaseWeightedRegexListGenerator<string>
	{
		protected override string GetValue(string s)
		{
			try
			{
				return s;
			}
			catch
			{
				SelsaRen.DataGenerator.Logging.Log.d($"Error parsing to \"XmlDocument\" from \"{s}\"");
			}

			return null;
		}
	}
}
