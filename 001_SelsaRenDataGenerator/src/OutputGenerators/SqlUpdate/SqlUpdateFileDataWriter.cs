/*
 * Writes one SQL UPDATE statement per row to a file, taking the key values for each WHERE clause
 * from a DbDataReader that advances one record per row. The constructor marks which columns are
 * key columns, so they stay out of SET, and maps each id name to a field position in the reader.
 * WriteNextRow opens the file in append mode on first use, builds SET from the non-key columns and
 * WHERE from the reader's current record, then counts the row. Rows and reader records are paired
 * in order, and the call throws once the reader runs out.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using SelsaRen.DataGenerator.Properties;
using SelsaRen.DataGenerator.OutputGenerators.Sql;
using SelsaRen.DataGenerator.OutputGenerators.LiveDB;
using System.Collections.Generic;
using System.Data.Common;

namespace SelsaRen.DataGenerator.OutputGenerators.SqlUpdate
{
    public class SqlUpdateFileDataWriter : SqlFileDataWriter
	{
        /// <summary>
        /// True where a column name is one of the id names; those columns are left out of SET.
        /// </summary>
        private bool[] m_isId;

        private string[] IdNames { get; set; }
        private DbDataReader IDs { get; set; }
        /// <summary>
        /// Reader field positions in IdNames order, one for each id name that finds a match.
        /// </summary>
        private List<int> m_nameToIdx = new List<int>();

        public SqlUpdateFileDataWriter(string fileName, string schema, string tableName, string[] columnNames, string[] idNames, DbDataReader ids) : base(fileName, schema, tableName, columnNames)
        {
            IdNames = idNames;
            IDs = ids;
            m_isId = new bool[columnNames.Length];

            for(int i = 0; i < columnNames.Length; i++)
            {
                // Exact, case-sensitive match, unlike the case-insensitive field matching below.
                m_isId[i] = IdNames.Contains(columnNames[i]);
            }

            for (int j = 0; j < IdNames.Length; j++)
            {
                for (int i = 0; i < IDs.FieldCount; i++)
                {
                    // An id name starting with "$" matches any field whose name begins with it, so
                    // "$id" matches "$id1"; otherwise names match ignoring case. The first
                    // matching field wins.
                    if (((IdNames[j].StartsWith("$") && IDs.GetName(i).StartsWith(IdNames[j])) 
                        || (string.Compare(IdNames[j], IDs.GetName(i), StringComparison.InvariantCultureIgnoreCase)) == 0))
                    {
                        m_nameToIdx.Add(i);
                        break;
                    }
                }
            }
        }


        public override void WriteNextRow(object[] row)
		{
			if(streamWriter == null)
			{
				// Append mode, so lines are added to an existing file.
				streamWriter = new StreamWriter(this.FileName, true);
			}

			if(string.IsNullOrEmpty(TableName) || this.ColumnNames.Length == 0)
			{
                throw new NullReferenceException(Resources.NULL_NAMES);
			}

            // Extra trailing values are dropped: a 5-value row for 4 columns keeps its first 4.
            if (row.Length != ColumnNames.Length)
            {
                object[] tmp = row;
                row = new object[ColumnNames.Length];
                for(int i = 0; i < ColumnNames.Length; i++)
                {
                    row[i] = tmp[i];
                }
            }

			var writer = streamWriter;

			var sql = string.Format("UPDATE {0}", "[" + Schema + "].[" + TableName + "]");
			sql += " SET ";
			
			var rowStrings = new StringBuilder();
			bool isNext = false;
			for(int i = 0; i < ColumnNames.Length; i++)
			{
                if (!m_isId[i])
                {
                    if (isNext)
                    {
                        rowStrings.Append(",");
                    }
                    rowStrings.Append(string.Format("[{0}] = ", ColumnNames[i]));
                    var item = row[i];
                    // Values are formatted by SqlFormatStrings using DateFormat.
                    rowStrings.Append(SqlFormatStrings.FormatFieldValue(item, DateFormat));
                    isNext = true;
                }
            }

            sql += rowStrings.ToString();

			var whereSql = string.Format(" WHERE (");
            object id = null;
            // Each row consumes the next reader record.
            if (IDs.Read())
            {
                for (int i = 0; i < IdNames.Length; i++)
                {
                    whereSql += string.Format("{0} = ", IdNames[i]);
                    id = null;
                    // Without mapped positions, the value is looked up by name with brackets
                    // stripped, so "[Id]" becomes "Id"; otherwise the mapped position is used.
                    if (m_nameToIdx.Count == 0)
                    {
                        var name = IdNames[i].Replace("[", string.Empty).Replace("]", string.Empty);
                        id = IDs[name];
                    }
                    else
                    {
                        id = IDs[m_nameToIdx[i]];
                    }
                    whereSql += SqlFormatStrings.FormatFieldValue(id, DateFormat);
                    if (i != (IdNames.Length - 1))
                    {
                        whereSql += " AND ";
                    }
                }

            }
            else
            {
                // Thrown before anything is written for this row.
                throw new Exception("Not enougfh data in reader to generate values in SqlUpdateFileDataWriter");
            }

			whereSql += ")\n";
			
			writer.WriteLine(sql + whereSql);
			RowsWritten++;
		}
	}
}
