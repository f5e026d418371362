using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.DBDom.StoredProcedure;

namespace DatabaseAssessmentTool.Issues
{
    /// <summary>
    /// An issue with a stored procedure, shown on the procedure's node.
    /// </summary>
    public abstract class SprocIssue : IssueBase
    {
        private DBStoredProcedure _sproc;
        public DBStoredProcedure StoredProcedure
        {
            get { return _sproc; }
        }

        protected SprocIssue(DBStoredProcedure sproc, string desc, IssueSeverity severity, string details)
            : base(desc, severity, details)
        {
            _sproc = sproc;
        }

        public override void Locate(INodeDataLocator locator)
        {
            DBStoredProcedure sproc = locator.FindOrCreateNode(_sproc);
            sproc.Issues.Add(this);
        }
    }

    /// <summary>
    /// The procedure's text could not be parsed; assessing again keeps it.
    /// </summary>
    public class SprocParseIssue : SprocIssue
    {
        public SprocParseIssue(DBStoredProcedure sproc, string desc, string details, IssueSeverity severity)
            : base(sproc, desc, severity, details)
        {
        }
    }

    /// <summary>
    /// A parameter used with something of another type.
    /// </summary>
    public class ParameterTypeIssue : SprocIssue
    {
        private ParameterDeclaration _parameter;
        public ParameterDeclaration Parameter
        {
            get { return _parameter; }
        }

        public ParameterTypeIssue(ParameterDeclaration param, DBStoredProcedure sproc, string desc, IssueSeverity severity, string details)
            : base(sproc, desc, severity, details)
        {
            _parameter = param;
        }
    }
}
