/*
 * Yields SqlGeometry points parsed from well-known text, starting at the origin and stepping X by
 * 0.1 while Y stays zero, because the increment has no height.
 */
using System;
using System.Data.SqlTypes;
using System.Drawing;
using System.Globalization;
using SelsaRen.DataGenerator.Generators.Incremental;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Generators 
{
	/// <summary>
	/// This generator produces values of type Geometry
	/// </summary>
	[Serializable]
	public class GeometryIncrementalGenerator : BaseIncrementalGenerator<PointF, SizeF, SqlGeometry>
	{
		public GeometryIncrementalGenerator()
		{
			Increment = new SizeF(.1F, 0F);
			StartValue = PointF.Empty;
			MaxValue = new PointF(Single.MaxValue, Single.MaxValue);
		}

		#region BaseIncrementalGenerator<PointF,SizeF,SqlGeometry> Members

		protected override object GetValue(PointF a)
		{
			// X comes first and Y second, so the first values are POINT(0 0) and POINT(0.1 0).
			return SqlGeometry.Parse(string.Format(CultureInfo.InvariantCulture, "POINT({0} {1})", a.X, a.Y));
		}

		protected override PointF Add(PointF a, SizeF b)
		{
			return a + b;
		}

		/// <summary>
		/// Orders points by Y first and breaks ties on X; with Y always zero here, only X decides.
		/// </summary>
		protected override int CompareTo(PointF a, PointF b)
		{
			int result = a.Y.CompareTo(b.Y);
			if (result != 0)
			{
				return result;
			}

			return a.X.CompareTo(b.X);
		}

		#endregion
	}
}
