/*
 * Asks the user how a table should get a primary key, then writes the matching ALTER TABLE script.
 * Decide shows a confirmation dialog and stores the user's choice in two fields. AddScript reads
 * those stored fields, so its output depends on what Decide recorded.
 */
using System;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.SqlScript;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Fixes
{
    public class AddPrimaryKeyFix : FixBase
    {
        private bool _createNew;
        private string _columnName;

        protected override bool Decide()
        {
            // The dialog is disposed when the using block ends. Any result other than OK leaves
            // both fields unchanged and returns false.
            using (AddPrimaryKeyConfirmation confirmation = new AddPrimaryKeyConfirmation((TableDefinitionIssue)this.IssueSource))
            {
                if (confirmation.ShowDialog() == DialogResult.OK)
                {
                    this._createNew = confirmation.CreateNew;
                    this._columnName = confirmation.ExistingColumnName;
                    return true;
                }
            }
            return false;
        }

        protected override void AddScript(SqlScriptWriter writer)
        {
            // The issue source is cast to TableDefinitionIssue, which supplies the table. The
            // stored existing column name becomes both the key column and the suffix of the PK_
            // constraint name.
            TableDefinitionIssue issue = (TableDefinitionIssue)IssueSource;

            if (_createNew)
            {
                throw new NotImplementedException();
            }
            else
            {
                // Add the PK Constraint
                writer.Actions.AppendFormat(@"-- Primary Key Fix ({1}.{2})
ALTER TABLE {0} ADD CONSTRAINT [PK_{1}] PRIMARY KEY CLUSTERED ( [{2}] )
WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]",
                        issue.Table,
                        issue.Table.Name,
                        this._columnName);
                writer.Actions.Append(Environment.NewLine);
            }
        }
    }
}
