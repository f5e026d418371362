/*
 * Looks for tables that can reach the same referenced column through more than one chain of
 * foreign keys. For each table with at least two foreign keys, RunTest starts a depth-first walk
 * from each key. FollowReference follows the keys leaving each referenced table and records every
 * target column in a dictionary shared by all walks from that table. It reports an issue when it
 * meets a target that is already recorded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Issues;

namespace DatabaseAssessmentTool.Tests
{
    [DBTest]
    public class ForeignKeyLoopTest : TestBase
    {
        public override string Name
        {
            get
            {
                return "Detect foreign key loops";
            }
        }

        public override void RunTest()
        {
            foreach (DBTable table in DatabaseInstance.Tables.Values)
            {
                int foreignKeys = 0;
                foreach(DBColumn col in table.Columns.Values)
                {
                    if(col.ForeignKey != null)
                    {
                        foreignKeys++;
                    }
                }
                if (foreignKeys > 1)
                {
                    // Keys are the referenced column's text form, and values are the column
                    // pointing at it. One dictionary serves every walk from this table, so a
                    // target recorded by one walk is a hit for any later walk.
                    Dictionary<string, DBColumn> refs = new Dictionary<string, DBColumn>();
                    foreach (DBColumn col in table.Columns.Values)
                    {
                        if (col.ForeignKey != null)
                        {
                            // A target already recorded has been walked already.
                            if (!refs.ContainsKey(col.ForeignKey.Column.ToString()))
                            {
                                refs.Add(col.ForeignKey.Column.ToString(), col);
                                // Example: Order has RegionId→Region.Id and
                                // CustomerId→Customer.Id, and Customer has RegionId→Region.Id. If
                                // Order.RegionId comes first, Region.Id is recorded, then the
                                // CustomerId walk meets Customer.RegionId, finds Region.Id and
                                // reports. If CustomerId comes first, the deeper walk records
                                // Region.Id, and Order.RegionId is skipped above without a report.
                                FollowReference(refs, table, col);
                            }
                        }
                    }
                }
            }
        }

        private void FollowReference(Dictionary<string, DBColumn> references, DBTable table, DBColumn column)
        {
            foreach (DBColumn col in column.ForeignKey.Column.Table.Columns.Values)
            {
                if (col.ForeignKey != null)
                {
                    // A hit lists every recorded link plus the column that closed the path, and
                    // does not recurse, so a cycle such as A→B→A ends when its first target
                    // reappears.
                    if (references.ContainsKey(col.ForeignKey.Column.ToString()))
                    {
                        StringBuilder sb = new StringBuilder("Involved links:");
                        sb.Append(Environment.NewLine);
                        foreach (DBColumn link in references.Values)
                        {
                            sb.AppendFormat("{0}{1}", link, Environment.NewLine);
                        }
                        sb.AppendFormat("{0}{1}", col, Environment.NewLine);
                        sb.Append(Environment.NewLine);
                        sb.Append("Foreign key loops can be used to handle legitimate business rules, but using a shortcut reference to make queries simpler makes keeping database integrity more difficult.  A better solution would be to make a view.");
                        // The issue names the starting table and the table holding the closing
                        // key.
                        ForeignKeyLoopIssue issue = new ForeignKeyLoopIssue(
                            table,
                            col.Table,
                            "Potential foreign key loop with " + col.ForeignKey.Column.ToString(),
                            IssueBase.IssueSeverity.Intermediate,
                            sb.ToString());
                        this.ReportIssue(issue);
                    }
                    else
                    {
                        // Recorded before recursing so that deeper levels see it.
                        references.Add(col.ForeignKey.Column.ToString(), col);
                        FollowReference(references, table, col);
                    }
                }
            }
        }
    }
}
