/*
 * Turns a check constraint's text into a fixed written form and reports which column it reads.
 * Normalise has ExpressionParser build a tree, then Write and WriteNode walk it recursively.
 * WriteNode renders one node from its children, and Write wraps that text in parentheses only when
 * Rank says the node binds more loosely than its place needs. Names that match a column of the
 * table are written as that column's own name through SqlLexer.Quote and added to a set shared by
 * the whole walk; the set decides the reported column. Numbers gain parentheses, and date-part
 * abbreviations are spelled out in full.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.Common.Dependency;

namespace SelsaRen.Common.Scripting
{
    /// <summary>
    /// Writes a check constraint's expression the way SQL Server keeps it: ([Age]&gt;=(18) AND [Age]&lt;=(65))
    /// </summary>
    internal static class CheckBody
    {
        /// <summary>
        /// Maps each date-part abbreviation to its full name case-insensitively, so dd and DD both
        /// write as day; only identifiers that are not columns of the table are looked up here.
        /// </summary>
        private static readonly Dictionary<string, string> s_dateParts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "year", "year" }, { "yy", "year" }, { "yyyy", "year" }, { "quarter", "quarter" }, { "qq", "quarter" }, { "q", "quarter" },
            { "month", "month" }, { "mm", "month" }, { "m", "month" }, { "dayofyear", "dayofyear" }, { "dy", "dayofyear" }, { "y", "dayofyear" },
            { "day", "day" }, { "dd", "day" }, { "d", "day" }, { "week", "week" }, { "wk", "week" }, { "ww", "week" },
            { "weekday", "weekday" }, { "dw", "weekday" }, { "hour", "hour" }, { "hh", "hour" }, { "minute", "minute" }, { "mi", "minute" },
            { "n", "minute" }, { "second", "second" }, { "ss", "second" }, { "s", "second" }, { "millisecond", "millisecond" }, { "ms", "millisecond" }
        };

        /// <summary>
        /// The canonical body, and the one column it reads (null when it reads none or several)
        /// </summary>
        public static string Normalise(string expression, SqlTable table, out string columnName)
        {
            ExpressionNode root = ExpressionParser.Parse(expression);
            var columns = new HashSet<string>();
            // The whole body gets one outer pair of parentheses; outer rank 0 keeps Write from
            // adding another at the root.
            string body = "(" + Write(root, table, columns, 0) + ")";
            // The set holds the table's own column names, so a column read twice counts once; a
            // body reading two columns, or only constants, reports null.
            columnName = columns.Count == 1 ? columns.First() : null;
            return body;
        }

        /// <summary>
        /// Higher numbers bind tighter. Leaves such as constants, names and function calls rank 9,
        /// above any outer rank Write is asked for, so they are never wrapped. A sign or bitwise
        /// operator with one child is unary and ranks 8, like ~.
        /// </summary>
        private static int Rank(ExpressionNode node)
        {
            if (!(node is OperatorNode))
                return 9;
            switch (node.Value)
            {
                case "OR": return 1;
                case "AND": return 2;
                case "NOT": return 3;
                case "+": case "-": case "&": case "|": case "^": return node.Childs.Count == 1 ? 8 : 5;
                case "*": case "/": case "%": return 6;
                case "~": return 8;
                case "BETWEEN": return 2;
                // IN with two or more values ranks 1, like OR, because WriteNode writes it as an
                // OR chain; with a single value it is one equality, rank 4 like the other
                // comparisons.
                case "IN": return node.Childs.Count > 2 ? 1 : 4;
                default: return 4;
            }
        }

        private static string Write(ExpressionNode node, SqlTable table, HashSet<string> columns, int outer)
        {
            string text = WriteNode(node, table, columns);
            // Example: a+b under * (outer 6) has rank 5, so it becomes (a+b); a*b under + (outer
            // 5) has rank 6 and stays bare.
            return Rank(node) < outer ? "(" + text + ")" : text;
        }

        private static string WriteNode(ExpressionNode node, SqlTable table, HashSet<string> columns)
        {
            List<ExpressionNode> c = node.Childs;
            int rank = Rank(node);
            if (node is ConstantNode)
                return node.Value.StartsWith("'") || node.Value == "NULL" ? node.Value : "(" + node.Value + ")";
            if (node is IdentifierNode id)
            {
                if (id.ObjectName != null)
                    return id.ObjectName + "." + id.Value;
                // Strips one delimiter from each end of a bracketed or double-quoted name before
                // the column lookup.
                string name = id.Value.StartsWith("[") || id.Value.StartsWith("\"") ? id.Value.Substring(1, id.Value.Length - 2) : id.Value;
                SqlColumn column = table.FindColumn(name);
                if (column != null)
                {
                    columns.Add(column.Name);
                    return SqlLexer.Quote(column.Name);
                }
                string part;
                // Not a column: a date-part abbreviation is spelled out, and anything else is kept
                // as written.
                return s_dateParts.TryGetValue(id.Value, out part) ? part : id.Value;
            }
            if (node is FunctionNode f)
            {
                // A schema-qualified function keeps its spelling; an unqualified one has its name
                // lower-cased, so GETDATE becomes getdate.
                string prefix = f.SchemaName.Length > 0 ? f.SchemaName + "." + f.ObjectName : f.ObjectName.ToLowerInvariant();
                if (f.Value == "CAST" && c.Count == 2)
                    return prefix + "(" + Write(c[0], table, columns, 0) + " AS " + Write(c[1], table, columns, 0) + ")";
                // Arguments are joined by a comma with no space, each at outer rank 0 so none is
                // wrapped.
                return prefix + "(" + string.Join(",", c.Select(a => Write(a, table, columns, 0))) + ")";
            }
            switch (node.Value)
            {
                case "AND":
                case "OR":
                case "LIKE":
                    // The right operand gets rank+1, so a chain stays flat on its left but not on
                    // its right: (a AND b) AND c writes a AND b AND c, while a AND (b AND c) keeps
                    // its parentheses. A third child is written as the ESCAPE operand.
                    return Write(c[0], table, columns, rank) + " " + node.Value + " " + Write(c[1], table, columns, rank + 1)
                        + (c.Count > 2 ? " ESCAPE " + Write(c[2], table, columns, rank + 1) : "");
                case "NOT":
                    return "NOT " + Write(c[0], table, columns, rank);
                case "IS NULL":
                case "IS NOT NULL":
                    return Write(c[0], table, columns, rank + 1) + " " + node.Value;
                case "BETWEEN":
                    // Joins the first two children with AND at outer rank 3, so comparisons (rank
                    // 4) stay bare; Rank gives BETWEEN the rank of AND.
                    return Write(c[0], table, columns, 3) + " AND " + Write(c[1], table, columns, 3);
                case "IN":
                    // With children x, 1 and 2 this writes x=(1) OR x=(2): the tested value is
                    // written again for each item, so its columns are added to the set each time.
                    return string.Join(" OR ", c.Skip(1).Select(v => Write(c[0], table, columns, 5) + "=" + Write(v, table, columns, 5)));
            }
            if (c.Count == 1)
                return node.Value + Write(c[0], table, columns, rank);
            // Binary operators are written without spaces; the right side's rank+1 keeps a-(b-c)
            // wrapped, while (a-b)-c writes a-b-c.
            return Write(c[0], table, columns, rank) + node.Value + Write(c[1], table, columns, rank + 1);
        }
    }
}
