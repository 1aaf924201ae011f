/*
 * Serves a batch of generated values to a consumer such as SqlBulkCopy as a forward-only
 * IDataReader over column-major arrays, where m_columns[i][row] is column i's value in that row.
 * Read advances the row index and ChangeIdx moves it by any amount. Every getter reads the current
 * row through GetValue, which turns null into DBNull.Value. Schema and nested-reader calls throw
 * NotSupportedException, and closing only sets a flag.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SelsaRen.DataGenerator.OutputGenerators.LiveDB
{
    /// <summary>
    /// A batch of generated rows for SqlBulkCopy: one array of values a column, rowCount rows
    /// </summary>
    public class LiveDBBulkDataReader : IDataReader
    {
        private readonly List<object[]> m_columns;
        private readonly int m_rowCount;
        private readonly string[] m_names;
        /// <summary>
        /// Starts before the first row, so the first Read lands on row 0.
        /// </summary>
        private int m_idx = -1;

        public LiveDBBulkDataReader(List<object[]> columns, int rowCount, string[] columnNames)
        {
            m_columns = columns;
            m_rowCount = rowCount;
            m_names = columnNames;
        }

        /// <summary>
        /// Moves the current row by delta rows
        /// </summary>
        public void ChangeIdx(int delta)
        {
            // There is no bounds check. After a Read, ChangeIdx(-1) makes the next Read return the
            // same row again.
            m_idx += delta;
        }

        public bool Read()
        {
            // Pre-increments. With rowCount 3 it returns true for rows 0, 1 and 2, then false,
            // leaving the index at 3.
            return ++m_idx < m_rowCount;
        }

        public int FieldCount
        {
            get { return m_columns.Count; }
        }

        public object GetValue(int i)
        {
            return m_columns[i][m_idx] ?? DBNull.Value;
        }

        public int GetValues(object[] values)
        {
            // Copies no more values than the caller's array holds. A 2-slot array on a 4-column
            // batch gets columns 0 and 1, and the method returns 2.
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public string GetName(int i)
        {
            return m_names[i];
        }

        public int GetOrdinal(string name)
        {
            // Returns -1 when the name isn't in the list; the match is exact, with no case
            // folding.
            return Array.IndexOf(m_names, name);
        }

        public bool IsDBNull(int i)
        {
            return GetValue(i) == DBNull.Value;
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public Type GetFieldType(int i)
        {
            // Takes the type of the first non-null value down the column, so a column with only
            // nulls reports object.
            for (int row = 0; row < m_rowCount; row++)
                if (m_columns[i][row] != null && m_columns[i][row] != DBNull.Value)
                    return m_columns[i][row].GetType();
            return typeof(object);
        }

        public string GetDataTypeName(int i)
        {
            return GetFieldType(i).Name;
        }

        /// <summary>
        /// These unbox directly, so the stored value must be exactly that type. The Convert-based
        /// getters below accept any convertible value, so an int stored in a bigint column still
        /// reads through GetInt64.
        /// </summary>
        public bool GetBoolean(int i) { return (bool)GetValue(i); }
        public byte GetByte(int i) { return (byte)GetValue(i); }
        public char GetChar(int i) { return (char)GetValue(i); }
        public DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
        public double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
        public float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
        public Guid GetGuid(int i) { return (Guid)GetValue(i); }
        public short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
        public int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
        public long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
        public string GetString(int i) { return Convert.ToString(GetValue(i)); }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            var bytes = (byte[])GetValue(i);
            // A null buffer asks for the value's total length.
            if (buffer == null)
                return bytes.Length;
            // Copies at most length bytes from fieldOffset, never past the end and never fewer
            // than zero. From 10 bytes, offset 8 with length 4 copies 2 and offset 12 copies 0.
            int n = (int)Math.Max(0, Math.Min(length, bytes.Length - fieldOffset));
            Array.Copy(bytes, fieldOffset, buffer, bufferoffset, n);
            return n;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            // Works on the value's string form, where DBNull converts to an empty string.
            string text = GetString(i);
            if (buffer == null)
                return text.Length;
            int n = (int)Math.Max(0, Math.Min(length, text.Length - fieldoffset));
            text.CopyTo((int)fieldoffset, buffer, bufferoffset, n);
            return n;
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }

        public DataTable GetSchemaTable()
        {
            throw new NotSupportedException();
        }

        public bool NextResult()
        {
            // A batch is a single result set.
            return false;
        }

        public int Depth
        {
            get { return 0; }
        }

        public bool IsClosed { get; private set; }

        public int RecordsAffected
        {
            // Returns -1, as readers do for a query that changes no rows.
            get { return -1; }
        }

        public void Close()
        {
            // Only marks the reader closed; Read and the getters keep working on the arrays.
            IsClosed = true;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
