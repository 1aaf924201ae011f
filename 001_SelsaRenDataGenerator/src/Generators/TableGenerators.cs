/*
 * Declares table generators for datetimeoffset, decimal and binary values. Only the decimal one
 * overrides ReadElement: it reads the reader's first column as a SqlDecimal, which keeps SQL
 * Server's full decimal precision.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class DateTimeOffsetTableGenerator : BaseTableGenerator<DateTimeOffset>
    {
    }

    [Serializable]
    public class DecimalTableGenerator : BaseTableGenerator<SqlDecimal>
    {
        protected override object ReadElement(SqlDataReader reader)
        {
            return reader.GetSqlDecimal(0);
        }
    }

    [Serializable]
    public class ImageTableGenerator : BaseTableGenerator<byte[]>
    {
    }
}
