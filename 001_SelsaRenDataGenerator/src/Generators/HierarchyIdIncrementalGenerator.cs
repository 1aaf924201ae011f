/*
 * Yields single-level SqlHierarchyId nodes /1/, /2/, /3/ and so on by counting an int up from one
 * and parsing each count as a path.
 */
using System;
using System.Data.SqlTypes;
using SelsaRen.DataGenerator.Generators.Incremental;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Generators 
{
	/// <summary>
	/// This generator produces values of type Hierarchyid
	/// </summary>
	[Serializable]
	public class HierarchyIdIncrementalGenerator : BaseIncrementalGenerator<int, int, SqlHierarchyId>
	{
		public HierarchyIdIncrementalGenerator()
		{
			Increment = 1;
			StartValue = 1;
			MaxValue = int.MaxValue;
		}

		protected override object GetValue(int a)
		{
			// The surrounding slashes form a one-step path, so 5 becomes "/5/", a direct child of
			// the root.
			return SqlHierarchyId.Parse(String.Format("/{0}/",a.ToString()));
		}

		protected override int Add(int a, int b)
		{
			return a + b;
		}

		protected override int CompareTo(int a, int b)
		{
			return a.CompareTo(b);
		}
	}
}
