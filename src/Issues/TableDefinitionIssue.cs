/*
 * Issue tied to one table, which it files under that table's node when located.
 */
namespace DatabaseAssessmentTool.Issues
{
    public class TableDefinitionIssue : IssueBase
    {
        private DBDom.DBTable _table;
        public DBDom.DBTable Table
        {
            get { return _table; }
        }


        public TableDefinitionIssue(DBDom.DBTable table, string desc, IssueSeverity severity, string details)
            : base(desc, severity, details)
        {
            _table = table;
        }


        public override void Locate(INodeDataLocator locator)
        {
            // Uses the node the locator finds or creates. Locating twice adds the issue twice.
            DBDom.DBTable table = locator.FindOrCreateNode(_table);
            table.Issues.Add(this);
        }
    }
}
