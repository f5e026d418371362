/*
 * Ties an issue to one column and, when located, adds itself to the issue list of that column's
 * node.
 */
using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.Issues
{
    /// <summary>
    /// An issue with one column, shown on the column's node.
    /// </summary>
    public class ColumnDefinitionIssue : IssueBase
    {
        private DBColumn _reference;
        public DBColumn Reference
        {
            get { return _reference; }
        }

        public ColumnDefinitionIssue(DBColumn column, string desc, IssueSeverity severity, string details)
            : base(desc, severity, details)
        {
            _reference = column;
        }

        public override void Locate(INodeDataLocator locator)
        {
            // The locator gives back the node for this column, creating it if absent, and the
            // issue is added to that node rather than to the stored reference.
            DBColumn column = locator.FindOrCreateNode(_reference);
            column.Issues.Add(this);
        }
    }
}
