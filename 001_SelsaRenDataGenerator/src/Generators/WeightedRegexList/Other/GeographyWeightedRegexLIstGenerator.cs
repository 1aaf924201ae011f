/*
 * Builds SqlGeography values from regex-generated text by handing it to SqlGeography.Parse as a
 * SqlString.
 */
using System;
using System.Data.SqlTypes;

using SelsaRen.DataGenerator.Logging;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Other
{
	[Serializable]
	public class GeographyWeightedRegexLIstGenerator : BaseWeightedRegexListGenerator<SqlGeography>
	{
		protected override SqlGeography GetValue(string s)
		{
			try
			{
				return SqlGeography.Parse(new SqlString(s));
			}
			catch
			{
				Log.d($"Error parsing to \"SqlGeography\" from \"{s}\"");
			}
			// Text the parser rejects is logged, and the produced value is then null instead of a
			// geography instance.
			return null;
		}
	}
}
