using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelsaRen.Common.Scripting;

namespace SelsaRen.Common.Dependency
{
    public enum ItemClass
    {
        Table,
        View
    }

    /// <summary>
    /// An object the parser found in a connected database
    /// </summary>
    public class ParsedObject
    {
        public ItemClass ObjectType { get; set; }

        public string SchemaName { get; set; }

        public string ObjectName { get; set; }

        /// <summary>
        /// The table itself, for tables
        /// </summary>
        public SqlTable Table { get; set; }
    }

    public class CreationOrderOptions
    {
        public ParsedObject[] ForObjects { get; set; }

        public ItemClass[] ForObjectsClasses { get; set; }

        public bool ReverseOrder { get; set; }
    }

    public class OrderItem
    {
        public string SchemaName { get; set; }

        public string ObjectName { get; set; }
    }

    /// <summary>
    /// Objects in the order they can be created (or filled) in
    /// </summary>
    public class OrderItemSet : IEnumerable<OrderItem>
    {
        private readonly List<OrderItem> m_items;

        public OrderItemSet(IEnumerable<OrderItem> items)
        {
            m_items = items.ToList();
        }

        public IEnumerator<OrderItem> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public enum IncludingType
    {
        ExternalReferences
    }

    public enum QuoteType
    {
        SquareBrackets
    }

    public enum DelimitingRule
    {
        EnsureComplete
    }

    public class ObjectNameHandlingParameters
    {
        public IncludingType Including { get; set; }

        public QuoteType Delimiter { get; set; }

        public DelimitingRule Rule { get; set; }

        public string ObjectOwnerSchema { get; set; }

        public string ObjectName { get; set; }
    }

    /// <summary>
    /// Finds the dependencies between the objects of connected databases and the order they are created in
    /// </summary>
    public class ServerParser
    {
        private readonly List<IScripting> m_databases = new List<IScripting>();
        private readonly List<ParsedObject> m_parsed = new List<ParsedObject>();

        public void ConnectToDatabases(IScripting[] databases)
        {
            m_databases.AddRange(databases.Where(d => d != null));
        }

        public void DisconnectFromDatabases()
        {
            m_databases.Clear();
            m_parsed.Clear();
        }

        /// <summary>
        /// Collects the tables and views of the connected databases
        /// </summary>
        public void ParseServer(bool includeDependencies)
        {
            m_parsed.Clear();
            foreach (IScripting db in m_databases)
            {
                m_parsed.AddRange(db.Tables.Select(t => new ParsedObject { ObjectType = ItemClass.Table, SchemaName = t.Owner, ObjectName = t.Name, Table = t }));
                m_parsed.AddRange(db.Views.Select(v => new ParsedObject { ObjectType = ItemClass.View, SchemaName = v.Owner, ObjectName = v.Name }));
            }
        }

        public IEnumerable<ParsedObject> GetAllParsedObjects()
        {
            return m_parsed;
        }

        /// <summary>
        /// Referenced tables before the tables that reference them; self-references are ignored,
        /// and the tables of a cycle follow in the order they were given
        /// </summary>
        public OrderItemSet EstablishCreationOrder(CreationOrderOptions options, string databaseName)
        {
            List<ParsedObject> left = options.ForObjects.ToList();
            var order = new List<ParsedObject>();
            while (left.Count > 0)
            {
                Func<ParsedObject, int> unresolved = o => o.Table == null ? 0
                    : o.Table.ForeignKeys.Count(fk => fk.RefTable != o.Table && left.Any(p => p.Table == fk.RefTable));
                ParsedObject next = left.FirstOrDefault(o => unresolved(o) == 0) ?? left.OrderBy(unresolved).First();
                order.Add(next);
                left.Remove(next);
            }
            if (options.ReverseOrder)
                order.Reverse();
            return new OrderItemSet(order.Select(o => new OrderItem { SchemaName = o.SchemaName, ObjectName = o.ObjectName }));
        }

        public static class ScriptTools
        {
            /// <summary>
            /// The expression tree of a T-SQL expression or formula, outer parentheses removed
            /// </summary>
            public static ExpressionNode GetExpressionTree(string expression)
            {
                return ExpressionParser.Parse(expression);
            }

            /// <summary>
            /// Writes the object's own name complete and delimited ([owner].[name]) wherever the script refers to the object
            /// </summary>
            public static string HandleObjectNames(string script, ObjectNameHandlingParameters parameters, bool addWithEncryption)
            {
                string owner = Regex.Escape(parameters.ObjectOwnerSchema);
                string name = Regex.Escape(parameters.ObjectName);
                string pattern = string.Format(@"(?<=\b(?:TABLE|REFERENCES|ON|INTO|FROM|UPDATE|JOIN)\s+)(?:(?:\[{0}\]|{0})\.)?(?:\[{1}\]|{1})(?![\w\[.])", owner, name);
                string complete = SqlLexer.Quote(parameters.ObjectOwnerSchema) + "." + SqlLexer.Quote(parameters.ObjectName);
                return Regex.Replace(script, pattern, complete.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
        }
    }
}
