/*
 * Builds a tree of search conditions. A compound node holds child conditions, and a predicate
 * wraps one expression. Both derive from an empty base type, so either can be a child. The
 * operator-bearing expression instead derives from BinaryExpression and keeps its operator as
 * plain text.
 */
using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class SearchConditionStatement : Statement
    {
    }

    public class CompoundSearchCondition : SearchConditionStatement
    {
        private List<SearchConditionStatement> _conditions = new List<SearchConditionStatement>();

        public List<SearchConditionStatement> Conditions
        {
            get { return _conditions; }
        }
    }

    public class SearchConditionPredicate : SearchConditionStatement
    {
        private Expression _expression;

        public Expression Expression
        {
            get { return _expression; }
            set { _expression = value; }
        }
    }

    public class SearchConditionExpression : BinaryExpression
    {
        private string _operator;

        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }
    }
}
