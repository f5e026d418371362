/*
 * Runs the assessment over a scanned Rules database and checks where its issues land: on tables,
 * columns and procedures, in the results tree and grid, under the severity filters and in the HTML
 * report. Each form-level test scans and assesses once through Assessed and disposes the form at
 * its end. The strong-typing cases instead build a one-column database by hand and run
 * StrongTypingTest alone, so each sample set is judged with no scan at all. Issue names read as
 * "Severity: Description".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DatabaseAssessmentTool;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.Tests;
using NUnit.Framework;

namespace UnitTests
{
    [TestFixture]
    public class AssessTests
    {
        /// <summary>
        /// Scans Rules and then runs the Assess button's handler, so the returned form already
        /// carries its issues; the caller disposes it.
        /// </summary>
        private static DBScan Assessed()
        {
            DBScan form = TestSupport.Scan("Rules");
            TestSupport.Call(form, "_assess_Click", null, EventArgs.Empty);
            return form;
        }

        /// <summary>
        /// Reads the form's private database node. The severity filters detach hidden nodes from
        /// its Nodes, so membership there tells whether a node is shown.
        /// </summary>
        private static TreeNode DatabaseNode(DBScan form)
        {
            return TestSupport.Get<TreeNode>(form, "_databaseNode");
        }

        [Test]
        public void AssessPlacesEachIssueOnItsNodeAndShowsItsDetails()
        {
            DBScan form = Assessed();
            Dictionary<string, DBTable> tables = TestSupport.Controller(form).DatabaseInstance.Tables;
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Notes"]), "Critical: No primary key defined");
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Region"]), "Intermediate: Primary key is not an identity");
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Category"]), "Intermediate: Primary key is not clustered");
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Customer"].Columns["RegionID"]), "Intermediate: Possible foreign key of Region");
            // AreEquivalent demands exactly these four issues in any order: one column can draw
            // foreign-key, type-match, strong-type and enumeration findings together, and no
            // others.
            CollectionAssert.AreEquivalent(new[] { "Intermediate: Possible foreign key of Account", "Critical: Potential foreign key must be the same type",
                "Critical: Field data appears to be of a stronger type.", "Intermediate: Field data appears to be an enumeration." }, TestSupport.IssueNames(tables["Orders"].Columns["AccountID"]));
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Account"].Columns["Owner"]), "Minor: Foreign key name does not match reference");
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Invoice"]), "Intermediate: Potential foreign key loop with [dbo].[Customer].[CustomerID]");
            // Two links to one table make no loop, and a key named like another table's key is no foreign key.
            CollectionAssert.IsEmpty(tables["Transfer"].Issues);
            CollectionAssert.IsEmpty(tables["Transfer"].Columns["ID"].Issues);
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Customer"].Columns["Active"]), "Minor: Boolean column does not start with \"Is\" or \"Has\".");
            CollectionAssert.IsEmpty(tables["Customer"].Columns["IsActive"].Issues);
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Notes"].Columns["Created"]), "Minor: Date column does not end with \"Date\" or \"Time\".");
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Region"].Columns["StateCode"]), "Intermediate: Field data appears to be an enumeration of US states.");
            CollectionAssert.Contains(TestSupport.IssueNames(tables["Customer"].Columns["Points"]), "Critical: Field data appears to be of a stronger type.");

            // Selecting a node lists its issues; selecting an issue shows its details.
            TreeView tree = TestSupport.Get<TreeView>(form, "_resultsTree");
            // Each element's Tag holds its tree node, and selecting that node fills the issues
            // grid.
            tree.SelectedNode = (TreeNode)tables["Notes"].Tag;
            DataGridView grid = TestSupport.Get<DataGridView>(form, "_issuesGrid");
            // One row only: the table's own missing-key issue is listed, and the Minor issue found
            // on its Created column is not.
            Assert.AreEqual(1, grid.Rows.Count);
            // Selecting the row puts that issue's long description into the details box.
            grid.Rows[0].Selected = true;
            StringAssert.StartsWith("Tables should have a primary key", TestSupport.Get<TextBox>(form, "_details").Text);
            form.Dispose();
        }

        [Test]
        public void SeverityTogglesHideAndShowNodesByTheirHighestSeverity()
        {
            DBScan form = Assessed();
            DBStoredProcedure critical = TestSupport.Controller(form).DatabaseInstance.StoredProcedures["MismatchedTypes"];
            DBStoredProcedure clean = TestSupport.Controller(form).DatabaseInstance.StoredProcedures["MatchingTypes"];
            ToolStripButton showCritical = TestSupport.Get<ToolStripButton>(form, "_showIssuesCritical");
            ToolStripButton showNone = TestSupport.Get<ToolStripButton>(form, "_showIssuesNone");

            // Each toggle hides or shows the nodes whose highest severity it names. A hidden
            // element's Tag becomes null, and showing it again gives it a node under the database
            // node. MismatchedTypes carries Critical issues and MatchingTypes none, so each click
            // moves only one of them.
            showCritical.PerformClick();
            Assert.IsNull(critical.Tag);
            Assert.IsTrue(DatabaseNode(form).Nodes.Contains((TreeNode)clean.Tag));
            showNone.PerformClick();
            Assert.IsNull(clean.Tag);
            // Turning Critical back on restores that node while the no-issue filter still hides
            // MatchingTypes, so the two toggles act independently.
            showCritical.PerformClick();
            Assert.IsTrue(DatabaseNode(form).Nodes.Contains((TreeNode)critical.Tag));
            Assert.IsNull(clean.Tag);
            showNone.PerformClick();
            Assert.IsTrue(DatabaseNode(form).Nodes.Contains((TreeNode)clean.Tag));
            form.Dispose();
        }

        [Test]
        public void ReportListsTheIssuesOfTheShownNodesWithTheTrialMark()
        {
            DBScan form = Assessed();
            string directory = Path.Combine(Path.GetTempPath(), "dat-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            // The report is written as report.htm in the current directory, so the test works in a
            // fresh temporary directory and restores the previous one in the finally block.
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = directory;
            try
            {
                // xdg-open hands the report to the browser named here, which marks it opened.
                string browser = Path.Combine(directory, "browser.sh");
                File.WriteAllText(browser, "#!/bin/sh\ncp \"$1\" \"$1.opened\"\n");
                // chmod has to finish before the script can be launched as the browser.
                System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
                Environment.SetEnvironmentVariable("BROWSER", browser);
                // Hiding nodes whose highest issue is Minor leaves out the Broken procedure and
                // its parse failure, while Notes stays because its highest issue is Critical.
                TestSupport.Get<ToolStripButton>(form, "_showIssuesMinor").PerformClick();
                TestSupport.Call(form, "_report_Click", null, EventArgs.Empty);
                string report = File.ReadAllText(Path.Combine(directory, "report.htm"));
                // Waiting for the copy shows the browser was really launched on the report.
                TestSupport.WaitFor(delegate { return File.Exists(Path.Combine(directory, "report.htm.opened")); });
                StringAssert.Contains("TRIAL", report);
                // a?row accepts either row class, so the match holds whichever alternating style
                // the Notes row gets.
                StringAssert.IsMatch(@"<td class=""a?row"">\[dbo\]\.\[Notes\]</td><td class=""a?row"">No primary key defined</td>", report);
                StringAssert.Contains("Field data appears to be an enumeration of US states.", report);
                StringAssert.Contains("does not match string literal type many", report);
                StringAssert.DoesNotContain("Could not parse line", report);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
            form.Dispose();
        }

        /// <summary>
        /// Builds table T owned by dbo with one nvarchar(20) column. SampleValues maps each sample
        /// to a count, set to 1 here, so a repeated sample collapses into one key.
        /// </summary>
        private static DBColumn TextColumn(string name, params string[] samples)
        {
            DBDatabaseInstance database = new DBDatabaseInstance();
            DBTable table = new DBTable();
            table.Name = "T";
            table.Owner = "dbo";
            database.Tables.Add("T", table);
            DBColumn column = new DBColumn();
            column.Name = name;
            column.Table = table;
            column.DataType = DBColumnType.GetType("nvarchar", 20, 0);
            foreach (string sample in samples)
                column.SampleValues[sample] = 1;
            table.Columns.Add(name, column);
            return column;
        }

        /// <summary>
        /// Runs StrongTypingTest over a fresh database holding only the column's table and collects
        /// the DBType text of every suggestion of every raised issue; when no issue is raised the
        /// list is empty. Each raised issue is cast to StrongTypeIssue.
        /// </summary>
        private static List<string> StrongTypes(DBColumn column)
        {
            StrongTypingTest test = new StrongTypingTest();
            List<string> types = new List<string>();
            test.IssueFound += delegate(IssueBase issue)
            {
                foreach (StrongTypingTest.StrongTypeSuggestion suggestion in ((StrongTypeIssue)issue).Suggestions)
                    types.Add(suggestion.DBType.ToString());
            };
            DBDatabaseInstance database = new DBDatabaseInstance();
            database.Tables.Add("T", column.Table);
            test.DatabaseInstance = database;
            test.RunTest();
            return types;
        }

        /// <summary>
        /// A type is suggested only when every sample reads as it: " 40 " is trimmed and the empty
        /// sample skipped, "1" and "0" read as int and then bit, and 3000000000 is past the int
        /// range so only bigint fits. For decimals the widest whole part (12, two digits) plus the
        /// widest fraction (.125, three digits) gives decimal(5,3). Yes and no read as bit, but
        /// "maybe" spoils that, as "twelve" spoils int; a lone blank gives nothing.
        /// </summary>
        [TestCase(new[] { "12", " 40 ", "" }, new[] { "int" })]
        [TestCase(new[] { "1", "0" }, new[] { "int", "bit" })]
        [TestCase(new[] { "3000000000" }, new[] { "bigint" })]
        [TestCase(new[] { "4.50", "12.125", "-3" }, new[] { "decimal(5,3)" })]
        [TestCase(new[] { "2024-01-05", "2024-02-11 10:30" }, new[] { "datetime" })]
        [TestCase(new[] { "Yes", "no" }, new[] { "bit" })]
        [TestCase(new[] { "Yes", "no", "maybe" }, new string[0])]
        [TestCase(new[] { "12", "twelve" }, new string[0])]
        [TestCase(new[] { " " }, new string[0])]
        public void StrongTypingSuggestsTheTypesEverySampleReadsAs(string[] samples, string[] expected)
        {
            Assert.AreEqual(expected, StrongTypes(TextColumn("Value", samples)).ToArray());
        }

        [Test]
        public void StrongTypingPassesOverFixedColumnsAndOtherTypes()
        {
            // A name ending in AppConfig.FixedColumnSuffix is passed over even with numeric
            // samples, and a column already typed int is no text column to strengthen.
            CollectionAssert.IsEmpty(StrongTypes(TextColumn("Value" + AppConfig.FixedColumnSuffix, "1", "2")));
            DBColumn number = TextColumn("Value", "1", "2");
            number.DataType = DBColumnType.GetType("int", 4, 0);
            CollectionAssert.IsEmpty(StrongTypes(number));
        }
    }
}
