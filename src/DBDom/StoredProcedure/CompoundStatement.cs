using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    /// <summary>
    /// Represents a collection of statements within a stored procedure.  This is
    /// generally represented by a BEGIN-END block within any scripts.
    /// </summary>
    public class CompoundStatement : Statement
    {
        #region Fields

        // collection of statements within this compound statement
        private List<Statement> _statements = new List<Statement>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets a <see cref="List{T}"/> of the statements within this compound statement.
        /// </summary>
        public List<Statement> Statements
        {
            // Only a getter is exposed. The list is created with the object and never replaced, so
            // statements are added to or removed from it in place.
            get { return _statements; }
        }

        #endregion
    }
}
