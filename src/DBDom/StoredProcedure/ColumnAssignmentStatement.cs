namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    /// <summary>
    /// Represents an assignment statement that sets a column to a value.  Implements the
    /// ANSI-SQL UPDATE statement.
    /// </summary>
    public class ColumnAssignmentStatement :
        Statement
    {
        #region Fields

        /// <summary>
        /// Holds one target column and one value expression. Nothing here checks that Source suits
        /// the column's DataType.
        /// </summary>
        private DBColumn _column;
        private Expression _source;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the destination column.
        /// </summary>
        public DBColumn Column
        {
            get { return _column; }
            set { _column = value; }
        }

        /// <summary>
        /// Gets or sets an expression that represents the value to assign.
        /// </summary>
        public Expression Source
        {
            get { return _source; }
            set { _source = value; }
        }

        #endregion
    }
}
