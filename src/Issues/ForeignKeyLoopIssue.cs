using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.Issues
{
    /// <summary>
    /// Represents a potential loop in the database between a set of tables with
    /// foreign key constraints.
    /// </summary>
    public class ForeignKeyLoopIssue
        : IssueBase
    {
        #region Fields

        /// <summary>
        /// Both ends are kept so the issue can describe the cycle, but only the start table has the
        /// issue attached when it is located.
        /// </summary>
        DBTable _startTable;    // beginning of the cycle
        DBTable _endTable;      // ending of cycle

        #endregion

        #region Properties

        /// <summary>
        /// Gets the starting table in the cycle.
        /// </summary>
        public DBTable StartTable
        {
            get { return _startTable; }
        }

        /// <summary>
        /// Gets the ending table in the cycle.
        /// </summary>
        public DBTable EndTable
        {
            get { return _endTable; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ForeignKeyLoopIssue"/> class
        /// </summary>
        /// <param name="start">The starting table of the circular reference.</param>
        /// <param name="end">The ending table of the circular reference.</param>
        /// <param name="desc">A short description.</param>
        /// <param name="sev">The severity.</param>
        /// <param name="details">A detailed description.</param>
        public ForeignKeyLoopIssue(
            DBTable start, 
            DBTable end, 
            string desc, 
            IssueBase.IssueSeverity sev,
            string details)
            : base(desc, sev, details)
        {
            _startTable = start;
            _endTable = end;
        }

        // documented in base class
        public override void Locate(INodeDataLocator locator)
        {
            // The issue is attached to the start table's node only, so each loop issue appears
            // under one table and the end table gets no entry.
            DBTable startloc = locator.FindOrCreateNode(_startTable);
            startloc.Issues.Add(this);
        }
        #endregion
    }
}
