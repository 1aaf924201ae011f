/*
 * Orders tables so that each table comes after the tables it depends on. The constructor builds an
 * adjacency matrix with an edge from a table to each other table that it depends on in one of two
 * ways. Either one of its columns takes values from that table through a table or foreign key
 * generator, or its row count is a percentage of that table. Sort then repeatedly takes a vertex
 * with no outgoing edges, appends its table and compacts the matrix. It throws a circular
 * dependency exception when no such vertex remains.
 */
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Exceptions;

namespace SelsaRen.DataGenerator.Helpers
{
    class TopologicalSorter
    {
        /// <summary>
        /// Maps each live matrix position to the table's index in tables. It starts as 0, 1, 2 and
        /// so on, and shifts left as vertices are deleted.
        /// </summary>
        private int[] vertices; // list of vertex indices

        private int[,] graphMatrix;// adjacency matrix
        private int vertexCount; // current number of vertices
        private List<Table> resultArr = new List<Table>();// sorted vertices
        private List<Table> tables = null;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="_tables">tables to sort</param>
        public TopologicalSorter(List<Table> _tables)
        {
            // Copies the list so the indices held in vertices keep pointing at the same tables.
            tables = new List<Table>(_tables);
            int maxVertCount = tables.Count;
            vertices = new int[maxVertCount];
            graphMatrix = new int[maxVertCount, maxVertCount];
            vertexCount = 0;
            for (int i = 0; i < maxVertCount; i++)
                for (int j = 0; j < maxVertCount; j++)
                    graphMatrix[i, j] = 0;

            int idx = 0;
            foreach (Table table in tables)
            {
                vertices[vertexCount++] = idx++;
            }

            int index = 0;
            foreach (Table table in tables)
            {
                // iterate table columns
                foreach (Column column in table.Generator.Columns)
                {
                    string tableName = null;
                    if (column.Generator is ITableGenerator tableGen)
                    {
                        tableName = tableGen.TableName;
                    }
                    else if (column.Generator is ForeignKeyGenerator primaryKeyGenerator)
                    {
                        tableName = (primaryKeyGenerator.TableGenerator as ITableGenerator)?.TableName;
                    }

                    if(tableName != null)
                    {

                        int tableId = 0;
                        foreach (Table t in tables)
                        {
                            // Tables are matched by the qualified name "Owner.Name". Only the
                            // first other table that matches gets the edge, and a match with the
                            // table itself is passed over.
                            string qualifiedTableName = string.Format("{0}.{1}", t.BaseTable.Owner, t.BaseTable.Name);
                            if (qualifiedTableName.CompareTo(tableName) == 0 && index != tableId)
                            {
                                graphMatrix[index, tableId] = 1;
                                break;
                            }
                            tableId++;
                        }
                    }
                }

                // iterate dependent tables
                if (table.Generator.GenerationCountType == DbTableGenerator.TableGenerationCountType.GENERATE_BY_PERCENT)
                {
                    DbTableGenerator refTableGen = table.Generator.CountRefTable;
                    // The reference table is found by the identity of its generator, not by name.
                    Table refTable = tables.FirstOrDefault(v => v.Generator == refTableGen);
                    int refTableIdx = -1;
                    if (refTable != null)
                    {
                        refTableIdx = tables.IndexOf(refTable);
                    }

                    if (refTableIdx >= 0)
                    {
                        if (index != refTableIdx)
                            graphMatrix[index, refTableIdx] = 1;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Sort graph topologically
        /// </summary>
        /// <returns>tables list in topological sort</returns>
        public List<Table> Sort()
        {
            // Example: if A references B, row A holds an edge to B, so B is taken first and then
            // A. Each pass removes one vertex, so the loop runs once per table unless a cycle
            // stops it. A second call returns the same list without sorting again.
            while (vertexCount > 0)
            {
                // Phase 1. Find vertex without successors
                int currVertex = findNoSuccessorsVertex();
                if (currVertex == -1)         // No such vertex
                {
                    Log.d("Graph has a cycles", LogLevel.Error);
                    throw new DataGeneratorCircularDependencyException("Graph has a cycles");
                }
                else                        // A vertex has been found
                {
                    resultArr.Add(tables[vertices[currVertex]]);//append vertex to the result
                    deleteVertex(currVertex); // delete vertex
                }
            }// end while
            return resultArr;

        }

        // ------------------------------------------------------------
        // Phase 1 methods

        // Find a vertex with no successors
        // Returns a vertex's index or -1 (if nothing found)
        private int findNoSuccessorsVertex()
        {
            // Scans only the first vertexCount rows and columns, the live part of the matrix after
            // deletions, and returns the first row that contains no 1.
            for (int vert = 0; vert < vertexCount; vert++)
            {
                bool hasSuccessors = false;
                for (int col = 0; col < vertexCount; col++)
                {
                    if (graphMatrix[vert, col] > 0)
                    {
                        hasSuccessors = true;
                        break;
                    }

                }
                if (!hasSuccessors)      // found a vertex
                {
                    return vert;
                }

            }
            return -1;
        }

        // Delete a vertex
        // Parameter delIdx is an index of vertex to be deleted
        private void deleteVertex(int delIdx)
        {
            // Deleting the last vertex needs no shifting, because decrementing vertexCount alone
            // drops its row and column from the live area.
            if (delIdx != vertexCount - 1)           // vertex to be deleted (delIdx) is not the last one
            {
                // delete from vertices
                for (int span = delIdx; span < vertexCount - 1; span++)
                {
                    vertices[span] = vertices[span + 1];
                }

                // delete row from adjacency matrix
                for (int row = 0; row < vertexCount - 1; row++)
                {
                    for (int col = 0; col < vertexCount - 1; col++)
                    {
                        // The block above and left of delIdx stays in place. Cells at or past
                        // delIdx take the value one row and/or one column further on, which
                        // removes row and column delIdx in place.
                        if (row < delIdx && col < delIdx)
                            continue;

                        if (row >= delIdx && col >= delIdx)
                            graphMatrix[row, col] = graphMatrix[row + 1, col + 1];
                        else if (row >= delIdx)
                            graphMatrix[row, col] = graphMatrix[row + 1, col];
                        else
                            graphMatrix[row, col] = graphMatrix[row, col + 1];
                    }
                }

            }
            vertexCount--;
        }
    }
}
