/*
 * Walks geographic points in rows and parses each into a SqlGeography from well-known text. X
 * steps by 0.1 from -90 and wraps back to -90 once it passes 90, while Y steps up. The walk
 * restarts at the start point once it passes the maximum.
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
	/// This generator produces values of type Geography
	/// </summary>
	[Serializable]
	public class GeographyIncrementalGenerator : BaseIncrementalGenerator<PointF, SizeF, SqlGeography>
	{
		public GeographyIncrementalGenerator()
		{
			Increment = new SizeF(.1F, 0F);
			StartValue = new PointF(-90F, -90F);
			MaxValue = new PointF(90F, 90F);
		}

		#region BaseIncrementalGenerator<PointF,SizeF,SqlGeography> Members

		protected override object GetValue(PointF a)
		{
			// X is written second, which geography well-known text reads as latitude, so the wrap
			// in Add keeps it within -90..90.
			return SqlGeography.Parse(string.Format(CultureInfo.InvariantCulture, "POINT({0} {1})", a.Y, a.X));
		}

		protected override PointF Add(PointF a, SizeF b)
		{
			PointF result = a + b;

			if (result.X > 90)
			{
				result = new PointF(-90F, result.Y + Increment.Width);
			}

			// Points order by Y, then X. When the start orders after the maximum, the range runs
			// downward, so the restart triggers on falling below the maximum instead of rising
			// above it.
			bool reverse = CompareTo(StartValue, MaxValue) > 0;
			if ((!reverse && CompareTo(result, MaxValue) == 1) || (reverse && CompareTo(result, MaxValue) == -1))
			{
				result = StartValue;
			}
			return result;
		}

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
