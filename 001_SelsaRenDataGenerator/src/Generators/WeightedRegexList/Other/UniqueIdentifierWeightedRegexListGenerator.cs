/*
 * Converts each regex-generated string into a Guid using the Guid string constructor.
 */
using System;

using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Other
{
	[Serializable]
	public class UniqueIdentifierWeightedRegexListGenerator : BaseWeightedRegexListGenerator<Guid>
	{
		protected override Guid GetValue(string s)
		{
			try
			{
				return new Guid(s);
			}
			catch
			{
				Log.d($"Error parsing to \"Guid\" from \"{s}\"");
			}
			// Text in no accepted Guid format, such as "abc", is logged and yields the default
			// Guid.
			return default(Guid);
		}
	}
}
