/*
 * Builds SqlGeometry values from regex-generated text by handing it to SqlGeometry.Parse as a
 * SqlString.
 */
using System;
using System.Data.SqlTypes;

using SelsaRen.DataGenerator.Logging;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Other
{
	[Serializable]
	public class GeometryWeightedRegexListGenerator : BaseWeightedRegexListGenerator<SqlGeometry>
	{
		protected override SqlGeometry GetValue(string s)
		{
			try
			{
				return SqlGeometry.Parse(new SqlString(s));
			}
			catch
			{
				Log.d($"Error parsing to \"SqlGeometry\" from \"{s}\"");
			}
			// Text the parser rejects is logged, and the produced value is then null instead of a
			// geometry instance.
			return null;
		}
	}
}
