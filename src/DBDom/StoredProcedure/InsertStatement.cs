/*
 * Holds the parsed parts of an insert: the scope, the target table, the column list, the value
 * expressions and a source query. It has no logic of its own.
 */
using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class InsertStatement : Statement
    {
        private ScopeLimitDeclaration _scope;
        public ScopeLimitDeclaration Scope
        {
            get { return _scope; }
            set { _scope = value; }
        }

        private TableReferenceExpression _target;
        public TableReferenceExpression Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// Created with the object and has no setter, so it is never null and callers fill it in
        /// place.
        /// </summary>
        private List<DBColumn> _columns = new List<DBColumn>();
        public List<DBColumn> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Like Columns, this list is fixed to the object and is filled in place.
        /// </summary>
        private List<Expression> _values = new List<Expression>();
        public List<Expression> Values
        {
            get { return _values; }
        }

        private QueryStatement _source;
        public QueryStatement Source
        {
            get { return _source; }
            set { _source = value; }
        }

        
    }
}
