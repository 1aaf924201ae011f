/*
 * Provides two IConnection implementations. QueryConnection returns fixed empty results and never
 * touches a database. SqlDbConnection wraps a SqlConnection. Its ExecuteScalar binds a command to
 * the wrapped connection, opening it if closed and closing it afterwards. GetTopDbObjects uses the
 * connection passed to it and samples a percentage of a foreign-key source column in random order.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Generators;

namespace SelsaRen.DataGenerator.CustomTypes
{
    [System.Serializable()]
    public class QueryConnection : IConnection
    {
        public System.Data.SqlClient.SqlConnection SqlConnectionObj { get; set; }

        public object ExecuteScalar(object sqlCommand)
        {
            // Returns a boxed 0 whatever command is passed.
            return 0;
        }

        public void OpenConnection()
        {
        }

        public void CloseConnection()
        {
        }

        public IScripting Scripter { get; set; }

        public QueryConnection(IScripting scripter)
        {
            Scripter = scripter;
        }

        /// <summary>
        /// Returns an empty array whatever the inputs.
        /// </summary>
        public object[] GetTopDbObjects(ForeignKeyGenerator fkGenerator, System.Data.SqlClient.SqlConnection connection, int count)
        {
            List<object> resultElements = new List<object>();
            return resultElements.ToArray();
        }
    }

    [System.Serializable()]
    public class SqlDbConnection : IConnection
    {
        private System.Data.SqlClient.SqlConnection sqlConnection;

        public SqlConnection SqlConnectionObj
        {
            get { return sqlConnection; }
            set { sqlConnection = value; }
        }

        public SqlDbConnection(System.Data.SqlClient.SqlConnection sqlConnection)
        {
            this.sqlConnection = sqlConnection;
        }

        public object ExecuteScalar(object sqlCommand)
        {
            // An argument that is not a SqlCommand gives null instead of an exception.
            if (sqlCommand is System.Data.SqlClient.SqlCommand)
            {
                System.Data.SqlClient.SqlCommand sqlCmd = sqlCommand as System.Data.SqlClient.SqlCommand;
                sqlCmd.Connection = sqlConnection;

                if (sqlCmd.Connection.State == System.Data.ConnectionState.Closed)
                {
                    sqlCmd.Connection.Open();
                }
                object result = sqlCmd.ExecuteScalar();
                // Close runs whether or not this call opened the connection, so a caller that
                // opened it beforehand finds it closed afterwards.
                sqlCmd.Connection.Close();
                return result;
            }

            return null;
        }

        public void OpenConnection()
        {
            // Does nothing when no connection was supplied.
            if (this.sqlConnection != null)
            {
                this.sqlConnection.Open();
            }
        }

        public void CloseConnection()
        {
            if (this.sqlConnection != null)
            {
                this.sqlConnection.Close();
            }
        }

        public IScripting Scripter { get; set; }

        /// <summary>
        /// count is a percentage of the source table's rows, not a number of rows.
        /// </summary>
        public object[] GetTopDbObjects(ForeignKeyGenerator fkGenerator, System.Data.SqlClient.SqlConnection connection, int count)
        {
            string strCommand = string.Format("SELECT count(*) as C1 from {0}", fkGenerator.TableGenerator.TableName);
            int totalCount = 0;

            // The connection is opened if needed and left open when the method returns.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
            }

            System.Data.SqlClient.SqlCommand cmd0 = new SqlCommand(strCommand, connection);
            using (SqlDataReader dr0 = cmd0.ExecuteReader())
            {
                if (dr0.Read())
                {
                    totalCount = dr0.GetInt32(0);
                }
                dr0.Close();
            }

            // Example: count 25 with totalCount 1000 gives 25 / 100 * 1000 = 250 rows. The cast
            // truncates, so 10 percent of 5 rows (0.5) gives 0 and no sampling query runs.
            int countForGeneration = (int) ((double) count / 100 * totalCount);

            List<object> resultElements = new List<object>();
            if (countForGeneration > 0)
            {
                // ORDER BY NEWID() makes SQL Server return a different random selection on each
                // call.
                string strCmdTop = string.Format("SELECT TOP {0} {1} FROM {2} ORDER BY NEWID()", countForGeneration, fkGenerator.TableGenerator.ColumnName, fkGenerator.TableGenerator.TableName);
                System.Data.SqlClient.SqlCommand cmdRes = new SqlCommand(strCmdTop, connection);
                using (SqlDataReader dr = cmdRes.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Only the first column is read, and values are kept as the reader returns
                        // them, DBNull included.
                        resultElements.Add(dr[0]);
                    }
                    dr.Close();
                }
            }

            return resultElements.ToArray();
        }
    }

}
