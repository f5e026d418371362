using System.Linq;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.Fixes;

namespace DatabaseAssessmentTool.Tests
{
    /// <summary>
    /// Checks the database for tables without primary keys, with primary keys that are not
    /// identities and primary keys that are not clustered.
    /// </summary>
    [DBTest]
    public class TablePrimaryKeyTests
        : TestBase
    {
        /// <summary>
        /// Gets a friendly name for the test.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Check the table for a primary key";
            }
        }

        /// <summary>
        /// Performs the testing and reports its results.
        /// </summary>
        public override void RunTest()
        {
            ///
            ///  check each table to make certain it has a primary key and that the primary
            ///  keys are setup in a way to maximize query performance
            ///
            foreach (DBTable table in DatabaseInstance.Tables.Values)
            {
                // A table gets either the single missing-key issue or up to two of the others,
                // never both kinds.
                if (table.PrimaryKey == null)
                {
                    TableDefinitionIssue issue = 
                        new TableDefinitionIssue(
                            table, 
                            "No primary key defined",
                            IssueBase.IssueSeverity.Critical,
                            "Tables should have a primary key for foreign references and query performance.");
                    // Each issue gets its own fix instance, assigned before the issue is reported.
                    issue.Fix = new AddPrimaryKeyFix();
                    ReportIssue(issue);
                }
                else
                {
                    // Assumes every defined primary key has a Column. The identity and clustering
                    // checks run independently, so one table can report both.
                    if (!table.PrimaryKey.Column.IsIdentity)
                    {
                        TableDefinitionIssue issue = new TableDefinitionIssue(
                            table,
                            "Primary key is not an identity",
                            IssueBase.IssueSeverity.Intermediate,
                            "The best way to create record key values is to use the built-in identity feature.  Exceptions to this include tables with data that was imported from another database and distributed data.");
                        issue.Fix = new PrimaryKeyIdentityFix();
                        ReportIssue(issue);
                    }
                    // No Fix is assigned to this issue, unlike the two above.
                    if (!table.PrimaryKey.IsClustered)
                    {
                        TableDefinitionIssue issue = new TableDefinitionIssue(
                            table,
                            "Primary key is not clustered",
                            IssueBase.IssueSeverity.Intermediate,
                            "Making a primary key clustered can increase query performance.");
                        ReportIssue(issue);
                    }
                }
            }
        }
    }
}
