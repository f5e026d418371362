using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.Issues
{
    /// <summary>
    /// A possible foreign key whose column must first change type; TypeIssue is that change.
    /// </summary>
    public class ForeignKeyIssue : ColumnDefinitionIssue
    {
        private StrongTypeIssue _typeIssue;
        public StrongTypeIssue TypeIssue
        {
            get { return _typeIssue; }
            set { _typeIssue = value; }
        }

        public ForeignKeyIssue(DBColumn column, string desc, IssueSeverity severity, string details)
            : base(column, desc, severity, details)
        {
        }
    }
}
