using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    /// <summary>
    /// A value within a statement; expressions hang under their statement through AddChild.
    /// </summary>
    public abstract class Expression : Statement
    {
    }

    /// <summary>
    /// An expression of two operands.
    /// </summary>
    public abstract class BinaryExpression : Expression
    {
        private Expression _left;
        private Expression _right;

        public Expression Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public Expression Right
        {
            get { return _right; }
            set { _right = value; }
        }
    }

    public class LogicalAndExpression : BinaryExpression
    {
    }

    public class LogicalOrExpression : BinaryExpression
    {
    }

    /// <summary>
    /// Arithmetic or string concatenation; Operator holds the operator as text.
    /// </summary>
    public class ArithmeticExpression : BinaryExpression
    {
        private string _operator;

        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }
    }

    /// <summary>
    /// Subject IS NULL, or IS NOT NULL when IsNot is set.
    /// </summary>
    public class NullEquivalencyExpression : Expression
    {
        private Expression _subject;
        private bool _isNot;

        public Expression Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        public bool IsNot
        {
            get { return _isNot; }
            set { _isNot = value; }
        }
    }

    /// <summary>
    /// A literal; an instance of this class itself is the NULL literal.
    /// </summary>
    public class LiteralExpression : Expression
    {
    }

    public class StringLiteralValue : LiteralExpression
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    public class NumericLiteralValue : LiteralExpression
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    /// <summary>
    /// A column as written in Source; Reference is the column found in the statement's tables, or
    /// null when none was found.
    /// </summary>
    public class ColumnReferenceExpression : Expression
    {
        private string _source;
        private DBColumn _reference;

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public DBColumn Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }
    }

    /// <summary>
    /// A function call such as GETDATE() or COUNT(*).
    /// </summary>
    public class FunctionExpression : Expression
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }

    /// <summary>
    /// A parenthesised subquery used as a value.
    /// </summary>
    public class ScopeExpression : Expression
    {
        private Expression _subExpression;

        public Expression SubExpression
        {
            get { return _subExpression; }
            set { _subExpression = value; }
        }
    }

    public class SubqueryExpression : Expression
    {
        private QueryStatement _queryStatement;

        public QueryStatement QueryStatement
        {
            get { return _queryStatement; }
            set { _queryStatement = value; }
        }
    }

    /// <summary>
    /// A table as written in Source, with its alias; Table is the database's table, or null.
    /// </summary>
    public class TableReferenceExpression : Expression
    {
        private string _source;
        private string _alias;
        private DBTable _table;

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        public DBTable Table
        {
            get { return _table; }
            set { _table = value; }
        }
    }

    public class SortExpression : Expression
    {
        private Expression _expression;
        private bool _descending;

        public Expression Expression
        {
            get { return _expression; }
            set { _expression = value; }
        }

        public bool Descending
        {
            get { return _descending; }
            set { _descending = value; }
        }
    }

    /// <summary>
    /// TOP Limit, or TOP Limit PERCENT.
    /// </summary>
    public class ScopeLimitDeclaration : Statement
    {
        private Expression _limit;
        private bool _isPercent;

        public Expression Limit
        {
            get { return _limit; }
            set { _limit = value; }
        }

        public bool IsPercent
        {
            get { return _isPercent; }
            set { _isPercent = value; }
        }
    }

    /// <summary>
    /// SET @variable = value.
    /// </summary>
    public class AssignmentStatement : Statement
    {
        private VariableReferenceExpression _target;
        private Expression _source;

        public VariableReferenceExpression Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public Expression Source
        {
            get { return _source; }
            set { _source = value; }
        }
    }

    /// <summary>
    /// UPDATE Target SET ... WHERE ...; each column set is a ColumnAssignmentStatement child.
    /// </summary>
    public class UpdateStatement : Statement
    {
        private TableReferenceExpression _target;
        private Expression _where;

        public TableReferenceExpression Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public Expression Where
        {
            get { return _where; }
            set { _where = value; }
        }
    }

    /// <summary>
    /// RETURN, with its value if it has one.
    /// </summary>
    public class ReturnStatement : Statement
    {
        private Expression _value;

        public Expression Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
