/*
 * Builds incremental value generators for identity and primary-key columns so that generated
 * values continue past the rows already in the table. Both setup methods ask GetHighestPKValue for
 * the column's current MAX and set the generator's StartValue above it through
 * PropertyControlHelper. GetHighestPKValue and ReseedIdentity build T-SQL text with escaped names
 * and swallow any database error.
 */
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Objects;

using System;
using System.Data;
using System.Data.SqlClient;

namespace SelsaRen.DataGenerator.Generators
{
    public partial class GeneratorFactory
    {
        public static IGenerator SetupIdentityGenerator(Objects.Column c, IConnection connection)
        {
            IGenerator targetObject = Instance.GetGenerator(c, DataGeneratorProject.GeneratorType.GT_INCREMENTAL);

            PropertyControlHelper.SetValueEx(targetObject, "Increment", c.BaseColumn.IdentIncr);
            // The start is the identity seed plus the current maximum. For example, seed 1 and max
            // 41 give 42, and an empty table keeps the seed alone.
            decimal startValue = c.BaseColumn.IdentSeed;
            object maxValue = GetHighestPKValue(connection, c.BaseColumn.Name, c.BaseColumn.ParentOwnerName, c.BaseColumn.ParentName);

            // MAX over an empty table returns DBNull, so both null and DBNull skip the addition.
            if (maxValue != null && maxValue != System.DBNull.Value)
            {
                startValue = startValue + Convert.ToDecimal(maxValue);
            }
            try
            {
                // If the generator rejects the value, the exception is swallowed and the generator
                // is still returned.
                PropertyControlHelper.SetValueEx(targetObject, "StartValue", startValue);
            }
            catch
            {
                // exception might occure (if value is out of generator possible values)
            }
            return targetObject;
        }

        public static IGenerator SetupPrimeryKeyGenerator(Objects.Column c, IConnection connection)
        {
            IGenerator targetObject = Instance.GetGenerator(c, DataGeneratorProject.GeneratorType.GT_INCREMENTAL);
            // The step is fixed at 1 whatever the column defines, and 1 is also the start for an
            // empty table.
            decimal startValue = 1;
            PropertyControlHelper.SetValueEx(targetObject, "Increment", startValue);

            object maxValue = GetHighestPKValue(connection, c.BaseColumn.Name, c.BaseColumn.ParentOwnerName, c.BaseColumn.ParentName);

            if (maxValue != null && maxValue != System.DBNull.Value)
            {
                startValue = startValue + Convert.ToDecimal(maxValue);
            }
            try
            {
                PropertyControlHelper.SetValueEx(targetObject, "StartValue", startValue);
            }
            catch
            {
                // exception might occure (if value is out of generator possible values)
            }
            return targetObject;
        }

        public static object GetHighestPKValue(IConnection sqlConn, string pkColumn, string owner, string table)
        {
            object maxValue = null;
            SqlCommand sqlComm = new SqlCommand();
            // Each name is wrapped in brackets with any ] doubled, so a]b becomes [a]]b].
            sqlComm.CommandText = string.Format("SELECT MAX([{0}]) FROM [{1}].[{2}]", EscapeIdentifier(pkColumn), EscapeIdentifier(owner), EscapeIdentifier(table));
            sqlComm.CommandType = CommandType.Text;

            try
            {
                // Any failure leaves maxValue null, which the callers treat the same as an empty
                // table.
                object res = sqlConn.ExecuteScalar(sqlComm);
                if (res != null)
                {
                    maxValue = res;
                }
            }
            catch
            {
            }
            return maxValue;
        }

        public static void ReseedIdentity(SqlConnection sqlConn, string table, decimal value)
        {
            // The table name sits inside a quoted string literal, so single quotes are doubled
            // rather than bracket-escaped.
            string escapedTable = table == null ? table : table.Replace("'", "''");
            SqlCommand sqlComm = new SqlCommand(string.Format("DBCC CHECKIDENT('{0}', RESEED, {1})", escapedTable, value.ToString()), sqlConn);
            try
            {
                // The connection is opened only when it is not already open.
                if (sqlComm.Connection.State != ConnectionState.Open)
                {
                    sqlComm.Connection.Open();
                }
                sqlComm.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        private static string EscapeIdentifier(string name)
        {
            // A null name passes through unchanged.
            return name == null ? name : name.Replace("]", "]]");
        }
    }
}
