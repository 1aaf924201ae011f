/*
 * Builds SqlHierarchyId values from regex-generated path text by handing it to
 * SqlHierarchyId.Parse as a SqlString.
 */
using System;
using System.Data.SqlTypes;

using SelsaRen.DataGenerator.Logging;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList.Other
{
	[Serializable]
	public class HierarchyWeightedRegexListGenerator : BaseWeightedRegexListGenerator<SqlHierarchyId>
	{
		protected override SqlHierarchyId GetValue(string s)
		{
			try
			{
				return SqlHierarchyId.Parse(new SqlString(s));
			}
			catch
			{
				Log.d($"Error parsing to \"SqlHierarchyId\" from \"{s}\"");
			}
			// Parse failures are logged and yield a default-constructed SqlHierarchyId, so no
			// exception reaches the caller.
			return new SqlHierarchyId();
		}
	}
}
