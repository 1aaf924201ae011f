/*
 * Builds tables, alias types, views and triggers from T-SQL script text with a hand-written
 * recursive-descent reader. Read splits the script into batches, tokenizes each one, and calls
 * Statement until the batch's tokens run out. m_batch, m_tokens and m_pos form the cursor that
 * every reading method shares and moves forward. A FormatException raised while reading a
 * statement goes to the error callback, and the reader skips to the next statement keyword.
 * Foreign keys and triggers are only recorded while reading, since the table they point at may
 * come later; Link resolves them after the last batch. Check bodies are likewise normalised only
 * once their table's columns have all been read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SelsaRen.Common.Scripting
{
    /// <summary>
    /// Reads the tables, alias types, views and triggers that a T-SQL script creates.
    /// A statement it cannot read is reported and skipped; the rest still loads.
    /// </summary>
    internal class ScriptReader
    {
        /// <summary>
        /// Words that start a statement. Outside parentheses, SkipStatement stops at any of them,
        /// so a statement with no closing semicolon ends where the next one begins.
        /// </summary>
        private static readonly HashSet<string> s_statements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "CREATE", "ALTER", "DROP", "USE", "SET", "PRINT", "GRANT", "DENY", "REVOKE", "EXEC", "EXECUTE", "INSERT", "DELETE",
            "UPDATE", "IF", "BEGIN", "END", "DECLARE", "SELECT", "WHILE", "RETURN", "RAISERROR", "COMMIT", "ROLLBACK", "TRUNCATE", "MERGE"
        };

        /// <summary>
        /// A type made by CREATE TYPE ... FROM: the system type and arguments it stands for, and
        /// whether it forbids NULL.
        /// </summary>
        private class AliasType
        {
            public string Name;
            public string BaseType;
            public List<string> Args;
            public bool NotNull;
        }

        /// <summary>
        /// A foreign key whose columns are still names; RefColumns null means the referenced
        /// table's primary key.
        /// </summary>
        private class PendingKey
        {
            public SqlForeignKey Key;
            public List<string> Columns;
            public string RefOwner;
            public string RefName;
            public List<string> RefColumns;
        }

        private readonly SqlDatabase m_db;
        private readonly FormatProvider m_formater;
        private readonly Action<string> m_error;
        /// <summary>
        /// Alias types keyed by schema.name, compared case-insensitively; like Tables, they are
        /// kept across Read calls.
        /// </summary>
        private readonly Dictionary<string, AliasType> m_types = new Dictionary<string, AliasType>(StringComparer.OrdinalIgnoreCase);
        private readonly List<PendingKey> m_keys = new List<PendingKey>();
        /// <summary>
        /// Triggers paired with the schema and name of their table, waiting for Link.
        /// </summary>
        private readonly List<Tuple<SqlTrigger, string, string>> m_triggers = new List<Tuple<SqlTrigger, string, string>>();
        /// <summary>
        /// Text of the current batch, which Source and StatementText cut from by token offsets.
        /// </summary>
        private string m_batch;
        private List<SqlToken> m_tokens;
        /// <summary>
        /// Index of the next token to read; every reading method only moves it forward.
        /// </summary>
        private int m_pos;

        public ScriptReader(SqlDatabase db, FormatProvider formater, Action<string> error)
        {
            m_db = db;
            m_formater = formater;
            m_error = error;
            Tables = new List<SqlTable>();
            Views = new List<SqlView>();
        }

        public List<SqlTable> Tables { get; private set; }

        public List<SqlView> Views { get; private set; }

        public void Read(string script)
        {
            foreach (string batch in SqlLexer.SplitBatches(script))
            {
                try
                {
                    // A batch that the lexer rejects is reported as a whole and skipped; the other
                    // batches still load.
                    m_batch = batch;
                    m_tokens = SqlLexer.Tokenize(batch);
                }
                catch (FormatException e)
                {
                    m_error(e.Message);
                    continue;
                }
                m_pos = 0;
                while (m_pos < m_tokens.Count)
                {
                    // Marks where the statement began, for the error text.
                    int start = m_pos;
                    try
                    {
                        Statement();
                    }
                    catch (FormatException e)
                    {
                        m_error(string.Format("{0} (in: {1})", e.Message, StatementText(batch, start)));
                        // Moves at least one token past the start, so the reader always advances
                        // even when a statement fails on its first token.
                        m_pos = Math.Max(m_pos, start + 1);
                        SkipStatement();
                    }
                }
            }
            // Runs once after all batches, so keys and triggers may point at tables created in any
            // batch of this script or of an earlier Read.
            Link();
        }

        private string StatementText(string batch, int start)
        {
            // Quotes up to eight tokens of the failing statement, cut from the batch so the
            // script's own spacing shows.
            int end = Math.Min(m_tokens.Count, start + 8);
            return batch.Substring(m_tokens[start].Start, m_tokens[end - 1].End - m_tokens[start].Start);
        }

        #region Tokens

        private SqlToken Peek(int ahead = 0)
        {
            // Returns null past the end, so lookahead checks need no bounds test.
            return m_pos + ahead < m_tokens.Count ? m_tokens[m_pos + ahead] : null;
        }

        private bool PeekIs(string word, int ahead = 0)
        {
            return Peek(ahead) != null && Peek(ahead).Is(word);
        }

        private bool Accept(string word)
        {
            // Consumes the token only when it matches, so a failed Accept leaves the cursor
            // unchanged.
            if (!PeekIs(word))
                return false;
            m_pos++;
            return true;
        }

        private void Expect(string word)
        {
            // The message names the word found, or the end of the batch when no token is left.
            if (!Accept(word))
                throw new FormatException(string.Format("'{0}' expected where '{1}' stands", word, Peek() == null ? "the end" : Peek().Text));
        }

        private SqlToken Next()
        {
            SqlToken token = Peek();
            if (token == null)
                throw new FormatException("Unexpected end of statement");
            m_pos++;
            return token;
        }

        private string ReadName()
        {
            SqlToken token = Next();
            // Keywords and symbols are rejected here, so a missing name fails the statement.
            if (!token.IsName)
                throw new FormatException(string.Format("A name expected where '{0}' stands", token.Text));
            return token.Name;
        }

        /// <summary>
        /// A one- to four-part name; returns schema (dbo when not given) and name
        /// </summary>
        private string[] ReadObjectName()
        {
            // db..T reads as db, dbo and T, so an empty schema counts as dbo; a four-part a.b.c.d
            // yields c and d, dropping the server and database parts.
            var parts = new List<string> { ReadName() };
            while (Accept("."))
                parts.Add(PeekIs(".") ? "dbo" : ReadName());
            return new[] { parts.Count > 1 ? parts[parts.Count - 2] : "dbo", parts[parts.Count - 1] };
        }

        private List<string> ReadNameList()
        {
            var names = new List<string>();
            Expect("(");
            do
            {
                names.Add(ReadName());
                // Sort directions are read and dropped.
                if (!Accept("ASC"))
                    Accept("DESC");
            } while (Accept(","));
            Expect(")");
            return names;
        }

        /// <summary>
        /// From an opening parenthesis to its closing one; returns the tokens between them
        /// </summary>
        private List<SqlToken> ReadParenthesized()
        {
            Expect("(");
            int start = m_pos;
            int depth = 1;
            // Next throws at the end of the batch, so an unclosed parenthesis fails the statement.
            while (depth > 0)
            {
                SqlToken token = Next();
                if (token.Is("("))
                    depth++;
                else if (token.Is(")"))
                    depth--;
            }
            // Leaves m_pos after the closing parenthesis; the range excludes both parentheses.
            return m_tokens.GetRange(start, m_pos - start - 1);
        }

        /// <summary>
        /// Skips to the next statement of the batch
        /// </summary>
        private void SkipStatement()
        {
            // Depth keeps keywords inside parentheses, such as a nested SELECT, from ending the
            // statement; a stray closing parenthesis cannot push depth below zero.
            int depth = 0;
            while (m_pos < m_tokens.Count)
            {
                SqlToken token = m_tokens[m_pos];
                // A stopping keyword is not consumed, so Read's loop parses it as the next
                // statement; a semicolon is consumed below.
                if (depth == 0 && (token.Is(";") || token.Kind == SqlTokenKind.Word && s_statements.Contains(token.Text)))
                    break;
                if (token.Is("("))
                    depth++;
                else if (token.Is(")"))
                    depth = Math.Max(0, depth - 1);
                m_pos++;
            }
            Accept(";");
        }

        /// <summary>
        /// The script's text from one token to the one before the current
        /// </summary>
        private string Source(int start)
        {
            // Unlike Text, keeps whatever lies between the tokens in the script, spacing included.
            return m_batch.Substring(m_tokens[start].Start, m_tokens[m_pos - 1].End - m_tokens[start].Start);
        }

        private static string Text(List<SqlToken> tokens)
        {
            // Joins token texts with single spaces, for places where the original layout does not
            // matter.
            return string.Join(" ", tokens.Select(t => t.Text));
        }

        #endregion

        #region Statements

        private void Statement()
        {
            SqlToken token = Next();
            // Semicolons and END are consumed as empty statements, so statements inside BEGIN ...
            // END blocks are read one by one.
            if (token.Is(";") || token.Is("END"))
                return;
            if (token.Is("BEGIN"))
            {
                // BEGIN TRAN, BEGIN TRY and the like consume only their keywords, so the block's
                // contents follow as ordinary statements.
                if (!Accept("TRAN") && !Accept("TRANSACTION") && !Accept("TRY"))
                    Accept("CATCH");
                return;
            }
            if (token.Is("USE"))
            {
                string name = ReadName();
                // Only a USE that comes before any table has been read sets the database name.
                if (Tables.Count == 0)
                    m_db.Name = name;
            }
            else if (token.Is("IF"))
            {
                // Skips the IF condition and returns without SkipStatement, so the statement the
                // IF guards, such as a CREATE TABLE, is read as usual.
                SkipCondition();
                return;
            }
            else if (token.Is("CREATE") || token.Is("ALTER") && !PeekIs("TABLE"))
            {
                // Handles CREATE OR ALTER; ALTER followed by anything but TABLE also takes this
                // branch.
                if (Accept("OR"))
                    Expect("ALTER");
                // Procedures, functions, rules and defaults make the reader skip the rest of the
                // batch, since their bodies may hold any statement; other objects fall through to
                // SkipStatement.
                if (Accept("TABLE"))
                    CreateTable();
                else if (Accept("TYPE"))
                    CreateType();
                else if (Accept("VIEW"))
                    CreateView();
                else if (Accept("TRIGGER"))
                    CreateTrigger();
                else if (PeekIs("UNIQUE") || PeekIs("CLUSTERED") || PeekIs("NONCLUSTERED") || PeekIs("INDEX"))
                    CreateIndex();
                else if (PeekIs("PROCEDURE") || PeekIs("PROC") || PeekIs("FUNCTION") || PeekIs("RULE") || PeekIs("DEFAULT"))
                    m_pos = m_tokens.Count;
            }
            else if (token.Is("ALTER"))
            {
                Expect("TABLE");
                AlterTable();
            }
            // Skips whatever the handler left unread, up to and including a closing semicolon.
            SkipStatement();
        }

        private void SkipCondition()
        {
            int depth = 0;
            while (m_pos < m_tokens.Count)
            {
                SqlToken token = m_tokens[m_pos];
                // SELECT never ends the condition here, and the keyword found is left for Read to
                // parse as the guarded statement.
                if (depth == 0 && token.Kind == SqlTokenKind.Word && s_statements.Contains(token.Text) && !token.Is("SELECT"))
                    return;
                if (token.Is("("))
                    depth++;
                else if (token.Is(")"))
                    depth--;
                m_pos++;
            }
        }

        private SqlTable FindTable(string owner, string name)
        {
            // Linear, case-insensitive search among the tables read so far.
            return Tables.FirstOrDefault(t => string.Equals(t.Owner, owner, StringComparison.OrdinalIgnoreCase)
                && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private SqlTable ReadExistingTable()
        {
            string[] name = ReadObjectName();
            SqlTable table = FindTable(name[0], name[1]);
            // ALTER TABLE and CREATE INDEX can only target tables whose CREATE TABLE came earlier.
            if (table == null)
                throw new FormatException(string.Format("Table [{0}].[{1}] is not created in the script", name[0], name[1]));
            return table;
        }

        private void CreateTable()
        {
            string[] name = ReadObjectName();
            // Temporary tables are ignored; Statement's SkipStatement then skips their column
            // list.
            if (name[1].StartsWith("#"))
                return;
            if (FindTable(name[0], name[1]) != null)
                throw new FormatException(string.Format("Table [{0}].[{1}] is created twice", name[0], name[1]));
            // The table joins Tables only after the whole statement has been read, so a statement
            // that fails leaves no half-built table behind.
            var table = new Sql2017Table(m_db, name[0], name[1], m_formater);
            var checks = new List<Tuple<SqlCheckConstraint, List<SqlToken>>>();
            // AS NODE or AS EDGE with no column list goes straight to the options.
            if (!PeekIs("AS"))
            {
                Expect("(");
                do
                {
                    // Allows an empty column list and a trailing comma.
                    if (PeekIs(")"))
                        break;
                    if (PeekIs("CONSTRAINT") || PeekIs("PRIMARY") || PeekIs("UNIQUE") || PeekIs("FOREIGN") || PeekIs("CHECK")
                        || PeekIs("INDEX") || PeekIs("PERIOD"))
                        TableConstraint(table, checks);
                    else
                        Column(table, checks);
                } while (Accept(","));
                Expect(")");
            }
            // ON filegroup or partition scheme(column), the storage clauses, WITH options and AS
            // NODE or AS EDGE may come in any order.
            while (m_pos < m_tokens.Count)
            {
                if (Accept("ON") || Accept("TEXTIMAGE_ON") || Accept("FILESTREAM_ON"))
                {
                    ReadName();
                    if (PeekIs("("))
                        ReadParenthesized();
                }
                else if (Accept("WITH"))
                {
                    List<SqlToken> options = ReadParenthesized();
                    int i = options.FindIndex(t => t.Is("SYSTEM_VERSIONING"));
                    // The options read as SYSTEM_VERSIONING = ON (...), so the value stands two
                    // tokens after the name.
                    table.IsSystemVersioned = i >= 0 && i + 2 < options.Count && options[i + 2].Is("ON");
                }
                else if (Accept("AS"))
                {
                    if (Accept("NODE"))
                        table.IsNode = true;
                    else
                    {
                        Expect("EDGE");
                        table.IsEdge = true;
                    }
                }
                else
                    break;
            }
            Tables.Add(table);
            // Check bodies are normalised only now, when all columns exist, so a table check may
            // name a column declared after it.
            foreach (var check in checks)
                AddCheck(table, check.Item1, check.Item2);
        }

        private void Column(SqlTable table, List<Tuple<SqlCheckConstraint, List<SqlToken>>> checks)
        {
            // Columns are nullable unless an option or the key rules below say otherwise.
            var column = new Sql2016Column { Parent = table, Name = ReadName(), IsNullable = true };
            if (Accept("AS"))
            {
                int start = m_pos;
                int depth = 0;
                // A computed expression runs, at depth 0, until the comma or parenthesis ending
                // the column or a keyword that starts a column option.
                while (depth > 0 || !(PeekIs(",") || PeekIs(")") || PeekIs("PERSISTED") || PeekIs("CONSTRAINT") || PeekIs("NOT")
                    || PeekIs("NULL") || PeekIs("PRIMARY") || PeekIs("UNIQUE")))
                {
                    SqlToken token = Next();
                    depth += token.Is("(") ? 1 : token.Is(")") ? -1 : 0;
                }
                // A computed column gets sql_variant's type members, and ComputedText keeps the
                // expression's source text.
                NativeTypes.Apply(column, "sql_variant", new List<string>());
                column.IsComputed = true;
                column.ComputedText = Source(start);
            }
            else
            {
                ColumnType(column);
            }
            table.Columns.Add(column);
            ColumnOptions(table, column, checks);
            // Identity and primary key columns become NOT NULL, whatever order their options came
            // in.
            if (column.IsIdentity || column.InPrimaryKey)
                column.IsNullable = false;
        }

        private void ColumnType(SqlColumn column)
        {
            // An unqualified type name reads with the schema dbo.
            string[] type = ReadObjectName();
            var args = new List<string>();
            List<SqlToken> argTokens = null;
            if (PeekIs("("))
            {
                argTokens = ReadParenthesized();
                // Keeps the argument texts without the commas: (10, 2) gives 10 and 2.
                args = argTokens.Where(t => !t.Is(",")).Select(t => t.Text).ToList();
            }
            // A known system name counts as system only under dbo or sys, so a type with a system
            // name in another schema is looked up as an alias type.
            bool system = NativeTypes.IsSystemType(type[1]) && (type[0].Equals("dbo", StringComparison.OrdinalIgnoreCase)
                || type[0].Equals("sys", StringComparison.OrdinalIgnoreCase));
            AliasType alias;
            if (!system && m_types.TryGetValue(type[0] + "." + type[1], out alias))
            {
                // An alias type resolves to its base system type and arguments; its NOT NULL gives
                // the column's starting nullability, which later NULL or NOT NULL options still
                // override.
                NativeTypes.Apply(column, alias.BaseType, alias.Args);
                column.UnqualifiedUserTypeName = alias.Name;
                column.IsNullable = !alias.NotNull;
            }
            else if (system)
            {
                bool xml = type[1].Equals("xml", StringComparison.OrdinalIgnoreCase);
                // xml arguments name a schema collection rather than numbers, so Apply gets none
                // and TypeStatement is rebuilt from their text.
                NativeTypes.Apply(column, type[1], xml ? new List<string>() : args);
                if (xml && argTokens != null)
                    column.TypeStatement = "[xml](" + Text(argTokens) + ")";
                column.UnqualifiedUserTypeName = type[1].ToLowerInvariant();
            }
            else
            {
                throw new FormatException(string.Format("Unknown type [{0}].[{1}] of column [{2}]", type[0], type[1], column.Name));
            }
        }

        private void ColumnOptions(SqlTable table, SqlColumn column, List<Tuple<SqlCheckConstraint, List<SqlToken>>> checks)
        {
            // A CONSTRAINT name applies to the next option only; it is cleared after every other
            // option.
            string constraint = null;
            // Reads options until the comma or closing parenthesis that ends the column.
            while (m_pos < m_tokens.Count && !PeekIs(",") && !PeekIs(")"))
            {
                if (Accept("CONSTRAINT"))
                {
                    constraint = ReadName();
                    continue;
                }
                if (Accept("COLLATE"))
                    ReadName();
                else if (Accept("NULL"))
                    column.IsNullable = true;
                else if (Accept("NOT"))
                {
                    if (Accept("FOR"))
                        Expect("REPLICATION");
                    else
                    {
                        Expect("NULL");
                        column.IsNullable = false;
                    }
                }
                else if (Accept("IDENTITY"))
                {
                    column.IsIdentity = true;
                    // Without arguments, the seed and the increment are both 1.
                    column.IdentSeed = column.IdentIncr = 1m;
                    if (PeekIs("("))
                    {
                        List<string> values = ReadParenthesized().Select(t => t.Text).ToList();
                        // Joining without spaces lets a sign rejoin its number whether or not it
                        // was its own token: IDENTITY(100, -1) gives seed 100 and increment -1.
                        string joined = string.Join("", values);
                        string[] seedIncr = joined.Split(',');
                        column.IdentSeed = decimal.Parse(seedIncr[0], CultureInfo.InvariantCulture);
                        column.IdentIncr = decimal.Parse(seedIncr[1], CultureInfo.InvariantCulture);
                    }
                }
                else if (Accept("GENERATED"))
                {
                    Expect("ALWAYS");
                    Expect("AS");
                    // Next consumes ROW; START gives GeneratedAlwaysType 1 and END gives 2.
                    Next();
                    bool start = Accept("START");
                    if (!start)
                        Expect("END");
                    ((Sql2016Column)column).GeneratedAlwaysType = start ? 1 : 2;
                    column.IsNullable = false;
                }
                else if (Accept("MASKED") || Accept("ENCRYPTED"))
                {
                    Expect("WITH");
                    // Masking and encryption settings are read and dropped.
                    ReadParenthesized();
                }
                else if (Accept("DEFAULT"))
                {
                    column.DefaultValue = ReadDefault();
                }
                else if (Accept("PRIMARY"))
                {
                    Expect("KEY");
                    column.InPrimaryKey = true;
                    SkipIndexOptions();
                }
                else if (Accept("UNIQUE"))
                {
                    column.InUniqueKey = true;
                    SkipIndexOptions();
                }
                else if (Accept("CHECK"))
                {
                    // The check is kept with its tokens; its body is normalised once the table is
                    // complete.
                    checks.Add(ReadCheck(constraint, table, column));
                }
                else if (PeekIs("FOREIGN") || PeekIs("REFERENCES"))
                {
                    if (Accept("FOREIGN"))
                        Expect("KEY");
                    // A column-level key has this column as its only column.
                    ReadReferences(table, constraint, new List<string> { column.Name });
                }
                else if (Accept("INDEX"))
                {
                    ReadName();
                    SkipIndexOptions();
                }
                else if (!(Accept("ROWGUIDCOL") || Accept("SPARSE") || Accept("FILESTREAM") || Accept("PERSISTED") || Accept("HIDDEN")))
                {
                    // Peek is not null here, because the loop condition checked that a token is
                    // left.
                    throw new FormatException(string.Format("Unexpected '{0}' in column [{1}]", Peek().Text, column.Name));
                }
                constraint = null;
            }
        }

        private string ReadDefault()
        {
            int start = m_pos;
            int depth = 0;
            // Keeps reading while inside parentheses, while a parenthesis or dot follows, or after
            // a sign read as its own token: DEFAULT (0) reads (0), DEFAULT getdate() reads getdate
            // and then (), and DEFAULT -1 reads - and then 1.
            do
            {
                SqlToken token = Next();
                depth += token.Is("(") ? 1 : token.Is(")") ? -1 : 0;
            } while (depth > 0 || PeekIs("(") || PeekIs(".") || m_tokens[m_pos - 1].Is("-") || m_tokens[m_pos - 1].Is("+"));
            string value = Source(start);
            // WITH VALUES belongs to the default and is consumed with it.
            if (Accept("WITH"))
                Expect("VALUES");
            return value;
        }

        private void SkipIndexOptions()
        {
            // Skips CLUSTERED, NONCLUSTERED, WITH (...) and ON filegroup[(column)] in any order
            // until none of them applies.
            while (true)
            {
                if (Accept("CLUSTERED") || Accept("NONCLUSTERED"))
                    continue;
                if (Accept("WITH"))
                    ReadParenthesized();
                else if (PeekIs("ON") && !PeekIs("DELETE", 1) && !PeekIs("UPDATE", 1))
                {
                    // Reached only when the ON is not followed by DELETE or UPDATE, which are a
                    // foreign key's actions rather than a filegroup.
                    m_pos++;
                    ReadName();
                    if (PeekIs("("))
                        ReadParenthesized();
                }
                else
                    return;
            }
        }

        private Tuple<SqlCheckConstraint, List<SqlToken>> ReadCheck(string name, SqlTable table, SqlColumn column)
        {
            if (Accept("NOT"))
            {
                Expect("FOR");
                Expect("REPLICATION");
            }
            // Unnamed checks are called CK_ plus the table name and then the column name, or for a
            // table check one more than the number of checks already on the table.
            var check = new SqlCheckConstraint
            {
                Name = name ?? string.Format("CK_{0}_{1}", table.Name, column != null ? column.Name : (table.Checks.Count + 1).ToString(CultureInfo.InvariantCulture)),
                ColumnName = column?.Name
            };
            // Returns the tokens inside the CHECK parentheses, not yet normalised.
            return Tuple.Create(check, ReadParenthesized());
        }

        private void AddCheck(SqlTable table, SqlCheckConstraint check, List<SqlToken> tokens)
        {
            string text = Text(tokens);
            try
            {
                string columnName;
                // Normalise needs the table's columns, so this runs only after the table's columns
                // are all read.
                check.Body = CheckBody.Normalise(text, table, out columnName);
                // A column-level check keeps its column; a table check takes the single column its
                // body reads, if there is one.
                check.ColumnName = check.ColumnName ?? columnName;
            }
            catch (Exception)
            {
                // Any exception from Normalise leaves the space-joined tokens in one pair of
                // parentheses as the body, and the check is still added.
                check.Body = "(" + text + ")";
            }
            table.Checks.Add(check);
        }

        private void ReadReferences(SqlTable table, string name, List<string> columns)
        {
            Expect("REFERENCES");
            string[] refName = ReadObjectName();
            // Unnamed keys are called FK_ plus the table name and the referenced table's name;
            // with no column list, the key references the primary key, resolved in Link.
            var key = new PendingKey
            {
                Key = new SqlForeignKey { Name = name ?? string.Format("FK_{0}_{1}", table.Name, refName[1]), Table = table },
                Columns = columns,
                RefOwner = refName[0],
                RefName = refName[1],
                RefColumns = PeekIs("(") ? ReadNameList() : null
            };
            // Each ON DELETE or ON UPDATE action is read and dropped; SET consumes one more word,
            // such as NULL or DEFAULT.
            while (Accept("ON"))
            {
                if (!Accept("DELETE"))
                    Expect("UPDATE");
                if (Accept("NO"))
                    Expect("ACTION");
                else if (Accept("SET"))
                    Next();
                else
                    Expect("CASCADE");
            }
            if (Accept("NOT"))
            {
                Expect("FOR");
                Expect("REPLICATION");
            }
            // Resolved only in Link, because the referenced table may be created later in the
            // script.
            m_keys.Add(key);
        }

        private void TableConstraint(SqlTable table, List<Tuple<SqlCheckConstraint, List<SqlToken>>> checks)
        {
            string name = Accept("CONSTRAINT") ? ReadName() : null;
            if (Accept("PRIMARY") || Accept("UNIQUE"))
            {
                // The token just consumed tells which of the two words matched.
                bool primary = m_tokens[m_pos - 1].Is("PRIMARY");
                if (primary)
                    Expect("KEY");
                // Options may come before the column list, such as CLUSTERED, and after it, such
                // as WITH or ON.
                SkipIndexOptions();
                foreach (string columnName in ReadNameList())
                {
                    // An unknown column throws, failing the whole statement.
                    SqlColumn column = FindColumn(table, columnName);
                    if (primary)
                    {
                        column.InPrimaryKey = true;
                        column.IsNullable = false;
                    }
                    else
                        column.InUniqueKey = true;
                }
                SkipIndexOptions();
            }
            else if (Accept("FOREIGN"))
            {
                Expect("KEY");
                ReadReferences(table, name, ReadNameList());
            }
            else if (Accept("CHECK"))
            {
                checks.Add(ReadCheck(name, table, null));
            }
            else if (Accept("DEFAULT"))
            {
                string value = ReadDefault();
                Expect("FOR");
                // DEFAULT value FOR column: the value is stored on the named column.
                FindColumn(table, ReadName()).DefaultValue = value;
            }
            else if (Accept("INDEX"))
            {
                ReadName();
                // Only a UNIQUE index marks its columns; other inline indexes are read and
                // dropped.
                bool unique = Accept("UNIQUE");
                SkipIndexOptions();
                List<string> columns = ReadNameList();
                if (unique)
                    columns.ForEach(c => FindColumn(table, c).InUniqueKey = true);
                SkipIndexOptions();
            }
            else
            {
                // Anything else must be PERIOD FOR SYSTEM_TIME (start, end), whose column names
                // are read and dropped; a CONSTRAINT name followed by any other word fails here.
                Expect("PERIOD");
                Expect("FOR");
                Expect("SYSTEM_TIME");
                ReadNameList();
            }
        }

        private static SqlColumn FindColumn(SqlTable table, string name)
        {
            SqlColumn column = table.FindColumn(name);
            if (column == null)
                throw new FormatException(string.Format("Column [{0}] is not in table {1}", name, table.QualifiedName));
            return column;
        }

        private void AlterTable()
        {
            SqlTable table = ReadExistingTable();
            // Accepts WITH CHECK or WITH NOCHECK before ADD.
            if (Accept("WITH") && !Accept("CHECK"))
                Expect("NOCHECK");
            // Only ADD is read; other ALTER TABLE forms return here, and Statement skips the rest
            // of them.
            if (!Accept("ADD"))
                return;
            var checks = new List<Tuple<SqlCheckConstraint, List<SqlToken>>>();
            do
            {
                // Unlike CREATE TABLE, a bare DEFAULT also starts a constraint here.
                if (PeekIs("CONSTRAINT") || PeekIs("PRIMARY") || PeekIs("UNIQUE") || PeekIs("FOREIGN") || PeekIs("CHECK")
                    || PeekIs("DEFAULT") || PeekIs("INDEX") || PeekIs("PERIOD"))
                    TableConstraint(table, checks);
                else
                    Column(table, checks);
            } while (Accept(","));
            // Checks are normalised after all additions, so a check can name a column added in the
            // same statement.
            foreach (var check in checks)
                AddCheck(table, check.Item1, check.Item2);
        }

        private void CreateType()
        {
            string[] name = ReadObjectName();
            // Only alias types made with FROM are kept; other forms of CREATE TYPE make the reader
            // skip the rest of the batch.
            if (!Accept("FROM"))
            {
                m_pos = m_tokens.Count;
                return;
            }
            // A throwaway column lets Apply run on the base type now, so bad arguments such as a
            // non-numeric length fail the CREATE TYPE instead of each column that uses it.
            var probe = new SqlColumn();
            string[] baseType = ReadObjectName();
            var alias = new AliasType { Name = name[1], BaseType = baseType[1], Args = new List<string>() };
            if (PeekIs("("))
                alias.Args = ReadParenthesized().Where(t => !t.Is(",")).Select(t => t.Text).ToList();
            // The base must be a system type, so an alias of an alias is rejected.
            if (!NativeTypes.IsSystemType(alias.BaseType))
                throw new FormatException(string.Format("Unknown base type {0} of type [{1}].[{2}]", alias.BaseType, name[0], name[1]));
            NativeTypes.Apply(probe, alias.BaseType, alias.Args);
            // NOT NULL marks the alias; NULL on its own is accepted and changes nothing.
            if (Accept("NOT"))
                alias.NotNull = true;
            Accept("NULL");
            // Keyed by schema.name, the way ColumnType looks it up; a second definition replaces
            // the first.
            m_types[name[0] + "." + name[1]] = alias;
        }

        private void CreateView()
        {
            string[] name = ReadObjectName();
            // Only the view's schema and name are kept; its body, the rest of the batch, is
            // skipped.
            Views.Add(new SqlView { Owner = name[0], Name = name[1] });
            m_pos = m_tokens.Count;
        }

        private void CreateTrigger()
        {
            string[] name = ReadObjectName();
            Expect("ON");
            // Database and server triggers are skipped together with the rest of the batch.
            if (Accept("DATABASE") || Accept("ALL"))
            {
                m_pos = m_tokens.Count;
                return;
            }
            string[] tableName = ReadObjectName();
            var trigger = new SqlTrigger { Owner = name[0], Name = name[1] };
            // Trigger options are skipped up to the FOR, AFTER or INSTEAD that follows them.
            if (Accept("WITH"))
                while (!PeekIs("FOR") && !PeekIs("AFTER") && !PeekIs("INSTEAD"))
                    Next();
            if (Accept("INSTEAD"))
                Expect("OF");
            else if (!Accept("FOR"))
                Expect("AFTER");
            // Each pass consumes one event word, tried in the order INSERT, UPDATE, DELETE, so a
            // list in any order is read; UPDATE is consumed but not recorded.
            do
            {
                trigger.IsInsert |= Accept("INSERT");
                Accept("UPDATE");
                trigger.IsDelete |= Accept("DELETE");
            } while (Accept(","));
            // The table is resolved in Link; the trigger's body is skipped with the rest of the
            // batch.
            m_triggers.Add(Tuple.Create(trigger, tableName[0], tableName[1]));
            m_pos = m_tokens.Count;
        }

        private void CreateIndex()
        {
            // Only a UNIQUE index marks its key columns; INCLUDE, WHERE and the options after the
            // column list are left for Statement's SkipStatement.
            bool unique = Accept("UNIQUE");
            if (!Accept("CLUSTERED"))
                Accept("NONCLUSTERED");
            Expect("INDEX");
            ReadName();
            Expect("ON");
            SqlTable table = ReadExistingTable();
            List<string> columns = ReadNameList();
            if (unique)
                columns.ForEach(c => FindColumn(table, c).InUniqueKey = true);
        }

        #endregion

        /// <summary>
        /// Joins foreign keys to the tables they reference and triggers to their tables
        /// </summary>
        private void Link()
        {
            foreach (PendingKey pending in m_keys)
            {
                SqlForeignKey key = pending.Key;
                key.RefTable = FindTable(pending.RefOwner, pending.RefName);
                try
                {
                    if (key.RefTable == null)
                        throw new FormatException(string.Format("Foreign key [{0}] references [{1}].[{2}], which the script does not create",
                            key.Name, pending.RefOwner, pending.RefName));
                    // FindColumn throws FormatException for a column that does not exist, which
                    // drops this key.
                    key.FKColumns.AddRange(pending.Columns.Select(c => FindColumn(key.Table, c)));
                    // With no column list, the referenced columns are the referenced table's
                    // primary key columns, in table order.
                    if (pending.RefColumns != null)
                        key.RefColumns.AddRange(pending.RefColumns.Select(c => FindColumn(key.RefTable, c)));
                    else
                        key.RefColumns.AddRange(key.RefTable.Columns.Where(c => c.InPrimaryKey));
                    // A count mismatch, such as two key columns against a one-column primary key,
                    // rejects the key.
                    if (key.RefColumns.Count != key.FKColumns.Count)
                        throw new FormatException(string.Format("Foreign key [{0}] has {1} columns and references {2}",
                            key.Name, key.FKColumns.Count, key.RefColumns.Count));
                }
                catch (FormatException e)
                {
                    // A rejected key is reported and added to neither table, and the remaining
                    // keys still load.
                    m_error(e.Message);
                    continue;
                }
                // Each accepted key is recorded on both ends: in the owning table's ForeignKeys
                // and in the referenced table's References.
                key.Table.ForeignKeys.Add(key);
                key.RefTable.References.Add(new SqlReference(key));
            }
            foreach (var pending in m_triggers)
            {
                SqlTable table = FindTable(pending.Item2, pending.Item3);
                if (table == null)
                {
                    // A trigger whose table is not among Tables is reported and dropped.
                    m_error(string.Format("Trigger {0} is on [{1}].[{2}], which the script does not create", pending.Item1.QualifiedName, pending.Item2, pending.Item3));
                    continue;
                }
                pending.Item1.Table = table;
                table.Triggers.Add(pending.Item1);
            }
            // Cleared so that a later Read does not attach the same keys and triggers again.
            m_keys.Clear();
            m_triggers.Clear();
        }
    }
}
