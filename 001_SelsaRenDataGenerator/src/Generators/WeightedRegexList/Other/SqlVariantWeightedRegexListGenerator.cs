/*
 * Picks a runtime type for each regex-generated string: int first, then double, otherwise the
 * string itself.
 */
using System;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Other
{
	[Serializable]
	public class SqlVariantWeightedRegexListGenerator : BaseWeightedRegexListGenerator<object>
	{
		protected override object GetValue(string s)
		{
			int tmpInt = 0;
			double tmpDouble = 0;

			// Order decides the type: "42" becomes int, "4.2" double, "abc" stays string; both
			// TryParse calls use the current culture.
			if (int.TryParse(s, out tmpInt))
			{
				return tmpInt;
			}
			else if (double.TryParse(s, out tmpDouble))
			{
				return tmpDouble;
			}
			else
			{
				return s;
			}
		}
	}
}
