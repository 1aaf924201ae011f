// Stand-in for Microsoft.SqlServer.Types (SqlGeography, SqlGeometry, SqlHierarchyId): only the members
// this program calls. Well-known text is read and written by NetTopologySuite; Read takes well-known
// binary for the spatial types and the path text for hierarchyid.
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace Microsoft.SqlServer.Types
{
    /// <summary>
    /// A spatial value: a NetTopologySuite geometry and its spatial reference id
    /// </summary>
    public abstract class SpatialValue
    {
        protected Geometry Shape;

        public int STSrid { get; set; }

        public bool IsNull
        {
            get { return Shape == null; }
        }

        protected void ReadText(string wkt)
        {
            Shape = new WKTReader().Read(wkt);
        }

        /// <summary>
        /// Reads the value as well-known binary
        /// </summary>
        public void Read(BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            Shape = new WKBReader().Read(bytes);
        }

        public override string ToString()
        {
            return Shape == null ? "Null" : new WKTWriter().Write(Shape);
        }
    }

    public class SqlGeography : SpatialValue
    {
        public SqlGeography()
        {
            STSrid = 4326;
        }

        /// <summary>
        /// Reads well-known text, e.g. POINT(longitude latitude)
        /// </summary>
        public static SqlGeography Parse(SqlString wkt)
        {
            var value = new SqlGeography();
            value.ReadText(wkt.Value);
            if (value.Shape.Coordinates.Any(c => Math.Abs(c.Y) > 90))
                throw new FormatException("Latitude values must be between -90 and 90 degrees.");
            return value;
        }
    }

    public class SqlGeometry : SpatialValue
    {
        public static SqlGeometry Parse(SqlString wkt)
        {
            var value = new SqlGeometry();
            value.ReadText(wkt.Value);
            return value;
        }
    }

    /// <summary>
    /// A position in a hierarchy: /1/3/2/ (the root is /)
    /// </summary>
    public struct SqlHierarchyId
    {
        private int[] m_path;

        public bool IsNull
        {
            get { return m_path == null; }
        }

        public static SqlHierarchyId Parse(SqlString input)
        {
            string path = input.IsNull ? null : input.Value;
            if (path == null || !path.StartsWith("/") || !path.EndsWith("/"))
                throw new FormatException(string.Format("'{0}' is not a hierarchyid: it must start and end with /", path));
            return new SqlHierarchyId
            {
                m_path = path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => int.Parse(p, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture)).ToArray()
            };
        }

        /// <summary>
        /// Reads the value as its path text
        /// </summary>
        public void Read(BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            this = Parse(Encoding.UTF8.GetString(bytes));
        }

        public override string ToString()
        {
            return m_path == null ? "NULL" : "/" + string.Concat(m_path.Select(p => p.ToString(CultureInfo.InvariantCulture) + "/"));
        }
    }
}
