/*
 * A query-based generator for graph edge columns. When source values are filled, it builds its
 * query from a chosen node table, selecting that table's $node_id. The Query setter is blocked, so
 * SourceTableName is the only input. GetAvailableNodeTables lists the node tables that can be
 * chosen, and each fetched value is handed back as a string.
 */
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Exceptions;
using SelsaRen.DataGenerator.Generators.DataSource;
using System;
using System.Collections.Generic;

namespace SelsaRen.DataGenerator.Generators.GraphTable
{
    [Serializable]
    public class EdgeColumnGenerator : BaseQueryGenerator<string>
    {
        private string m_sourceTableName;
        public string SourceTableName
        {
            get => m_sourceTableName;
            set
            {
                if (m_sourceTableName != value)
                {
                    m_sourceTableName = value;
                    RaisePropertyChanged("SourceTableName");
                }
            }
        }

        public override string Query
        {
            // The query is always rebuilt from SourceTableName in FillSrcValues, so any value set
            // here would be replaced.
            set { throw new InvalidOperationException("You can't overwrite Query value for EdgeColumnGenerator"); }
        }

        private List<string> m_availableNodeTables = new List<string>();

        protected override void FillSrcValues()
        {
            // A table must be chosen before values are filled; an empty name stops generation with
            // a DataGeneratorException.
            if (string.IsNullOrEmpty(m_sourceTableName))
            {
                throw new DataGeneratorException("SourceTableName is empty");
            }

            // The name is put into the SQL text exactly as given, so it must already be in a form
            // the server accepts, such as a qualified name from GetAvailableNodeTables.
            query = $"select $node_id from {m_sourceTableName}";

            base.FillSrcValues();
        }

        /// <summary>
        /// With a scripting object, the cached list is rebuilt from its SQL Server 2017 node
        /// tables. Without one, the last list is returned, and that list is the same instance each
        /// time.
        /// </summary>
        public List<string> GetAvailableNodeTables(IScripting scripting = null)
        {
            if(scripting != null)
            {
                m_availableNodeTables.Clear();
                foreach (var tbl in scripting.Tables)
                {
                    var sql2017Table = tbl as Sql2017Table;
                    if (sql2017Table != null && sql2017Table.IsNode)
                        m_availableNodeTables.Add(sql2017Table.QualifiedName);
                }
            }
            return m_availableNodeTables;
        }

        public override string ToString()
        {
            return "Edge";
        }

        protected override string GetValue(object item)
        {
            // Database nulls become defaultValue. Other items go through Parsing.Do with no
            // column, so they are cast straight to string without any truncation.
            return (item == DBNull.Value) ? defaultValue : Parsing.Do<string>(null, item);
        }

    }

}
