using System;
using System.Collections.Generic;

namespace SelsaRen.Common.Dependency
{
    /// <summary>
    /// A node of an expression tree (ServerParser.ScriptTools.GetExpressionTree)
    /// </summary>
    public abstract class ExpressionNode
    {
        protected ExpressionNode(string value)
        {
            Value = value;
            Childs = new List<ExpressionNode>();
        }

        /// <summary>
        /// Operator, constant text, identifier as written ([Age]) or function ([DATEADD])
        /// </summary>
        public string Value { get; set; }

        public List<ExpressionNode> Childs { get; private set; }

        /// <summary>
        /// The source text the node was read from
        /// </summary>
        public string Expression { get; set; }

        public override string ToString()
        {
            return Expression ?? Value;
        }
    }

    /// <summary>
    /// + - * / % comparisons, AND, OR, NOT, LIKE, IS NULL, BETWEEN (two comparisons), IN
    /// </summary>
    public class OperatorNode : ExpressionNode
    {
        public OperatorNode(string value, params ExpressionNode[] operands)
            : base(value)
        {
            Childs.AddRange(operands);
        }
    }

    /// <summary>
    /// A number or a string literal ('abc', quotes kept)
    /// </summary>
    public class ConstantNode : ExpressionNode
    {
        public ConstantNode(string value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// A column or a name: Value as written; for a.b, ObjectName a and Value b
    /// </summary>
    public class IdentifierNode : ExpressionNode
    {
        public IdentifierNode(string objectName, string value)
            : base(value)
        {
            ObjectName = objectName;
        }

        public string ObjectName { get; set; }
    }

    /// <summary>
    /// A function call f(args) or a method call a.f(args): SchemaName a ("" when none), ObjectName f, Value [F]
    /// </summary>
    public class FunctionNode : ExpressionNode
    {
        public FunctionNode(string schemaName, string objectName, string value)
            : base(value)
        {
            SchemaName = schemaName;
            ObjectName = objectName;
        }

        public string SchemaName { get; set; }

        public string ObjectName { get; set; }
    }

    /// <summary>
    /// A parameter of an expression
    /// </summary>
    public class ExpressionParameterNode : ExpressionNode
    {
        public ExpressionParameterNode(string value)
            : base(value)
        {
        }
    }

    public class BaseException : Exception
    {
        public BaseException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    public class InvalidArgumentException : BaseException
    {
        public InvalidArgumentException(string message)
            : base(message)
        {
        }

        public InvalidArgumentException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class ParsingException : BaseException
    {
        public ParsingException()
            : base("The expression cannot be parsed")
        {
        }

        public ParsingException(string message)
            : base(message)
        {
        }
    }

    public class InvalidOperationException : BaseException
    {
        public InvalidOperationException()
            : base("The operation is not supported")
        {
        }

        public InvalidOperationException(string message)
            : base(message)
        {
        }
    }
}
