/*
 * Turns the text of a CREATE PROCEDURE into a tree of statement and expression nodes in two
 * stages. First, Tokenize splits the whole text into tokens, each tagged with its line. Then a
 * recursive-descent parser walks those tokens by advancing _position. Each SELECT, INSERT and
 * UPDATE pushes a Scope: its table references are looked up in the database at once, while column
 * references wait in the innermost open scope and are resolved when that scope pops, first against
 * its own tables and then against the enclosing scopes. Variables must be declared, as parameters
 * or with DECLARE, before any use, and the parser rejects text by throwing ParseException with a
 * line number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    /// <summary>
    /// Parses the T-SQL text of a stored procedure into a ProcedureDeclarationStatement. Column
    /// references are resolved against the tables of the statement that holds them, and of the
    /// statements around it; variables are linked to their declarations. Text it does not
    /// understand throws a ParseException naming its line.
    /// </summary>
    internal class Parser
    {
        /// <summary>
        /// IsIdentifier rejects these words, which keeps an optional alias from swallowing the next
        /// clause; for example, in FROM Orders WHERE, WHERE is not taken as an alias. They are
        /// matched after ToUpper, so case does not matter.
        /// </summary>
        private static readonly string[] _keywords = {
            "ALL", "AND", "AS", "ASC", "BEGIN", "BY", "CASE", "CREATE", "CROSS", "DECLARE", "DELETE",
            "DESC", "DISTINCT", "ELSE", "END", "EXEC", "EXECUTE", "EXISTS", "FROM", "FULL", "GROUP",
            "HAVING", "IF", "IN", "INNER", "INSERT", "INTO", "IS", "JOIN", "LEFT", "LIKE", "NOT", "NULL",
            "ON", "OR", "ORDER", "OUT", "OUTER", "OUTPUT", "PERCENT", "PROC", "PROCEDURE", "RETURN",
            "RIGHT", "SELECT", "SET", "THEN", "TOP", "UNION", "UPDATE", "VALUES", "WHEN", "WHERE",
            "WHILE", "WITH" };

        /// <summary>
        /// ParsePredicate checks these in this order. Each two-character operator is a single
        /// token, and Is compares whole tokens, so "&lt;" never matches "&lt;=".
        /// </summary>
        private static readonly string[] _comparisons = { "=", "<>", "!=", "<", ">", "<=", ">=", "LIKE" };

        private DBDatabaseInstance _database;
        private List<Token> _tokens;
        private int _position;
        private Dictionary<string, VariableDeclaration> _variables = new Dictionary<string, VariableDeclaration>(StringComparer.OrdinalIgnoreCase);
        private List<VariableDeclaration> _declarations = new List<VariableDeclaration>();

        /// <summary>
        /// One scope a statement that names tables: its tables, and its column references that
        /// wait until all its tables are known.
        /// </summary>
        private class Scope
        {
            public List<TableReferenceExpression> Tables = new List<TableReferenceExpression>();
            public List<ColumnReferenceExpression> Columns = new List<ColumnReferenceExpression>();
        }
        /// <summary>
        /// The stack of open scopes, innermost last; PopScope searches it from the end outward.
        /// </summary>
        private List<Scope> _scopes = new List<Scope>();

        public Parser(string text, DBDatabaseInstance database)
        {
            _database = database;
            // The whole text is tokenized here, so an unterminated string, name or comment throws
            // from the constructor, before Parse is called.
            _tokens = Tokenize(text);
        }

        /// <summary>
        /// The parameters, then the variables the body declares.
        /// </summary>
        public List<VariableDeclaration> Declarations
        {
            get { return _declarations; }
        }

        #region Tokens

        private static List<Token> Tokenize(string text)
        {
            List<Token> tokens = new List<Token>();
            // Counts newlines so that each token records the line it starts on.
            int line = 1;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int start = i;
                // Newline is tested before general whitespace; otherwise the line count would not
                // advance.
                if (c == '\n') { line++; i++; continue; }
                if (char.IsWhiteSpace(c)) { i++; continue; }
                // A -- comment runs up to the newline, which is left for the next pass so that it
                // is still counted.
                if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    while (i < text.Length && text[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2);
                    if (end < 0) throw new ParseException("Unterminated comment", line);
                    // Newlines inside the comment are added so that later tokens keep their
                    // correct line.
                    line += CountLines(text, i, end);
                    i = end + 2;
                    continue;
                }
                // Captured before scanning, so a string that spans several lines reports the line
                // where it starts.
                int tokenLine = line;
                // A single quote, or N directly followed by a quote, starts a string literal.
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < text.Length && text[i + 1] == '\''))
                {
                    // Moves past the opening quote, which is at start, or one character later
                    // after an N prefix.
                    i = text.IndexOf('\'', start) + 1;
                    while (true)
                    {
                        int end = text.IndexOf('\'', i);
                        if (end < 0) throw new ParseException("Unterminated string", tokenLine);
                        i = end + 1;
                        // A doubled quote is an escaped quote, so scanning goes on; for example,
                        // 'it''s' is one token.
                        if (i < text.Length && text[i] == '\'') { i++; continue; }
                        break;
                    }
                    line += CountLines(text, start, i);
                }
                else if (c == '[' || c == '"')
                {
                    // The token keeps its brackets or double quotes; Unquote strips them later.
                    int end = text.IndexOf(c == '[' ? ']' : '"', i + 1);
                    if (end < 0) throw new ParseException("Unterminated name", tokenLine);
                    i = end + 1;
                }
                else if (char.IsLetterOrDigit(c) || c == '@' || c == '#' || c == '_')
                {
                    // Reads words, numbers, @variables, @@names and #temp names. A dot is taken
                    // only when the token began with a digit, so 12.5 is one token while
                    // dbo.Orders becomes dbo, ".", Orders.
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '@' || text[i] == '#' || text[i] == '_' || text[i] == '$'
                        || (char.IsDigit(c) && text[i] == '.')))
                        i++;
                }
                else if (i + 1 < text.Length && Array.IndexOf(new string[] { "<>", "!=", "<=", ">=" }, text.Substring(i, 2)) >= 0)
                {
                    // Two-character comparisons become one token so that Is("<=") and the other
                    // operators can match them whole.
                    i += 2;
                }
                else
                {
                    // Any other character, such as a parenthesis, comma, dot or =, is a token of
                    // its own.
                    i++;
                }
                // String and quoted-name tokens keep their quotes in Value; ParsePrimary and
                // Unquote remove them.
                tokens.Add(new Token(text.Substring(start, i - start), tokenLine));
            }
            return tokens;
        }

        private static int CountLines(string text, int start, int end)
        {
            int count = 0;
            for (int i = start; i < end; i++)
                if (text[i] == '\n') count++;
            return count;
        }

        /// <summary>
        /// Returns null past the last token, and callers test for that rather than indexing past
        /// the end.
        /// </summary>
        private Token Current
        {
            get { return _position < _tokens.Count ? _tokens[_position] : null; }
        }

        private int Line
        {
            get
            {
                if (_position < _tokens.Count) return _tokens[_position].Line;
                return _tokens.Count > 0 ? _tokens[_tokens.Count - 1].Line : 1;
            }
        }

        /// <summary>
        /// Matches a whole token, ignoring case, so Is("select") matches SELECT but Is("&lt;") does
        /// not match "&lt;=".
        /// </summary>
        private bool Is(string value)
        {
            return Current != null && string.Equals(Current.Value, value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Consumes the token only on a match, which lets optional words such as AS, INTO and OUTER
        /// be skipped in one call.
        /// </summary>
        private bool Accept(string value)
        {
            if (!Is(value)) return false;
            _position++;
            return true;
        }

        private void Expect(string value)
        {
            if (!Accept(value))
                throw new ParseException(string.Format("Expected {0} but found {1}", value, Current == null ? "the end" : Current.Value), Line);
        }

        /// <summary>
        /// Returns the current token and advances. At the end of the tokens it throws instead of
        /// returning null.
        /// </summary>
        private Token Next()
        {
            if (Current == null) throw new ParseException("Unexpected end of procedure", Line);
            return _tokens[_position++];
        }

        private static bool IsKeyword(Token token)
        {
            return Array.IndexOf(_keywords, token.Value.ToUpper()) >= 0;
        }

        private bool IsIdentifier
        {
            get
            {
                if (Current == null || IsKeyword(Current)) return false;
                char c = Current.Value[0];
                return c == '[' || c == '"' || c == '#' || c == '_' || char.IsLetter(c) && !Current.Value.StartsWith("N'", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Strips the first and last character of a bracketed or double-quoted name, so [Order ID]
        /// gives Order ID. Other names come back unchanged.
        /// </summary>
        private static string Unquote(string name)
        {
            if (name.Length > 1 && (name[0] == '[' || name[0] == '"'))
                return name.Substring(1, name.Length - 2);
            return name;
        }

        /// <summary>
        /// A name of one or more dot-separated parts, e.g. dbo.Orders or o.[Order ID].
        /// </summary>
        private List<string> ParseName()
        {
            if (!IsIdentifier)
                throw new ParseException("Expected a name but found " + (Current == null ? "the end" : Current.Value), Line);
            List<string> parts = new List<string>();
            parts.Add(Next().Value);
            while (Is("."))
            {
                _position++;
                // A ".*" ends the name, so o.* gives the parts o and *.
                if (Is("*")) { parts.Add(Next().Value); break; }
                if (!IsIdentifier) throw new ParseException("Expected a name after '.'", Line);
                parts.Add(Next().Value);
            }
            return parts;
        }

        #endregion

        #region Procedure and statements

        /// <summary>
        /// Reads CREATE PROC or PROCEDURE, the name, the parameters, an optional WITH option and
        /// AS, then parses statements until the tokens run out. Only the last part of the name is
        /// kept, so dbo.[GetOrders] gives GetOrders.
        /// </summary>
        public ProcedureDeclarationStatement Parse()
        {
            Expect("CREATE");
            // Either word is accepted; when neither is present, Expect reports PROC as missing.
            if (!Accept("PROCEDURE")) Expect("PROC");
            List<string> name = ParseName();
            ProcedureDeclarationStatement proc = new ProcedureDeclarationStatement(Unquote(name[name.Count - 1]));

            // Parentheses around the parameter list are optional, but if opened they must be
            // closed after the last parameter.
            bool parenthesised = Accept("(");
            // The list ends at the first token that does not start with @, or after a parameter
            // that has no following comma.
            while (Current != null && Current.Value.StartsWith("@"))
            {
                ParameterDeclaration param = new ParameterDeclaration();
                param.Name = Next().Value;
                Accept("AS");
                param.Type = ParseType();
                if (Accept("="))
                {
                    // A default must be a literal such as NULL, a number or a string. A function
                    // call such as GETDATE() is not a LiteralExpression and is rejected.
                    param.DefaultValue = ParsePrimary() as LiteralExpression;
                    if (param.DefaultValue == null) throw new ParseException("Expected a literal default for " + param.Name, Line);
                    param.AddChild(param.DefaultValue);
                }
                // OUTPUT and OUT both mark the parameter as an output parameter.
                param.IsOutput = Accept("OUTPUT") || Accept("OUT");
                // Parameters are registered before the body is parsed, so statements can refer to
                // them.
                Declare(param);
                proc.AddChild(param);
                proc.Variables.Add(param);
                if (!Accept(",")) break;
            }
            if (parenthesised) Expect(")");
            // Only one option name after WITH is read, such as RECOMPILE, and it is discarded.
            if (Accept("WITH"))
                ParseName();
            Expect("AS");
            // The body has no END marker of its own, so every remaining token belongs to it.
            while (Current != null)
                ParseStatement(proc.Statements, proc);
            return proc;
        }

        private void Declare(VariableDeclaration declaration)
        {
            // The indexer assignment lets a redeclared name point to its latest declaration
            // instead of throwing, as Add would.
            _variables[declaration.Name] = declaration;
            _declarations.Add(declaration);
        }

        /// <summary>
        /// Reads a type name with an optional (size) or (size,scale). For example, decimal(18,2)
        /// gives size 18 and scale 2, and nvarchar(max) gives size -1, the value DBColumnType uses
        /// for max.
        /// </summary>
        private DBColumnType ParseType()
        {
            List<string> name = ParseName();
            int size = 0;
            int scale = 0;
            if (Accept("("))
            {
                string value = Next().Value;
                size = string.Equals(value, "max", StringComparison.OrdinalIgnoreCase) ? -1 : ParseInt(value);
                if (Accept(",")) scale = ParseInt(Next().Value);
                Expect(")");
            }
            // GetType drops any size or scale that the type does not keep.
            return DBColumnType.GetType(Unquote(name[name.Count - 1]), size, scale);
        }

        private int ParseInt(string value)
        {
            int result;
            // A bad number throws ParseException with the line, rather than a FormatException.
            if (!int.TryParse(value, out result)) throw new ParseException("Expected a number but found " + value, Line);
            return result;
        }

        /// <summary>
        /// Parses one statement into the list and under the parent; a DECLARE of several
        /// variables gives one declaration each.
        /// </summary>
        private void ParseStatement(List<Statement> statements, Statement parent)
        {
            // Skips any number of empty statements.
            while (Accept(";")) { }
            // Returns quietly when only semicolons were left.
            if (Current == null) return;
            if (Is("DECLARE"))
            {
                _position++;
                // DECLARE @a int, @b int gives two declarations, and each one is added both to the
                // list and under the parent.
                do
                {
                    if (Current == null || !Current.Value.StartsWith("@")) throw new ParseException("Expected a variable name", Line);
                    VariableDeclaration declaration = new VariableDeclaration();
                    declaration.Name = Next().Value;
                    Accept("AS");
                    declaration.Type = ParseType();
                    Declare(declaration);
                    Add(statements, parent, declaration);
                } while (Accept(","));
            }
            else
            {
                Add(statements, parent, ParseSingleStatement());
            }
            Accept(";");
        }

        private static void Add(List<Statement> statements, Statement parent, Statement statement)
        {
            statements.Add(statement);
            // Each statement goes both into the flat list and under its parent node, so the two
            // views of the tree stay in step.
            parent.AddChild(statement);
        }

        private Statement ParseSingleStatement()
        {
            // Holds the line of the statement's first token, so a BEGIN without END is reported
            // where the block began.
            int line = Line;
            if (Accept("BEGIN"))
            {
                CompoundStatement compound = new CompoundStatement();
                // Parses statements until the matching END; a nested BEGIN block consumes its own
                // END.
                while (!Accept("END"))
                {
                    if (Current == null) throw new ParseException("BEGIN without END", line);
                    ParseStatement(compound.Statements, compound);
                }
                return compound;
            }
            if (Accept("IF"))
            {
                ConditionalStatement conditional = new ConditionalStatement();
                conditional.Test = ParseExpression();
                conditional.AddChild(conditional.Test);
                // Each branch is a single statement; more than one needs BEGIN ... END.
                conditional.IfTrue = ParseSingleStatement();
                conditional.AddChild(conditional.IfTrue);
                // Allows a semicolon between the true branch and ELSE.
                Accept(";");
                if (Accept("ELSE"))
                {
                    conditional.IfFalse = ParseSingleStatement();
                    conditional.AddChild(conditional.IfFalse);
                }
                return conditional;
            }
            if (Accept("SET"))
            {
                // SET @var = value is an assignment. Anything else, such as SET NOCOUNT ON, is
                // read as an option of exactly two tokens.
                if (Current != null && Current.Value.StartsWith("@"))
                {
                    AssignmentStatement assignment = new AssignmentStatement();
                    assignment.Target = ParseVariable();
                    assignment.AddChild(assignment.Target);
                    Expect("=");
                    assignment.Source = ParseExpression();
                    assignment.AddChild(assignment.Source);
                    return assignment;
                }
                OptionValueStatement option = new OptionValueStatement();
                option.Option = Next().Value;
                option.Value = Next().Value;
                return option;
            }
            // Uses Is rather than Accept because ParseQuery expects SELECT itself, as it does when
            // it is called for subqueries and INSERT ... SELECT.
            if (Is("SELECT"))
                return ParseQuery();
            if (Accept("INSERT"))
                return ParseInsert();
            if (Accept("UPDATE"))
                return ParseUpdate();
            if (Accept("RETURN"))
            {
                ReturnStatement ret = new ReturnStatement();
                // A following keyword, semicolon or end of text leaves RETURN without a value; for
                // example, RETURN directly before END has no value.
                if (Current != null && !IsKeyword(Current) && !Is(";"))
                {
                    ret.Value = ParseExpression();
                    ret.AddChild(ret.Value);
                }
                return ret;
            }
            throw new ParseException("Unsupported statement starting with " + Current.Value, line);
        }

        private QueryStatement ParseQuery()
        {
            Expect("SELECT");
            QueryStatement query = new QueryStatement();
            // The scope is pushed before the select list, so column references there wait until
            // the FROM tables are known.
            Scope scope = PushScope();
            query.All = Accept("ALL");
            query.Distinct = Accept("DISTINCT");
            if (Accept("TOP"))
            {
                query.Scope = new ScopeLimitDeclaration();
                // TOP (expr) takes a full expression, while TOP 10 takes a single primary.
                query.Scope.Limit = Accept("(") ? ParseExpressionThen(")") : ParsePrimary();
                query.Scope.AddChild(query.Scope.Limit);
                query.Scope.IsPercent = Accept("PERCENT");
                if (Accept("WITH")) { Expect("TIES"); query.WithTies = true; }
                query.AddChild(query.Scope);
            }
            do
            {
                Expression column;
                // A bare * becomes a column reference that is never added to a scope, so its
                // Reference stays null.
                if (Is("*")) { _position++; ColumnReferenceExpression all = new ColumnReferenceExpression(); all.Source = "*"; column = all; }
                else column = ParseExpression();
                query.Columns.Add(column);
                query.AddChild(column);
                // An alias, with or without AS, is read and discarded. Keywords such as FROM are
                // not names, so they are not taken as aliases.
                if (Accept("AS") || IsIdentifier) Next();
            } while (Accept(","));

            if (Accept("FROM"))
            {
                query.Target = ParseTableReference(scope);
                query.AddChild(query.Target);
                while (Is("JOIN") || Is("INNER") || Is("LEFT") || Is("RIGHT") || Is("FULL") || Is(","))
                {
                    JoinClause join = new JoinClause();
                    // A comma between tables is recorded as a join with IsRight set to false, with
                    // no JOIN keyword and usually no ON.
                    if (Accept(",")) { join.IsRight = false; }
                    else
                    {
                        // LEFT clears both flags. RIGHT and FULL clear only IsInner, and INNER or
                        // a bare JOIN leaves both flags at the JoinClause defaults.
                        if (Accept("LEFT")) { join.IsRight = false; join.IsInner = false; }
                        else if (Accept("RIGHT") || Accept("FULL")) join.IsInner = false;
                        else Accept("INNER");
                        // OUTER is optional after any join kind.
                        Accept("OUTER");
                        Expect("JOIN");
                    }
                    join.Table = ParseTableReference(scope);
                    join.AddChild(join.Table);
                    // ON is optional, so a comma join or a join without a condition still parses.
                    if (Accept("ON"))
                    {
                        join.On = ParseExpression();
                        join.AddChild(join.On);
                    }
                    query.Joins.Add(join);
                    query.AddChild(join);
                }
            }
            if (Accept("WHERE"))
            {
                query.Where = ParseExpression();
                query.AddChild(query.Where);
            }
            if (Accept("GROUP"))
            {
                Expect("BY");
                do
                {
                    Expression group = ParseExpression();
                    query.Groups.Add(group);
                    query.AddChild(group);
                } while (Accept(","));
            }
            if (Accept("ORDER"))
            {
                Expect("BY");
                do
                {
                    SortExpression sort = new SortExpression();
                    sort.Expression = ParseExpression();
                    sort.AddChild(sort.Expression);
                    sort.Descending = Accept("DESC");
                    if (!sort.Descending) Accept("ASC");
                    query.Orders.Add(sort);
                    query.AddChild(sort);
                } while (Accept(","));
            }
            // Popping here resolves the columns of the select list, WHERE, GROUP BY and ORDER BY
            // against every table named in FROM and the joins, then against the enclosing scopes.
            PopScope(scope);
            return query;
        }

        private InsertStatement ParseInsert()
        {
            InsertStatement insert = new InsertStatement();
            Scope scope = PushScope();
            // INTO is optional.
            Accept("INTO");
            insert.Target = ParseTableReference(scope);
            insert.AddChild(insert.Target);
            if (Accept("("))
            {
                do
                {
                    // Insert columns are looked up in the target table at once, not deferred, and
                    // only the first part of a dotted name is used. An unknown column, or a column
                    // in an unknown table, throws.
                    string column = Unquote(ParseName()[0]);
                    DBColumn found = FindColumn(insert.Target.Table, column);
                    if (found == null) throw new ParseException(string.Format("Unknown column {0} in {1}", column, insert.Target.Source), Line);
                    insert.Columns.Add(found);
                } while (Accept(","));
                Expect(")");
            }
            // Without VALUES the rest must be a SELECT. It gets its own scope, and because
            // PopScope also searches enclosing scopes, its columns can resolve against the insert
            // target.
            if (Accept("VALUES"))
            {
                Expect("(");
                do
                {
                    Expression value = ParseExpression();
                    insert.Values.Add(value);
                    insert.AddChild(value);
                } while (Accept(","));
                Expect(")");
            }
            else
            {
                insert.Source = ParseQuery();
                insert.AddChild(insert.Source);
            }
            PopScope(scope);
            return insert;
        }

        private UpdateStatement ParseUpdate()
        {
            UpdateStatement update = new UpdateStatement();
            Scope scope = PushScope();
            update.Target = ParseTableReference(scope);
            update.AddChild(update.Target);
            // The target must be a known table, because the SET columns are looked up in it
            // immediately.
            if (update.Target.Table == null)
                throw new ParseException("Unknown table " + update.Target.Source, Line);
            Expect("SET");
            do
            {
                List<string> name = ParseName();
                ColumnAssignmentStatement assignment = new ColumnAssignmentStatement();
                // Only the last part of a qualified name is matched, so o.Status looks for Status
                // in the target table.
                assignment.Column = FindColumn(update.Target.Table, Unquote(name[name.Count - 1]));
                if (assignment.Column == null)
                    throw new ParseException(string.Format("Unknown column {0} in {1}", string.Join(".", name.ToArray()), update.Target.Source), Line);
                Expect("=");
                assignment.Source = ParseExpression();
                assignment.AddChild(assignment.Source);
                update.AddChild(assignment);
            } while (Accept(","));
            if (Accept("FROM"))
            {
                // A FROM table is added to the scope so that WHERE columns can resolve against it;
                // only one table is read here.
                TableReferenceExpression from = ParseTableReference(scope);
                update.AddChild(from);
            }
            if (Accept("WHERE"))
            {
                update.Where = ParseExpression();
                update.AddChild(update.Where);
            }
            PopScope(scope);
            return update;
        }

        /// <summary>
        /// The table is found by the last part of its name only. Owner and database parts stay in
        /// Source but do not affect the lookup, and an unknown table leaves Table null without an
        /// error.
        /// </summary>
        private TableReferenceExpression ParseTableReference(Scope scope)
        {
            List<string> name = ParseName();
            TableReferenceExpression table = new TableReferenceExpression();
            table.Source = string.Join(".", name.ToArray());
            table.Table = FindTable(Unquote(name[name.Count - 1]));
            // An optional alias follows the table: AS name, or any non-keyword name, as in Orders
            // o.
            if (Accept("AS") || IsIdentifier)
                table.Alias = Unquote(Next().Value);
            // Registers the table in the scope, so pending column references can match it by alias
            // or by table name.
            scope.Tables.Add(table);
            return table;
        }

        #endregion

        #region Expressions

        private Expression ParseExpressionThen(string closing)
        {
            Expression expression = ParseExpression();
            Expect(closing);
            return expression;
        }

        /// <summary>
        /// Precedence rises from OR, through AND, comparisons, + and -, and * / %, up to primaries.
        /// Each level loops, so operators of equal precedence group left to right; for example, a -
        /// b - c becomes (a - b) - c.
        /// </summary>
        private Expression ParseExpression()
        {
            Expression left = ParseAnd();
            while (Accept("OR"))
                left = Binary(new LogicalOrExpression(), left, ParseAnd());
            return left;
        }

        private Expression ParseAnd()
        {
            Expression left = ParsePredicate();
            while (Accept("AND"))
                left = Binary(new LogicalAndExpression(), left, ParsePredicate());
            return left;
        }

        /// <summary>
        /// At most one comparison or IS [NOT] NULL follows an additive expression, so a = b = c
        /// stops after a = b.
        /// </summary>
        private Expression ParsePredicate()
        {
            Expression left = ParseAdditive();
            if (Accept("IS"))
            {
                NullEquivalencyExpression isNull = new NullEquivalencyExpression();
                isNull.IsNot = Accept("NOT");
                Expect("NULL");
                isNull.Subject = left;
                isNull.AddChild(left);
                return isNull;
            }
            foreach (string op in _comparisons)
            {
                if (Is(op))
                {
                    SearchConditionExpression comparison = new SearchConditionExpression();
                    // The operator is stored in upper case, so like and LIKE give the same
                    // Operator.
                    comparison.Operator = Next().Value.ToUpper();
                    return Binary(comparison, left, ParseAdditive());
                }
            }
            return left;
        }

        private Expression ParseAdditive()
        {
            Expression left = ParseMultiplicative();
            while (Is("+") || Is("-"))
            {
                ArithmeticExpression arithmetic = new ArithmeticExpression();
                arithmetic.Operator = Next().Value;
                left = Binary(arithmetic, left, ParseMultiplicative());
            }
            return left;
        }

        private Expression ParseMultiplicative()
        {
            Expression left = ParsePrimary();
            while (Is("*") || Is("/") || Is("%"))
            {
                ArithmeticExpression arithmetic = new ArithmeticExpression();
                arithmetic.Operator = Next().Value;
                left = Binary(arithmetic, left, ParsePrimary());
            }
            return left;
        }

        /// <summary>
        /// Sets both operands and hangs them under the operator node.
        /// </summary>
        private static Expression Binary(BinaryExpression binary, Expression left, Expression right)
        {
            binary.Left = left;
            binary.Right = right;
            binary.AddChild(left);
            binary.AddChild(right);
            return binary;
        }

        private Expression ParsePrimary()
        {
            if (Current == null) throw new ParseException("Unexpected end of procedure", Line);
            string value = Current.Value;
            // NULL is represented by a bare LiteralExpression.
            if (Accept("NULL"))
                return new LiteralExpression();
            // A string literal, with or without the N prefix.
            if (value[0] == '\'' || value.Length > 1 && (value[0] == 'N' || value[0] == 'n') && value[1] == '\'')
            {
                _position++;
                StringLiteralValue literal = new StringLiteralValue();
                int start = value.IndexOf('\'');
                // Drops the prefix and both quotes and turns each doubled quote back into one; for
                // example, N'it''s' gives it's.
                literal.Value = value.Substring(start + 1, value.Length - start - 2).Replace("''", "'");
                return literal;
            }
            // A minus is folded into a number only where a value is expected, such as after = or a
            // comma, giving -5. In a - 5, ParseAdditive has already taken the minus as
            // subtraction.
            if (char.IsDigit(value[0]) || value == "-" && _position + 1 < _tokens.Count && char.IsDigit(_tokens[_position + 1].Value[0]))
            {
                NumericLiteralValue literal = new NumericLiteralValue();
                // The pre-increment steps onto the number token, and the increment below moves
                // past it.
                literal.Value = value == "-" ? "-" + _tokens[++_position].Value : value;
                _position++;
                return literal;
            }
            // @@ names such as @@ROWCOUNT are system functions rather than variables, so they need
            // no declaration.
            if (value.StartsWith("@@"))
            {
                _position++;
                FunctionExpression function = new FunctionExpression();
                function.Name = value;
                return function;
            }
            if (value[0] == '@')
                return ParseVariable();
            // A parenthesis opens either a subquery, wrapped in a ScopeExpression, or a grouped
            // expression, which returns the inner expression itself with no node for the
            // parentheses.
            if (Accept("("))
            {
                if (Is("SELECT"))
                {
                    SubqueryExpression subquery = new SubqueryExpression();
                    subquery.QueryStatement = ParseQuery();
                    subquery.AddChild(subquery.QueryStatement);
                    Expect(")");
                    ScopeExpression scope = new ScopeExpression();
                    scope.SubExpression = subquery;
                    scope.AddChild(subquery);
                    return scope;
                }
                return ParseExpressionThen(")");
            }
            if (IsIdentifier)
            {
                List<string> name = ParseName();
                // A name followed by ( is a function call. Its arguments become children of the
                // call node.
                if (Accept("("))
                {
                    FunctionExpression function = new FunctionExpression();
                    function.Name = string.Join(".", name.ToArray());
                    if (!Accept(")"))
                    {
                        do
                        {
                            // In a do-while, continue jumps to the Accept(",") test, so the * of
                            // COUNT(*) adds no child and the loop then expects ).
                            if (Accept("*")) continue;
                            function.AddChild(ParseExpression());
                        } while (Accept(","));
                        Expect(")");
                    }
                    return function;
                }
                ColumnReferenceExpression column = new ColumnReferenceExpression();
                column.Source = string.Join(".", name.ToArray());
                // A column reference needs an open SELECT, INSERT or UPDATE; for example, SET @x =
                // Total outside one throws.
                if (_scopes.Count == 0) throw new ParseException("Column " + column.Source + " outside a statement", Line);
                // Held in the innermost scope and resolved when that scope pops, since in a SELECT
                // the FROM clause comes after the column list.
                _scopes[_scopes.Count - 1].Columns.Add(column);
                return column;
            }
            throw new ParseException("Unexpected " + value, Line);
        }

        private VariableReferenceExpression ParseVariable()
        {
            VariableReferenceExpression variable = new VariableReferenceExpression();
            variable.Name = Next().Value;
            // Names are matched case-insensitively and must be declared earlier in the text.
            if (!_variables.ContainsKey(variable.Name))
                throw new ParseException("Undeclared variable " + variable.Name, Line);
            variable.Declaration = _variables[variable.Name];
            return variable;
        }

        #endregion

        #region Name resolution

        private Scope PushScope()
        {
            Scope scope = new Scope();
            _scopes.Add(scope);
            return scope;
        }

        /// <summary>
        /// Resolves the scope's column references against its tables, then those of the
        /// statements around it.
        /// </summary>
        private void PopScope(Scope scope)
        {
            // Each reference is resolved in turn; one that finds no match keeps a null Reference,
            // and no error is raised.
            foreach (ColumnReferenceExpression column in scope.Columns)
            {
                // The last part is the column name and the part before it, if any, is the
                // qualifier; for example, o.[Order ID] gives qualifier o and name Order ID.
                string[] parts = column.Source.Split('.');
                string name = Unquote(parts[parts.Length - 1]);
                string qualifier = parts.Length > 1 ? Unquote(parts[parts.Length - 2]) : null;
                // Searches from the innermost open scope outward and stops at the first match. An
                // unqualified name takes the first table, in the order the statement named them,
                // that has a column of that name.
                for (int s = _scopes.Count - 1; s >= 0 && column.Reference == null; s--)
                {
                    foreach (TableReferenceExpression table in _scopes[s].Tables)
                    {
                        // A qualified reference considers only tables whose alias or table name
                        // equals the qualifier, ignoring case.
                        if (qualifier != null && !string.Equals(qualifier, table.Alias, StringComparison.OrdinalIgnoreCase)
                            && (table.Table == null || !string.Equals(qualifier, table.Table.Name, StringComparison.OrdinalIgnoreCase)))
                            continue;
                        column.Reference = FindColumn(table.Table, name);
                        if (column.Reference != null) break;
                    }
                }
            }
            // The scope is removed only after resolving, so the loop above still searches it as
            // the innermost scope.
            _scopes.Remove(scope);
        }

        /// <summary>
        /// A linear, case-insensitive search by name only. If two owners have tables of the same
        /// name, the first one the dictionary enumerates is returned.
        /// </summary>
        private DBTable FindTable(string name)
        {
            foreach (DBTable table in _database.Tables.Values)
                if (string.Equals(table.Name, name, StringComparison.OrdinalIgnoreCase))
                    return table;
            return null;
        }

        /// <summary>
        /// A null table gives null, so references to an unknown table stay unresolved rather than
        /// throwing.
        /// </summary>
        private static DBColumn FindColumn(DBTable table, string name)
        {
            if (table == null) return null;
            foreach (DBColumn column in table.Columns.Values)
                if (string.Equals(column.Name, name, StringComparison.OrdinalIgnoreCase))
                    return column;
            return null;
        }

        #endregion
    }
}
