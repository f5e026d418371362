/*
 * Resolves assessed issues through the issues grid's fix column and checks the SQL each fix adds
 * to the script. SetUp scans and assesses Rules afresh for every test, because a fix changes the
 * issues it leaves behind, and TearDown disposes that form. ClickFix selects the element's node,
 * finds the issue's row and clicks its fix cell while answering the dialog the fix opens. Fix then
 * checks that the issue has left the node and reads the collected script through Show Script.
 * Wizard drives multi-step fix dialogs to their end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseAssessmentTool;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Fixes;
using DatabaseAssessmentTool.Wizard;
using NUnit.Framework;

namespace UnitTests
{
    [TestFixture]
    public class FixTests
    {
        private DBScan _form;

        [SetUp]
        public void Assess()
        {
            _form = TestSupport.Scan("Rules");
            TestSupport.Call(_form, "_assess_Click", null, EventArgs.Empty);
        }

        [TearDown]
        public void Close()
        {
            _form.Dispose();
        }

        private DBTable Table(string name)
        {
            return TestSupport.Table(_form, name);
        }

        /// <summary>
        /// Clicks the fix column of the element's issue, as the grid's click does, answering the
        /// fix's dialogs.
        /// </summary>
        private void ClickFix(DBElement element, string description, Action<Form> answer)
        {
            TestSupport.Get<TreeView>(_form, "_resultsTree").SelectedNode = (TreeNode)element.Tag;
            DataGridView grid = TestSupport.Get<DataGridView>(_form, "_issuesGrid");
            // row keeps the last row whose first cell equals the description and stays -1 when
            // none matches; the assertion turns that into a failure naming the issue.
            int row = -1;
            for (int index = 0; index < grid.Rows.Count; index++)
                if ((string)grid.Rows[index].Cells[0].Value == description) row = index;
            Assert.GreaterOrEqual(row, 0, "No issue " + description);
            // The fix column's index comes from the form's own column field, so the click targets
            // that cell wherever the column sits.
            int fixColumn = TestSupport.Get<DataGridViewColumn>(_form, "_fixColumn").Index;
            // With no answer given, no dialog is answered; this suits fixes that apply at once.
            TestSupport.Answering(delegate { TestSupport.Call(_form, "_issuesGrid_CellClick", grid, new DataGridViewCellEventArgs(fixColumn, row)); },
                answer == null ? new Action<Form>[0] : new[] { answer });
        }

        /// <summary>
        /// Resolves the element's issue from the grid's fix column; returns the script as Show
        /// Script shows it.
        /// </summary>
        private string Fix(DBElement element, string description, Action<Form> answer = null)
        {
            ClickFix(element, description, answer);
            // A fix that went through removes its issue from the node and enables Show Script.
            // Both are checked before the script is read.
            CollectionAssert.DoesNotContain(TestSupport.IssueNames(element), description, "The issue stays on its node");
            Assert.IsTrue(TestSupport.Get<ToolStripButton>(_form, "_showScript").Enabled);
            string script = null;
            // Show Script opens a ShowScript form; its text is taken and the form closed so the
            // call returns.
            TestSupport.Answering(delegate { TestSupport.Call(_form, "_showScript_Click", null, EventArgs.Empty); },
                delegate(Form shown) { script = ((ShowScript)shown).Script; shown.Close(); });
            // Every script begins with a comment header and switches to the Rules database.
            StringAssert.StartsWith("-- -- --", script);
            StringAssert.Contains("USE [Rules]", script);
            return script;
        }

        private static T Field<T>(Form form, string name)
        {
            return TestSupport.Get<T>(form, name);
        }

        /// <summary>
        /// Returns a dialog answer that first applies the test's choices to the wizard's steps,
        /// then presses Next until the wizard hides or gets a dialog result. The guard caps this at
        /// ten presses, so a wizard that never finishes ends the loop instead of hanging the test.
        /// </summary>
        private static Action<Form> Wizard(Action<WizardForm> steps)
        {
            return delegate(Form form)
            {
                WizardForm wizard = (WizardForm)form;
                steps(wizard);
                for (int guard = 0; guard < 10 && wizard.Visible && wizard.DialogResult == DialogResult.None; guard++)
                    TestSupport.Call(wizard, "_next_Click", null, EventArgs.Empty);
            };
        }

        [Test]
        public void PrimaryKeyOnAnExistingColumn()
        {
            string script = Fix(Table("Notes"), "No primary key defined", delegate(Form form)
            {
                // Choosing Body from the existing columns makes it the key, and the script adds a
                // clustered primary key PK_Notes on it.
                Field<ComboBox>(form, "_existingColumns").SelectedItem = "Body";
                form.DialogResult = DialogResult.OK;
            });
            StringAssert.Contains("ALTER TABLE [dbo].[Notes] ADD CONSTRAINT [PK_Notes] PRIMARY KEY CLUSTERED ( [Body] )", script);
        }

        [Test]
        public void PrimaryKeyIdentity()
        {
            // This fix opens no dialog. It adds an identity column under a temporary name seeded
            // at 1000, alters it, renames the old key aside as RegionID_Old and gives the new
            // column the key's name.
            string script = Fix(Table("Region"), "Primary key is not an identity");
            StringAssert.Contains("ALTER TABLE [dbo].[Region] ADD [TMP_RegionID] int NOT NULL IDENTITY(1000,1)", script);
            StringAssert.Contains("ALTER TABLE [dbo].[Region] ALTER COLUMN [TMP_RegionID] int NOT NULL", script);
            StringAssert.Contains("EXEC sp_rename @objname='[dbo].[Region].[RegionID]', @newname='RegionID_Old', @objtype='COLUMN'", script);
            StringAssert.Contains("EXEC sp_rename @objname='[dbo].[Region].[TMP_RegionID]', @newname='RegionID', @objtype='COLUMN'", script);
        }

        [Test]
        public void ForeignKey()
        {
            // Pressing OK accepts the dialog as it opens, and the result references Region's
            // RegionID.
            string script = Fix(Table("Customer").Columns["RegionID"], "Possible foreign key of Region", TestSupport.Press(DialogResult.OK));
            StringAssert.Contains("ALTER TABLE [Rules].[dbo].[Customer] WITH CHECK ADD CONSTRAINT [FK_Customer_Region] FOREIGN KEY([RegionID]) REFERENCES [Rules].[dbo].[Region] ([RegionID]) ON DELETE NO ACTION", script);
        }

        [Test]
        public void ForeignKeyToATableWithoutTheKeyColumnIsNotMade()
        {
            DBColumn column = Table("Customer").Columns["RegionID"];
            ClickFix(column, "Possible foreign key of Region", delegate(Form form)
            {
                // Pointing the key at Notes, a table without the key column, makes nothing. The
                // issue stays, and Show Script stays disabled because no script was collected.
                Field<ComboBox>(form, "_tables").SelectedItem = "Notes";
                form.DialogResult = DialogResult.OK;
            });
            CollectionAssert.Contains(TestSupport.IssueNames(column), "Intermediate: Possible foreign key of Region");
            Assert.IsFalse(TestSupport.Get<ToolStripButton>(_form, "_showScript").Enabled);
        }

        [Test]
        public void RenameColumn()
        {
            string script = Fix(Table("Customer").Columns["Active"], "Boolean column does not start with \"Is\" or \"Has\".", delegate(Form form)
            {
                RenameConfirmation rename = (RenameConfirmation)form;
                // The dialog proposes the name with an Is prefix. The test replaces it, and the
                // rename uses the replacement.
                Assert.AreEqual("IsActive", rename.NewName);
                rename.NewName = "IsEnabled";
                form.DialogResult = DialogResult.OK;
            });
            StringAssert.Contains("EXEC sp_rename @objname='[dbo].[Customer].[Active]', @newname='IsEnabled', @objtype='COLUMN'", script);
        }

        [Test]
        public void EnumerationWithOneSuggestion()
        {
            string script = Fix(Table("Region").Columns["StateCode"], "Field data appears to be an enumeration of US states.", Wizard(delegate(WizardForm wizard)
            {
                // One enumeration suggestion gives two steps: naming the new table and editing its
                // values. Changing CA to California makes the insert use the edited text, while
                // the update still matches rows by the original CA.
                Assert.AreEqual(2, wizard.Steps.Count);
                ((CreateName)wizard.Steps[0]).ChosenName = "State";
                foreach (EditList.ListItem item in ((EditList)wizard.Steps[1]).Items)
                    if (item.Original == "CA") item.Current = "California";
            }));
            StringAssert.Contains("CREATE TABLE [dbo].[State] ([StateID] int NOT NULL IDENTITY (1, 1),[Code] nchar(10) NOT NULL ) ON [PRIMARY]", script);
            StringAssert.Contains("INSERT INTO [dbo].[State] ([Code]) VALUES ('California')", script);
            StringAssert.Contains("UPDATE [dbo].[Region] SET StateID = (SELECT StateID FROM [dbo].[State] WHERE [Code]='California') WHERE StateCode='CA'", script);
        }

        [Test]
        public void EnumerationOfValuesWithAbbreviations()
        {
            // The same two steps serve a column whose values have abbreviations. Editing West
            // changes the looked-up code, and the update still matches rows on the original West.
            string script = Fix(Table("Region").Columns["Name"], "Field data appears to be an enumeration of Compass Directions.", Wizard(delegate(WizardForm wizard)
            {
                ((CreateName)wizard.Steps[0]).ChosenName = "Direction";
                foreach (EditList.ListItem item in ((EditList)wizard.Steps[1]).Items)
                    if (item.Original == "West") item.Current = "Occident";
            }));
            StringAssert.Contains("UPDATE [dbo].[Region] SET DirectionID = (SELECT DirectionID FROM [dbo].[Direction] WHERE [Code]='Occident') WHERE Name='West'", script);
        }

        [Test]
        public void EnumerationWithSeveralSuggestions()
        {
            string script = Fix(Table("Region").Columns["Zone"], "Field data appears to be an enumeration of one of US states,  or Compass Directions.", Wizard(delegate(WizardForm wizard)
            {
                // With several suggestions, a first step picks the enumeration, giving three
                // steps. Two Next presses pass the choice and naming steps, so the value list can
                // be edited. No name is set, and the new table then takes the name Zone.
                Assert.AreEqual(3, wizard.Steps.Count);
                ((SelectFromList)wizard.Steps[0]).List.SelectedItem = "Compass Directions";
                TestSupport.Call(wizard, "_next_Click", null, EventArgs.Empty);
                TestSupport.Call(wizard, "_next_Click", null, EventArgs.Empty);
                foreach (EditList.ListItem item in ((EditList)wizard.Steps[2]).Items)
                    if (item.Original == "NorthEast") item.Current = "NE";
            }));
            StringAssert.Contains("CREATE TABLE [dbo].[Zone] ([ZoneID] int NOT NULL IDENTITY (1, 1),[Code] nvarchar(10) NOT NULL ) ON [PRIMARY]", script);
            StringAssert.Contains("INSERT INTO [dbo].[Zone] ([Code]) VALUES ('NorthWest')", script);
            StringAssert.Contains("UPDATE [dbo].[Region] SET ZoneID = (SELECT ZoneID FROM [dbo].[Zone] WHERE [Code]='NE') WHERE Zone='NorthEast'", script);
        }

        [Test]
        public void StrongTypeWithOneSuggestion()
        {
            // A single suggestion applies without a dialog. The text goes through COALESCE to ''
            // and CONVERT into a temporary int column, and the old column, renamed with _Old, is
            // dropped.
            string script = Fix(Table("Customer").Columns["Points"], "Field data appears to be of a stronger type.");
            StringAssert.Contains("ALTER TABLE [dbo].[Customer] ADD [Points_temp1] int NULL", script);
            StringAssert.Contains("UPDATE [dbo].[Customer] SET [Points_temp1]=CONVERT( int, COALESCE([Points],'') )", script);
            StringAssert.Contains("ALTER TABLE [dbo].[Customer] DROP COLUMN [Points_Old]", script);
        }

        [Test]
        public void StrongTypeWithSeveralSuggestions()
        {
            List<string> steps = new List<string>();
            string script = Fix(Table("Customer").Columns["Verified"], "Field data appears to be of a stronger type.", Wizard(delegate(WizardForm wizard)
            {
                // Index 1 picks bit among the suggested types. After Next, the step summaries show
                // that choice and a rename to IsVerified.
                SelectFromList types = (SelectFromList)wizard.Steps[0];
                types.List.SelectedIndex = 1;
                TestSupport.Call(wizard, "_next_Click", null, EventArgs.Empty);
                foreach (WizardStep step in wizard.Steps) steps.Add(step.Summary);
            }));
            CollectionAssert.AreEqual(new[] { "Selected type: True or false (bit)", "Rename the column to IsVerified" }, steps);
            // For bit the conversion is a CASE that maps 1, Y, yes, true and t to 1 and every
            // other value to 0, and the temporary column is renamed straight to IsVerified.
            StringAssert.Contains("UPDATE [dbo].[Customer] SET [Verified_temp1]=(CASE [Verified] WHEN '1' THEN 1 WHEN 'Y' THEN 1 WHEN 'yes' THEN 1 WHEN 'true' THEN 1 WHEN 't' THEN 1 ELSE 0 END )", script);
            StringAssert.Contains("EXEC sp_rename @objname='[dbo].[Customer].[Verified_temp1]', @newname='IsVerified', @objtype='COLUMN'", script);
        }
    }
}
