/*
 * Parses an expression by recursive descent. The constructor tokenizes the whole text up front,
 * and Parse walks the token list with a shared cursor, m_pos, through one method per precedence
 * level, from Or down to Primary. Each level calls the next tighter one for its operands, so OR
 * binds loosest and literals, names and unary operators bind tightest. Done gives each finished
 * node the exact source slice from its first token to the last token consumed, which is why each
 * method records m_pos before it parses anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.Common.Scripting;

namespace SelsaRen.Common.Dependency
{
    /// <summary>
    /// Reads a T-SQL (or formula) expression into an ExpressionNode tree; parentheses leave no node of their own.
    /// </summary>
    internal class ExpressionParser
    {
        /// <summary>
        /// Includes the !=, !&lt; and !&gt; forms. Comparison takes only one comparator, so a = b =
        /// c leaves the second = unread and Parse reports it.
        /// </summary>
        private static readonly string[] s_comparators = { "=", "<>", "!=", ">", ">=", "<", "<=", "!<", "!>" };

        private readonly string m_text;
        private readonly List<SqlToken> m_tokens;
        /// <summary>
        /// Index of the next unread token; only m_pos++ changes it, so it never moves backward.
        /// </summary>
        private int m_pos;

        private ExpressionParser(string text)
        {
            m_text = text;
            try
            {
                m_tokens = SqlLexer.Tokenize(text);
            }
            catch (FormatException e)
            {
                // Lexer format errors reach callers as ParsingException with the same message.
                throw new ParsingException(e.Message);
            }
        }

        public static ExpressionNode Parse(string text)
        {
            // A null text goes to the lexer as an empty string.
            var parser = new ExpressionParser(text ?? string.Empty);
            if (parser.m_tokens.Count == 0)
                throw new ParsingException("The expression is empty");
            ExpressionNode root = parser.Or();
            // Leftover tokens mean the text was more than one expression; for 'a)', parsing stops
            // after a and the stray ')' is reported.
            if (parser.m_pos < parser.m_tokens.Count)
                throw new ParsingException(string.Format("Unexpected '{0}' in {1}", parser.m_tokens[parser.m_pos], text));
            return root;
        }

        private SqlToken Peek(int ahead = 0)
        {
            // Returns null past the end, and callers test for null instead of indexing out of
            // range.
            return m_pos + ahead < m_tokens.Count ? m_tokens[m_pos + ahead] : null;
        }

        private bool Accept(string word)
        {
            // Consumes the token only when it matches, so callers can try alternatives one after
            // another.
            if (Peek() != null && Peek().Is(word))
            {
                m_pos++;
                return true;
            }
            return false;
        }

        private void Expect(string word)
        {
            if (!Accept(word))
                throw new ParsingException(string.Format("'{0}' expected in {1}", word, m_text));
        }

        private SqlToken Next()
        {
            SqlToken token = Peek();
            if (token == null)
                throw new ParsingException(string.Format("Unexpected end of {0}", m_text));
            m_pos++;
            return token;
        }

        private T Done<T>(T node, int first) where T : ExpressionNode
        {
            // The slice runs from the start of token first to the end of the last consumed token
            // and keeps the original spacing. For tokens a, + and b at positions 0, 2 and 4, the
            // slice is 'a + b'.
            node.Expression = m_text.Substring(m_tokens[first].Start, m_tokens[m_pos - 1].End - m_tokens[first].Start);
            return node;
        }

        private ExpressionNode Or()
        {
            int first = m_pos;
            ExpressionNode left = And();
            while (Accept("OR"))
                left = Done(new OperatorNode("OR", left, And()), first);
            return left;
        }

        private ExpressionNode And()
        {
            int first = m_pos;
            ExpressionNode left = Not();
            while (Accept("AND"))
                left = Done(new OperatorNode("AND", left, Not()), first);
            return left;
        }

        private ExpressionNode Not()
        {
            int first = m_pos;
            if (Accept("NOT"))
                return Done(new OperatorNode("NOT", Not()), first);
            return Comparison();
        }

        private ExpressionNode Comparison()
        {
            int first = m_pos;
            ExpressionNode left = Additive();
            SqlToken token = Peek();
            // At end of input, a lone operand is the whole result.
            if (token == null)
                return left;
            if (token.Kind == SqlTokenKind.Symbol && s_comparators.Contains(token.Text))
            {
                m_pos++;
                return Done(new OperatorNode(token.Text, left, Additive()), first);
            }
            if (Accept("IS"))
            {
                // IS [NOT] NULL becomes a one-child node whose operator text holds the whole test.
                string op = Accept("NOT") ? "IS NOT NULL" : "IS NULL";
                Expect("NULL");
                return Done(new OperatorNode(op, left), first);
            }
            // A NOT here may only precede LIKE, BETWEEN or IN, as in a NOT LIKE b. Something like
            // a NOT b throws.
            bool not = Accept("NOT");
            ExpressionNode result;
            if (Accept("LIKE"))
            {
                result = new OperatorNode("LIKE", left, Additive());
                // An ESCAPE pattern becomes a third child after the operand and the pattern.
                if (Accept("ESCAPE"))
                    result.Childs.Add(Additive());
            }
            else if (Accept("BETWEEN"))
            {
                // BETWEEN is stored as BETWEEN(left >= from, left <= to), and both halves share
                // the same left node. Each half's text starts at its bound, so x BETWEEN 1 AND 5
                // gives halves with the texts '1' and '5'.
                int low = m_pos;
                ExpressionNode from = Additive();
                var lowNode = Done(new OperatorNode(">=", left, from), low);
                // Bounds are parsed with Additive, so this AND is read as the separator and not as
                // a logical AND.
                Expect("AND");
                int high = m_pos;
                ExpressionNode to = Additive();
                result = new OperatorNode("BETWEEN", lowNode, Done(new OperatorNode("<=", left, to), high));
            }
            else if (Accept("IN"))
            {
                result = new OperatorNode("IN", left);
                Expect("(");
                do
                {
                    // Each list item is a full expression; the left operand is the first child and
                    // the items follow it in order.
                    result.Childs.Add(Or());
                } while (Accept(","));
                Expect(")");
            }
            else if (not)
            {
                throw new ParsingException(string.Format("Unexpected NOT in {0}", m_text));
            }
            else
            {
                return left;
            }
            // With NOT, the LIKE, BETWEEN or IN node and its NOT wrapper both get the same span,
            // which includes the NOT keyword.
            Done(result, first);
            return not ? Done(new OperatorNode("NOT", result), first) : result;
        }

        private ExpressionNode Additive()
        {
            int first = m_pos;
            ExpressionNode left = Multiplicative();
            // Bitwise &, | and ^ share this level with + and -, and all of them associate left: a
            // - b & c is (a - b) & c.
            while (Peek() != null && (Peek().Is("+") || Peek().Is("-") || Peek().Is("&") || Peek().Is("|") || Peek().Is("^")))
            {
                string op = Next().Text;
                left = Done(new OperatorNode(op, left, Multiplicative()), first);
            }
            return left;
        }

        private ExpressionNode Multiplicative()
        {
            int first = m_pos;
            ExpressionNode left = Unary();
            // These operators bind tighter than the additive ones: a + b * c is a + (b * c).
            while (Peek() != null && (Peek().Is("*") || Peek().Is("/") || Peek().Is("%")))
            {
                string op = Next().Text;
                left = Done(new OperatorNode(op, left, Unary()), first);
            }
            return left;
        }

        private ExpressionNode Unary()
        {
            int first = m_pos;
            if (Accept("-"))
            {
                // A minus directly before a number folds into a negative constant, so - 5 gives
                // the constant "-5". Before anything else, the minus becomes a unary node.
                if (Peek() != null && Peek().Kind == SqlTokenKind.Number)
                    return Done(new ConstantNode("-" + Next().Text), first);
                return Done(new OperatorNode("-", Unary()), first);
            }
            if (Accept("+"))
                return Unary();
            if (Accept("~"))
                return Done(new OperatorNode("~", Unary()), first);
            return Primary();
        }

        private ExpressionNode Primary()
        {
            int first = m_pos;
            SqlToken token = Next();
            switch (token.Kind)
            {
                case SqlTokenKind.Number:
                    return Done(new ConstantNode(token.Text), first);
                case SqlTokenKind.String:
                    // Characters before the first quote are dropped, so a token N'abc' becomes the
                    // constant 'abc' with its quotes.
                    return Done(new ConstantNode(token.Text.Substring(token.Text.IndexOf('\''))), first);
                case SqlTokenKind.Symbol:
                    // An opening parenthesis is the only symbol that can start a primary. The
                    // inner node is returned as is with its inner text, while enclosing nodes'
                    // spans still cover the parentheses.
                    if (token.Text != "(")
                        throw new ParsingException(string.Format("Unexpected '{0}' in {1}", token, m_text));
                    ExpressionNode inner = Or();
                    Expect(")");
                    return inner;
            }
            if (token.Is("NULL"))
                return Done(new ConstantNode("NULL"), first);
            var parts = new List<SqlToken> { token };
            // A dot is joined only when a name follows it, so db.dbo.t collects three parts, while
            // a trailing dot in t. is left unread.
            while (Peek() != null && Peek().Is(".") && Peek(1) != null && Peek(1).IsName)
            {
                m_pos++;
                parts.Add(Next());
            }
            // For dbo.t the owner is 'dbo'; for a bare t it is null.
            string owner = parts.Count > 1 ? string.Join(".", parts.Take(parts.Count - 1).Select(p => p.Text)) : null;
            SqlToken last = parts[parts.Count - 1];
            if (!Accept("("))
                return Done(new IdentifierNode(owner, last.Text), first);

            string name = last.Name;
            string upper = name.ToUpperInvariant();
            // Only unqualified CAST and CONVERT keep their bare uppercase name. Every other
            // function gets its uppercased name in brackets, so len gives [LEN].
            bool special = owner == null && (upper == "CAST" || upper == "CONVERT");
            var function = new FunctionNode(owner ?? string.Empty, name, special ? upper : "[" + upper + "]");
            if (!Accept(")"))
            {
                do
                {
                    function.Childs.Add(Or());
                    // For CAST(x AS int), Primary reads the type as one more child. A sized type
                    // such as varchar(10) therefore parses as a function node.
                    if (upper == "CAST" && Accept("AS"))
                        function.Childs.Add(Primary());
                } while (Accept(","));
                Expect(")");
            }
            return Done(function, first);
        }
    }
}
