/*
 * Scans every column of every table for foreign-key problems and reports each one through
 * ReportIssue. A column with no declared foreign key is matched against other tables of the same
 * owner whose primary-key column has the same name. If the types match, it gets one issue with a
 * foreign-key fix. If they differ, it gets a foreign-key issue together with a linked strong-type
 * issue that suggests the referenced type. A column whose declared foreign key points to a
 * differently named column gets a minor rename issue.
 */
using System;
using System.Linq;
using System.Text;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.Fixes;

namespace DatabaseAssessmentTool.Tests
{
    [DBTest]
    public class ForeignKeyTest : TestBase
    {
        public override string Name
        {
            get { return "Foreign keys properly declared"; }
        }

        public override void RunTest()
        {
            DBDom.DBDatabaseInstance inst = this.DatabaseInstance;
            foreach (var tbl in inst.Tables.Values)
            {
                foreach (var col in tbl.Columns.Values)
                {
                    if (col.ForeignKey == null)
                    {
                        // look for tables with their PK name in this column's name; a table's own
                        // primary key is no foreign key of another table keyed by the same name
                        foreach (var refer in inst.Tables.Values)
                        {
                            // Example: Orders.CustomerID with no foreign key and the primary key
                            // Customers.CustomerID of the same owner match here. Orders.OrderID,
                            // which is Orders' own primary key, does not. Each matching table
                            // yields its own issue.
                            if(refer.PrimaryKey != null
                                && (tbl.PrimaryKey == null || tbl.PrimaryKey.Column != col)
                                && refer.PrimaryKey.Column.Name == col.Name
                                && refer.Owner == col.Table.Owner
                                && refer.Name != col.Table.Name)
                            {
                                // Same type, e.g. int on both sides, gives one Intermediate issue.
                                // Otherwise two issues follow: Intermediate and Critical.
                                if (refer.PrimaryKey.Column.DataType == col.DataType)
                                {
                                    // simple - just create a fix
                                    var issue = new ColumnDefinitionIssue(col, string.Format("Possible foreign key of {0}", refer.Name), IssueBase.IssueSeverity.Intermediate, "Relationships marked as foreign keys help assure database integrity.");
                                    issue.Fix = new ForeignKeyFix(col, refer);
                                    ReportIssue(issue);
                                }
                                else
                                {
                                    // needs type conversion
                                    var issue = new ForeignKeyIssue(col, string.Format("Possible foreign key of {0}", refer.Name), IssueBase.IssueSeverity.Intermediate, "Relationships marked as foreign keys help assure database integrity.  In this case, the reference column is the wrong type.");
                                    var fix = new ForeignKeyFix(col, refer);
                                    issue.Fix = fix;
                                    // The issue is reported before TypeIssue and TypeConversionFix
                                    // are assigned below, so an IssueFound handler sees it before
                                    // those assignments.
                                    ReportIssue(issue);
                                    // create a new type issue since we determined there was an FK, but there is a type mismatch
                                    StrongTypeIssue stIssue = issue.TypeIssue = new StrongTypeIssue(col, "Potential foreign key must be the same type", IssueBase.IssueSeverity.Critical, "Fields that represent something other than a string should be strongly typed.");
                                    StrongTypeConversionFix stFix = fix.TypeConversionFix = new StrongTypeConversionFix();
                                    stIssue.Fix = stFix;
                                    // Links the conversion fix to its issue now, since this fix is
                                    // reached through the foreign-key fix and not only through
                                    // stIssue's own Resolve.
                                    stIssue.Fix.IssueSource = stIssue;
                                    // The suggested type is the referenced primary-key column's
                                    // type, so the conversion makes both sides match.
                                    StrongTypingTest.StrongTypeSuggestion stSuggestion = new StrongTypingTest.StrongTypeSuggestion(refer.PrimaryKey.Column.DataType, null);
                                    stIssue.Suggestions.Add(stSuggestion);
                                    ReportIssue(stIssue);
                                }
                            }
                        }
                    }
                    else
                    {
                        // has an identified FK
                        if (col.ForeignKey.Column.Name != col.Name)
                        {
                            var sb = new StringBuilder();
                            sb.AppendFormat("Column {0} references {1}{2}{2}", col, col.ForeignKey.Column, Environment.NewLine);
                            sb.Append("A database schema is easier to understand if columns that are foreign key references use the same name as the key column they reference.  ");
                            sb.Append("Legitimate exceptions include self-referencing columns (parent, manager, owner, etc.) and multiple references for different business rules.");

                            var issue = new ColumnDefinitionIssue(col, "Foreign key name does not match reference", IssueBase.IssueSeverity.Minor, sb.ToString());
                            // Proposes the referenced column's name, which the fix's dialog lets
                            // the user change.
                            issue.Fix = new RenameColumnFix(col, col.ForeignKey.Column.Name);

                            ReportIssue(issue);
                        }
                    }
                }
            }

        }

    }
}
