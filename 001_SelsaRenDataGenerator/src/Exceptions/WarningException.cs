/*
 * Carries generator diagnostics and errors. DataGeneratorWarning records a code, text, the Table
 * and Column it concerns, and optionally a target column name and a list of item names. IsInfo
 * marks informational entries. The exception types all derive from DataGeneratorException, so
 * callers can catch the base type or a specific case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Exceptions
{
    public class DataGeneratorWarning
    {
        /// <summary>
        /// With this overload and the next one, ErrorItems stays null and TargetColumn is null or
        /// given, so readers must null-check ErrorItems.
        /// </summary>
        public DataGeneratorWarning(int code, string text, Table table, Column column, bool isInfo = false)
        {
            this.Code = code;
            this.Text = text;
            this.Table = table;
            this.Column = column;
            this.IsInfo = isInfo;
        }

        public DataGeneratorWarning(int code, string text, string columnName, Table table, Column column, bool isInfo = false)
        {
            this.Code = code;
            this.Text = text;
            this.TargetColumn = columnName;
            this.Column = column;
            this.Table = table;
            this.IsInfo = isInfo;
        }
        /// <summary>
        /// The single item is wrapped in a new one-element list.
        /// </summary>
        public DataGeneratorWarning(int code, string text, string columnName, string item, Table table, Column column, bool isInfo = false)
        {
            this.Code = code;
            this.Text = text;
            this.TargetColumn = columnName;
            this.ErrorItems = new List<string>();
            this.ErrorItems.Add(item);
            this.Table = table;
            this.Column = column;
            this.IsInfo = isInfo;
        }

        public DataGeneratorWarning(int code, string text, string columnName, string[] items, Table table, Column column, bool isInfo = false)
        {
            this.Code = code;
            this.Text = text;
            this.TargetColumn = columnName;
            // ToList copies the array, so later changes to items do not reach the warning; a null
            // items array throws here.
            this.ErrorItems = items.ToList();
            this.Table = table;
            this.Column = column;
            this.IsInfo = isInfo;
        }

        public DataGeneratorWarning(int code, string text, string columnName, List<string> errorItems, Table table, Column column, bool isInfo = false)
        {
            this.Code = code;
            this.Text = text;
            this.TargetColumn = columnName;
            // The caller's list itself is stored, not a copy, so later changes to it appear in the
            // warning.
            this.ErrorItems = errorItems;
            this.Table = table;
            this.Column = column;
            this.IsInfo = isInfo;
        }

        /// <summary>
        /// A warning about tables (their qualified names in ErrorItems)
        /// </summary>
        public DataGeneratorWarning(int code, string text, string[] tableNames, Table table, Column column = null, bool isInfo = false)
            : this(code, text, null, tableNames, table, column, isInfo)
        {
        }

        public string Text { get; set; }
        public string TargetColumn { get; set; }
        public List<string> ErrorItems { get; set; }
        public int Code { get; set; }
        public Table Table { get; set; }
        public Column Column { get; set; }
        public bool IsInfo { get; set; }
    }


    public class DataGeneratorException : Exception
    {
        public DataGeneratorException(string s) : base(s)
        {
        }
    }

    public class DataGeneratorCircularDependencyException : DataGeneratorException
    {
        public DataGeneratorCircularDependencyException(string s) : base(s)
        {
        }
    }
    
    public class DataGeneratorConversationException : DataGeneratorException
    {
        public DataGeneratorConversationException(string s) : base(s)
        {
        }
    }
}
