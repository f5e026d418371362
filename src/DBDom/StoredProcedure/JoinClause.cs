/*
 * Describes one join of a query as the joined table, its ON expression and two flags.
 */
namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class JoinClause : Statement
    {
        /// <summary>
        /// Both flags start true, so a clause whose flags are never set reads as right and inner.
        /// </summary>
        private bool _isRight = true;
        private bool _isInner = true;
        private TableReferenceExpression _table;
        private Expression _on;

        public bool IsRight
        {
            get { return _isRight; }
            set { _isRight = value; }
        }

        public bool IsInner
        {
            get { return _isInner; }
            set { _isInner = value; }
        }

        public TableReferenceExpression Table
        {
            get { return _table; }
            set { _table = value; }
        }

        public Expression On
        {
            get { return _on; }
            set { _on = value; }
        }
    }
}
