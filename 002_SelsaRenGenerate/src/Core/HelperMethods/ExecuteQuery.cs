/*
 * Runs SQL text and database backups over a SqlConnection supplied by the caller, opening the
 * connection for each command and closing it afterwards.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using SelsaRen.Common.Logging;
using SelsaRen.DataGenerator;

namespace SelsaRen.Generate.Core.HelperMethods
{
    internal class ExecuteQuery
    {
        public void ExecuteNonQuery(SqlConnection sqlConnection, string query)
        {
            try
            {
                // The connection is opened here and closed in finally, so it comes back closed
                // even when the command fails. Errors are logged and then rethrown to the caller.
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = query;
                sqlCommand.ExecuteNonQuery();
            }
            catch(Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public void ExecuteBackup(SqlConnection sqlConnection, string bakFileName = null)
        {
            // Uses the connection's database, or master when none is set. The file name defaults
            // to that database name under the configured backup folder, and .bak is always
            // appended. Doubling ] and ' keeps names such as Sales]2 or Q1'Data inside the bracket
            // and string literals.
            string databaseName = sqlConnection.Database;
            if(string.IsNullOrEmpty(databaseName)) databaseName = "master";
            bakFileName = Path.Combine(GlobalOptions.Instance.DatabaseOptions.BackupPath, bakFileName ?? databaseName);

            string q = "BACKUP DATABASE [" + databaseName.Replace("]", "]]") + "] TO DISK = '" + bakFileName.Replace("'", "''") + ".bak' ";
            ExecuteNonQuery(sqlConnection,q);
        }
    }
}
