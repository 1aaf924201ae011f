using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;

namespace SelsaRen.DataGenerator.OutputGenerators.LiveDB
{
    /// <summary>
    /// Bulk-copies rows from an IDataReader into one SQL Server table. The static counters are
    /// shared by every instance and keep a running total of inserted rows across writers and calls
    /// when copying continues after SQL exceptions.
    /// </summary>
    public class LiveDBBulkDataWriter : BaseDataWriter
    {
        public static SqlBulkCopyOptions SQLBulkCopyOptions { get; set; }

        private readonly string m_connectionString;
        private readonly string m_table;
        private readonly int m_batchSize;
        private IDataReader m_dataReader;
        private readonly string[] m_columnName;

        public static int ActualNumberOfInsertedRows { get; set; }
        internal static bool TotalContinueOnSqlException { get; set; }
        internal static int TotalCountToGenerate { get; set; }

        private static FieldInfo _rowsCopied;
        private int m_exceptionCounter = 0;

        public LiveDBBulkDataWriter(string connectionString, string table, IDataReader dataReader, string[] columnName, int batchSize)
		{
			this.m_connectionString = connectionString;
			this.m_table = table;
			this.m_dataReader = dataReader;
			this.m_columnName = columnName;
			this.m_batchSize = batchSize;
		}
        /// <summary>
        /// KeepIdentity is always set. CheckConstraints and FireTriggers are each added only while
        /// the matching Disable option is false, so with both disabled only KeepIdentity remains.
        /// </summary>
        private SqlBulkCopyOptions GetOptions()
        {
            DatabaseOptions dbOptions = GlobalOptions.Instance.DatabaseOptions;
            SqlBulkCopyOptions option = SqlBulkCopyOptions.KeepIdentity;
            if (!dbOptions.DisableCheckConstraints && !dbOptions.DisableInsertTriggers)
            {
                option = SqlBulkCopyOptions.KeepIdentity | SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers;
            }
            else if (!dbOptions.DisableCheckConstraints)
            {
                option = SqlBulkCopyOptions.KeepIdentity | SqlBulkCopyOptions.CheckConstraints;
            }
            else if (!dbOptions.DisableInsertTriggers)
            {
                option = SqlBulkCopyOptions.KeepIdentity | SqlBulkCopyOptions.FireTriggers;
            }
            return option;
        }
        /// <summary>
        /// A non-null newDataReader replaces the current reader; null reuses the previous one.
        /// RowsWritten accumulates across calls because the count at entry is added back at the
        /// end.
        /// </summary>
        public void Write(DataGeneratorProjectSettings settings, EventHandler<DataGeneratorProject.OutputProgressEventArgs> ProgresssListener, IDataReader newDataReader = null )
        {
            if (newDataReader != null)
            {
                m_dataReader = newDataReader;
            }

            ScriptOptions scriptOptions = GlobalOptions.Instance.ScriptOptions;
           
            SQLBulkCopyOptions = GetOptions();

            // RowsWritten is overwritten with per-copy counts during the copy, so the value at
            // entry is saved here and added back after the copy.
            int currentRow = RowsWritten;
            int offset = 0;
            bool isAborted = false;
            using (var writer = new SqlBulkCopy(m_connectionString, SQLBulkCopyOptions))
            {
                writer.DestinationTableName = m_table;


                // Source and destination columns are mapped by the same name, so the reader must
                // expose columns named exactly like the table's.
                foreach (var name in m_columnName)
                {
                    writer.ColumnMappings.Add(new SqlBulkCopyColumnMapping(name, name));
                }

                // Set the notification amount
                writer.NotifyAfter = 1;

				if (settings != null && scriptOptions.BatchSize > 0)
				{
					writer.BatchSize = scriptOptions.BatchSize;
				}

				writer.SqlRowsCopied += (s, e) =>
				{
					// Progress is reported as the difference since the last notification, before
					// RowsWritten is updated; e.g. RowsCopied 5 with RowsWritten 4 reports 1.
					if (ProgresssListener != null && m_table != DataGeneratorProject.OutputProgressEventArgs.CurrentTable)
					{
						ProgresssListener.Invoke(this, new DataGeneratorProject.OutputProgressEventArgs((int)e.RowsCopied - this.RowsWritten, m_table, Actions.Inserting));
					}

					RowsWritten = (int)e.RowsCopied;

                    // Once the shared total plus this copy's rows reaches the target, the copy is
                    // aborted. isAborted lets the retry loop below decide whether to go on.
                    if (TotalContinueOnSqlException && (ActualNumberOfInsertedRows + GetRowsCopied(writer)) >= TotalCountToGenerate)
                    {
                        e.Abort = true;
                        isAborted = true;
                    }
                };

                // These settings override the batch size taken from the script options. A batch
                // size of 1 keeps a failing row from rolling back others. With m_batchSize -1,
                // only SkipRow forces 1; otherwise the earlier value stays.
                if (TotalContinueOnSqlException)
                {
                    writer.BatchSize = 1;
                }
                else if (m_batchSize == -1)
                {
                    Enums.InvalidData actionOnError = Objects.Table.ActionOnError;
                    if (actionOnError != Enums.InvalidData.Off)
                    {
                        if (actionOnError == Enums.InvalidData.SkipRow)
                        {
                            writer.BatchSize = 1;
                        }
                    }
                    
                }
                else
                {
                    writer.BatchSize = m_batchSize;
                }

                // Each pass clears the flag. Only a handled SQL exception or an abort with the
                // target still unreached sets it again to retry WriteToServer on the same reader.
                bool indicator = true;
                while (indicator)
                {
                    indicator = false;
                    try
                    {
                        writer.WriteToServer(m_dataReader);
                        m_dataReader.Dispose();
                    }
                    catch (SqlException ex)
                    {

                        if (TotalContinueOnSqlException)
                        {
                            // The shared total takes the rows copied before the failure minus one,
                            // then offset is reset to 0.
                            offset = -1;
                            int tmp = GetRowsCopied(writer);
                            if ((ActualNumberOfInsertedRows + tmp) < TotalCountToGenerate)
                            {
                                indicator = true;

                                ActualNumberOfInsertedRows += tmp + offset;

                                offset = 0;
                                if (m_dataReader is LiveDBBulkDataReader)
                                {
                                    (m_dataReader as LiveDBBulkDataReader).ChangeIdx(-1);
                                }
                            }
                        }
                        else
                        {
                            if (Objects.Table.ActionOnError == Enums.InvalidData.SkipRow)
                            {
                                // SkipRow retries by calling Write again with the current reader.
                                // m_exceptionCounter is never reset, so one writer instance
                                // retries at most 11 times in its lifetime (counter 0 to 10).
                                if (m_exceptionCounter <= 10)
                                {
                                    m_exceptionCounter++;
                                    Write(settings, ProgresssListener);
                                }
                                
                            }
                            DataGeneratorProject.ExceptionHelper = ex;
                            RowsWritten = 0;
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        if (Objects.Table.ActionOnError == Enums.InvalidData.SkipRow)
                        {
                            if (m_exceptionCounter <= 10)
                            {
                                m_exceptionCounter++;
                                Write(settings, ProgresssListener);
                            }
                        }
                        DataGeneratorProject.ExceptionHelper = ex;
                        // Removes the current batch from the count; the clamp below keeps
                        // RowsWritten from going negative.
                        RowsWritten = RowsWritten - writer.BatchSize;
                    }
                    catch (OperationAbortedException)
                    {
                        // Raised by SqlBulkCopy after the SqlRowsCopied handler sets e.Abort.
                        int tmp = GetRowsCopied(writer) + offset;
                        if ((ActualNumberOfInsertedRows + tmp) < TotalCountToGenerate)
                        {
                            indicator = true;
                            offset = 0;
                            ActualNumberOfInsertedRows += tmp;
                        }
                    }
                    catch (Exception ex)
                    {
                        DataGeneratorProject.ExceptionHelper = ex;
                        RowsWritten = RowsWritten - writer.BatchSize;
                    }

                    if (isAborted)
                    {
                        int tmp = GetRowsCopied(writer) + offset;
                        if ((ActualNumberOfInsertedRows + tmp) < TotalCountToGenerate)
                        {
                            indicator = true;
                            ActualNumberOfInsertedRows += tmp;
                            offset= 0;
                        }
                        else
                        {
                            indicator = false;
                        }
                    }
                }

                // In continue mode the count comes from the copier's internal counter rather than
                // from notifications.
                if (TotalContinueOnSqlException)
                {
                    RowsWritten = GetRowsCopied(writer) + offset;
                }
                if (RowsWritten < 0)
                {
                    RowsWritten = 0;
                }
                writer.Close();

                ActualNumberOfInsertedRows += RowsWritten;
            }

            RowsWritten += currentRow;
        }

        /// <summary>
        /// Reads SqlBulkCopy's private _rowsCopied field through reflection and caches the
        /// FieldInfo statically after the first lookup. If that field does not exist, GetField
        /// returns null and GetValue throws.
        /// </summary>
        private static int GetRowsCopied(SqlBulkCopy bulk)
        {
            if (_rowsCopied == null)
            {
                _rowsCopied = typeof(SqlBulkCopy).GetField("_rowsCopied", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
            }
            return (int)_rowsCopied.GetValue(bulk);
        }

        /// <summary>
        /// Returns the row count from sys.partitions for a name written as "[schema].[table]",
        /// counting the heap or clustered index and in-row data only. Any failure returns -1,
        /// including no matching row, because ExecuteScalar then yields null. Only the first result
        /// row is read.
        /// </summary>
        private int CountDatabaseRows(string tableName)
        {
            string sqlcmd = @"
SELECT
	p.rows
   
FROM
    sys.schemas s 
    LEFT OUTER JOIN 
        sys.tables t 
        ON s.schema_id = t.schema_id AND 
        '[' + s.name + '].[' + t.name + ']' = @tableName
    LEFT OUTER JOIN 
        sys.partitions p 
        ON t.object_id = p.object_id 
    LEFT OUTER JOIN  
        sys.allocation_units a 
        ON p.partition_id = a.container_id 
WHERE
    p.index_id  in(0,1) -- 0 heap table , 1 table with clustered index 
    AND p.rows is not null
    AND a.type = 1  -- row-data only , not LOB ";

            int returnValue = 0;
            using (var conn = new SqlConnection(m_connectionString))
            {
                using (var cmd = new SqlCommand(sqlcmd, conn))
                {
                    cmd.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);
                    try
                    {
                        conn.Open();
                        returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    catch(Exception)
                    {
                        returnValue = -1;
                    }
                }
            }
            return returnValue;
        }
	}
}
