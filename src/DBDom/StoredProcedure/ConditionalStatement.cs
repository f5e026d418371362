namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    /// <summary>
    /// Represents a conditional statement within a stored procedure.  Implements the
    /// ANSI-SQL IF statement.
    /// </summary>
    public class ConditionalStatement :
        Statement
    {
        #region Fields

        /// <summary>
        /// Models IF test THEN ifTrue ELSE ifFalse. Each branch is a single Statement.
        /// </summary>
        private Expression _test;
        private Statement _ifTrue;
        /// <summary>
        /// Nothing here requires any of the three to be set, so readers of this node must allow for
        /// null parts.
        /// </summary>
        private Statement _ifFalse;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the test expression.
        /// </summary>
        public Expression Test
        {
            get { return _test; }
            set { _test = value; }
        }

        /// <summary>
        /// Gets or sets the statement to execute if the Test expression is true.
        /// </summary>
        public Statement IfTrue
        {
            get { return _ifTrue; }
            set { _ifTrue = value; }
        }

        /// <summary>
        /// Gets or sets the statement to execute if the Test expression is false.
        /// </summary>
        public Statement IfFalse
        {
            get { return _ifFalse; }
            set { _ifFalse = value; }
        }
        #endregion
    }
}
