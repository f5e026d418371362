/*
 * Tests that the main form loads its tree images and toolbar image, and that its Help menu
 * handlers open the About and Registration dialogs. Each test creates the form in a using block so
 * it is disposed, and reaches private members through TestSupport's reflection helpers. Handlers
 * run inside TestSupport.Answering, which answers each dialog that opens and returns the titles it
 * saw.
 */
using System;
using System.Windows.Forms;
using DatabaseAssessmentTool;
using DatabaseAssessmentTool.Extensions;
using NUnit.Framework;

namespace UnitTests
{
    [TestFixture]
    public class StartTests
    {
        [Test]
        public void TheMainWindowLoadsItsResources()
        {
            using (DBScan form = new DBScan())
            {
                Assert.AreEqual("DB Assessment Tool", form.Text);
                // The keys are compared in order, so adding or reordering a tree image breaks this
                // test.
                Assert.AreEqual(new[] { "ForeignKey", "PrimaryKey", "Server", "Database", "Table", "Column", "DateColumn", "TextColumn",
                    "NumericColumn", "View", "Script", "Index", "Critical" }, TestSupport.Get<ImageList>(form, "_treeImages").Images.Keys);
                Assert.IsNotNull(TestSupport.Get<ToolStripButton>(form, "_select").Image);
            }
        }

        [Test]
        public void HelpShowsAboutWithTheVersionAndBuildDate()
        {
            string text = null;
            using (DBScan form = new DBScan())
            {
                // The answer joins each control's text with '|' and then closes the dialog. The
                // label was added first, so its text leads the string and the StartsWith check
                // below can match it.
                CollectionAssert.AreEqual(new[] { "About" }, TestSupport.Answering(delegate { TestSupport.Call(form, "aboutToolStripMenuItem_Click", null, EventArgs.Empty); },
                    delegate(Form about) { foreach (Control control in about.Controls) text += control.Text + "|"; about.Close(); }));
            }
            Version version = typeof(DBScan).Assembly.GetName().Version;
            StringAssert.StartsWith("DB Assessment Tool\nVersion " + version + "\nBuilt " + typeof(DBScan).Assembly.GetBuildDate().ToShortDateString(), text);
            // The build number stamps the build's day, which GetBuildDate reads back.
            Assert.AreEqual(DateTime.Today, new DateTime(2000, 1, 1).AddDays(version.Build));
        }

        [Test]
        public void HelpShowsRegistration()
        {
            using (DBScan form = new DBScan())
            {
                // No answer is given, so Answering closes the Registration dialog itself and only
                // its title is checked.
                CollectionAssert.AreEqual(new[] { "Registration" }, TestSupport.Answering(delegate { TestSupport.Call(form, "registerToolStripMenuItem_Click", null, EventArgs.Empty); }));
            }
        }
    }
}
