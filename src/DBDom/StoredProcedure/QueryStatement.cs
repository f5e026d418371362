/*
 * Gathers the parts of one parsed query into a single statement: a target table, its joins,
 * selected column expressions, an optional filter, grouping and sort lists, a scope limit and
 * three flags. The list members are created empty and have no setters, so builders append to them
 * and never replace them. Single-valued parts stay null until they are set.
 */
using System.Collections.Generic;
using DatabaseAssessmentTool.DBDom.StoredProcedure;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class QueryStatement : Statement
    {
        private ScopeLimitDeclaration _scope;
        private TableReferenceExpression _target;
        private List<JoinClause> _joins = new List<JoinClause>();
        private List<Expression> _columns = new List<Expression>();
        private Expression _where;
        private List<Expression> _groups = new List<Expression>();
        private List<SortExpression> _orders = new List<SortExpression>();
        /// <summary>
        /// All and Distinct are independent booleans, and nothing here keeps them from both being
        /// true.
        /// </summary>
        private bool _all;
        private bool _distinct;
        private bool _withTies;

        public ScopeLimitDeclaration Scope
        {
            get { return _scope; }
            set { _scope = value; }
        }

        public TableReferenceExpression Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public List<JoinClause> Joins
        {
            get { return _joins; }
        }

        public List<Expression> Columns
        {
            get { return _columns; }
        }

        public List<Expression> Groups
        {
            get { return _groups; }
        }

        public List<SortExpression> Orders
        {
            get { return _orders; }
        }

        public Expression Where
        {
            get { return _where; }
            set { _where = value; }
        }

        public bool All
        {
            get { return _all; }
            set { _all = value; }
        }

        public bool Distinct
        {
            get { return _distinct; }
            set { _distinct = value; }
        }

        public bool WithTies
        {
            get { return _withTies; }
            set { _withTies = value; }
        }
    }

}
