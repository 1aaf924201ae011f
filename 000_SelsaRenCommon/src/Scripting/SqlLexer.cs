/*
 * Splits T-SQL script text into batches and tokens. SplitBatches cuts the script at lines that
 * hold only GO, with an optional count and semicolon. Tokenize walks one batch character by
 * character, skipping white space and comments, and emits SqlToken records that carry a kind, the
 * raw text and offsets. Closing ends quoted names and strings and reads a doubled closing
 * character as an escaped one. SqlToken.Name strips those quotes again, and Quote adds brackets
 * back.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SelsaRen.Common.Scripting
{
    internal enum SqlTokenKind
    {
        Word,
        QuotedName,
        String,
        Number,
        Symbol
    }

    /// <summary>
    /// One token of a T-SQL text: its kind, its text as written and where it stands.
    /// </summary>
    internal class SqlToken
    {
        public SqlTokenKind Kind;
        public string Text;
        /// <summary>
        /// Start and End are offsets into the tokenized text, with End exclusive, so Text is
        /// text.Substring(Start, End - Start).
        /// </summary>
        public int Start;
        public int End;

        /// <summary>
        /// The name without its brackets or quotes; words as written
        /// </summary>
        public string Name
        {
            get
            {
                if (Kind != SqlTokenKind.QuotedName)
                    return Text;
                // Drops the first and last character, which are the opening quote and the closing
                // quote Closing found; e.g. [a]]b] gives a]b.
                string inner = Text.Substring(1, Text.Length - 2);
                return Text[0] == '[' ? inner.Replace("]]", "]") : inner.Replace("\"\"", "\"");
            }
        }

        public bool Is(string word)
        {
            // Words compare case-insensitively, so Is("select") matches SELECT; symbols must match
            // exactly; quoted names, strings and numbers never match.
            return Kind == SqlTokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase)
                || Kind == SqlTokenKind.Symbol && Text == word;
        }

        public bool IsName
        {
            get { return Kind == SqlTokenKind.Word || Kind == SqlTokenKind.QuotedName; }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Splits T-SQL into GO batches and tokens; comments and white space are dropped.
    /// </summary>
    internal static class SqlLexer
    {
        /// <summary>
        /// Multiline makes ^ and $ match at each line; $ stops before \n, so \r? takes the CR of a
        /// CRLF line.
        /// </summary>
        private static readonly Regex s_go = new Regex(@"^[ \t]*GO(?:[ \t]+\d+)?[ \t]*;?[ \t]*\r?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        private static readonly string[] s_symbols = { "<>", "!=", ">=", "<=", "!<", "!>", "::", "+=", "-=", "*=", "/=" };

        public static IEnumerable<string> SplitBatches(string script)
        {
            int start = 0;
            foreach (Match m in s_go.Matches(script))
            {
                // The GO line is removed, but its line break stays at the head of the next batch;
                // a GO on the first line yields an empty first batch.
                yield return script.Substring(start, m.Index - start);
                start = m.Index + m.Length;
            }
            // The tail after the last GO is always yielded, even if empty, so a script without GO
            // comes back as one batch.
            yield return script.Substring(start);
        }

        public static List<SqlToken> Tokenize(string text)
        {
            var tokens = new List<SqlToken>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int start = i;
                SqlTokenKind kind;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '-' && At(text, i + 1) == '-')
                {
                    // Stops at the line feed without consuming it; the white-space branch skips it
                    // on the next pass.
                    while (i < text.Length && text[i] != '\n')
                        i++;
                    continue;
                }
                if (c == '/' && At(text, i + 1) == '*')
                {
                    int depth = 0;
                    do
                    {
                        if (text[i] == '/' && At(text, i + 1) == '*') { depth++; i += 2; }
                        else if (text[i] == '*' && At(text, i + 1) == '/') { depth--; i += 2; }
                        else i++;
                    } while (depth > 0 && i < text.Length);
                    continue;
                }
                if (c == '[')
                {
                    i = Closing(text, i + 1, ']');
                    kind = SqlTokenKind.QuotedName;
                }
                else if (c == '"')
                {
                    i = Closing(text, i + 1, '"');
                    kind = SqlTokenKind.QuotedName;
                }
                else if (c == '\'' || (c == 'N' || c == 'n') && At(text, i + 1) == '\'')
                {
                    // IndexOf finds the quote at i for '...' or at i+1 for N'...', so the N prefix
                    // stays in the token text.
                    i = Closing(text, text.IndexOf('\'', i) + 1, '\'');
                    kind = SqlTokenKind.String;
                }
                else if (char.IsDigit(c) || c == '.' && char.IsDigit(At(text, i + 1)))
                {
                    if (c == '0' && (At(text, i + 1) == 'x' || At(text, i + 1) == 'X'))
                        i += 2;
                    // A sign is taken only right after e or E, so 1.5e-3 is one token but 1-3
                    // stops at the minus.
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '.'
                        || (text[i] == '+' || text[i] == '-') && (text[i - 1] == 'e' || text[i - 1] == 'E')))
                        i++;
                    kind = SqlTokenKind.Number;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#' || c == '$')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '@' || text[i] == '#' || text[i] == '$'))
                        i++;
                    kind = SqlTokenKind.Word;
                }
                else
                {
                    // Compares two characters at i with each two-character symbol, so >= is one
                    // token; otherwise the single character is the symbol.
                    i += Array.Exists(s_symbols, s => string.CompareOrdinal(text, i, s, 0, 2) == 0) ? 2 : 1;
                    kind = SqlTokenKind.Symbol;
                }
                tokens.Add(new SqlToken { Kind = kind, Text = text.Substring(start, i - start), Start = start, End = i });
            }
            return tokens;
        }

        private static char At(string text, int i)
        {
            // Returns '\0' past the end, so look-ahead tests need no bounds checks.
            return i < text.Length ? text[i] : '\0';
        }

        /// <summary>
        /// The index after the closing character; a doubled closing character stands for itself.
        /// </summary>
        private static int Closing(string text, int i, char close)
        {
            while (i < text.Length)
            {
                // A doubled closing character, like ]] or '', is skipped as a pair: for 'it''s'
                // the result is the index after the final quote.
                if (text[i] == close)
                {
                    if (At(text, i + 1) != close)
                        return i + 1;
                    i++;
                }
                i++;
            }
            // The text ended before the closing character; the exception aborts Tokenize for the
            // whole text.
            throw new FormatException(string.Format("Missing closing {0}", close));
        }

        /// <summary>
        /// Brackets a name the way SQL Server writes it: [name], with ] doubled.
        /// </summary>
        public static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
