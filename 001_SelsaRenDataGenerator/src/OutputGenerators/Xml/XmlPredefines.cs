using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing;
using System.Linq;
using System.Xml;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.OutputGenerators.Xml
{
    /// <summary>
    /// Two-way map between CLR types and the fieldtype strings written to the FIELDS metadata.
    /// </summary>
    internal static class XmlPredefines
    {
        public static string Parse(Type type)
        {
            // Lookup is by exact type. A subclass or unlisted type throws KeyNotFoundException and
            // never falls back to object.
            return m_conversion[type];
        }


        
        public static Type Parse(string type)
        {
            // Reverse lookup is case-sensitive and returns the first match. Every value string is
            // distinct, so at most one type matches.
            foreach (var v in m_conversion.Where(v => v.Value == type))
            {
                return v.Key;
            }

            throw new ArgumentException("Invalid type string");
        }

        private static readonly Dictionary<Type, string> m_conversion
            = new Dictionary<Type, string>
                  {    //column identifier,  SQLdatatype equivalent
                      {typeof(Int64), "i8"}, //bigint
                      {typeof(Int32), "i4"}, //int
                      {typeof(Int16), "i2"}, //smallint
                      {typeof(byte), 	"i1"}, //tinyint
                      {typeof(Boolean), "bit"}, //bit
                      {typeof(SqlDecimal), "SqlDecimal"}, //decimal
                      {typeof(decimal), "Decimal"}, //numeric
                      {typeof(float), "r4"}, //float
                      {typeof(double), "r8"}, //double
                      {typeof(SqlMoney), "Money"},//money
                      {typeof(DateTime), "DateTime"}, //datetime
                      {typeof(DateTimeOffset), "DateTimeOffset"}, //datetimeoffset
                      {typeof(TimeSpan), "TimeSpan"}, //time
                      {typeof(char), "char"}, //char
                      {typeof(byte[]), "bin.hex"}, //bin
                      {typeof(string), "string.uni"}, //nvarchar/varchar/nchar
                      {typeof(SqlGeometry), "SqlGeometry"}, //geometry
                      {typeof(SqlGeography), "SqlGeography"}, //geography
                      {typeof(SqlGuid), "SqlGuid"}, //uniqueidentifier
                      {typeof(Guid), "Guid"}, //uniqueidentifier
                      {typeof(Image), "Image"}, //image
                      {typeof(XmlDocument), "XmlDocument"},//XML
                      {typeof(SqlHierarchyId), "SqlHierarchyId"}, //hierarchyid
                      {typeof(object), "Object"} //SQL_VARIANT, CLR custom types and TIMESTAMP

                      //will not implement SQL_VARIANT or timestamp because this 
                      //is being generated from any data; no need to be specific.
                      //CLR types will not be implemented, because its an incredibly specific
                      //datatype that either exists or doesn't on a server, which makes implementing
                      //it as a type not feasable.
                  };
    }

}
