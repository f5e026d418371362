/*
 * Scans databases on the local SQL Server at TestSupport.SqlPort. It checks the results tree, its
 * icons and the model behind it, the progress reported while scanning, and cancelling.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseAssessmentTool;
using DatabaseAssessmentTool.DBDom;
using NUnit.Framework;

namespace UnitTests
{
    [TestFixture]
    public class ScanTests
    {
        /// <summary>
        /// Assert.Fail throws, so the null return is never reached.
        /// </summary>
        private static TreeNode Node(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
                if (node.Text == text) return node;
            Assert.Fail("No node " + text);
            return null;
        }

        private static string Icon(DBScan form, TreeNode node)
        {
            // The icon is read back as the image key at the node's index in the form's tree image
            // list.
            return TestSupport.Get<ImageList>(form, "_treeImages").Images.Keys[node.ImageIndex];
        }

        [Test]
        public void ScanShowsTablesColumnsKeysAndProceduresAsATree()
        {
            DBScan form = TestSupport.Scan("Sample");
            TreeNode server = TestSupport.Get<TreeView>(form, "_resultsTree").Nodes[0];
            Assert.AreEqual("localhost," + TestSupport.SqlPort, server.Text);
            TreeNode database = Node(server.Nodes, "Sample");
            List<string> children = new List<string>();
            foreach (TreeNode node in database.Nodes) children.Add(node.Text);
            // Tables and procedures share one alphabetical list under the database node.
            Assert.AreEqual(new[] { "AuditLog", "Customer", "GetCustomerOrders", "Orders", "Product", "SetOrderStatus", "Territory" }, children.ToArray());

            TreeNode orders = Node(database.Nodes, "Orders");
            // Column icons show the key role where there is one, and otherwise the type family.
            Assert.AreEqual("PrimaryKey", Icon(form, Node(orders.Nodes, "OrderID")));
            Assert.AreEqual("ForeignKey", Icon(form, Node(orders.Nodes, "CustomerID")));
            Assert.AreEqual("TextColumn", Icon(form, Node(orders.Nodes, "Status")));
            Assert.AreEqual("NumericColumn", Icon(form, Node(orders.Nodes, "Quantity")));
            Assert.AreEqual("DateColumn", Icon(form, Node(Node(database.Nodes, "AuditLog").Nodes, "Logged")));
            Assert.AreEqual("Column", Icon(form, Node(Node(database.Nodes, "Customer").Nodes, "Active")));
            Assert.AreEqual("Script", Icon(form, Node(database.Nodes, "SetOrderStatus")));

            DBTable customer = TestSupport.Table(form, "Customer");
            Assert.AreEqual("[dbo].[Customer]", customer.ToString());
            Assert.AreEqual(5, customer.RowCount);
            Assert.IsTrue(customer.PrimaryKey.Column.IsIdentity);
            Assert.IsTrue(customer.PrimaryKey.IsClustered);
            // Samples count each distinct value: CA, held by two rows, counts 2.
            Assert.AreEqual(2, customer.Columns["State"].SampleValues["CA"]);
            Assert.AreEqual("nchar(2)", customer.Columns["State"].DataType.ToString());
            // A table of another schema is sampled under its own schema.
            Assert.AreEqual("[sales].[Territory]", TestSupport.Table(form, "Territory").ToString());
            Assert.AreEqual(2, TestSupport.Table(form, "Territory").Columns["Name"].SampleValues["West"]);
            // AreSame shows that the foreign key points to Product's own column object.
            Assert.AreSame(TestSupport.Table(form, "Product").Columns["Code"], TestSupport.Table(form, "Orders").Columns["ProductCode"].ForeignKey.Column);
            Assert.IsFalse(TestSupport.Table(form, "Product").PrimaryKey.IsClustered);
            Assert.IsNull(TestSupport.Table(form, "AuditLog").PrimaryKey);
            Assert.AreEqual("Finished", TestSupport.Get<ToolStripStatusLabel>(form, "_statusText").Text);
            form.Dispose();
        }

        [Test]
        public void ManyCharacterColumnsKeepTheProgressWithinRange()
        {
            // Text has character columns only, which drove the bar past 100.
            int highest = 0;
            DBScan form = TestSupport.StartScan("localhost," + TestSupport.SqlPort, "Text");
            // The handler is added after the scan starts and sees the updates that follow. The
            // largest progress must be exactly 100, neither above nor short of it.
            TestSupport.Controller(form).StatusUpdated += delegate(string msg, int progress) { highest = Math.Max(highest, progress); };
            TestSupport.WaitForScan(form);
            Assert.AreEqual("Finished", TestSupport.Get<ToolStripStatusLabel>(form, "_statusText").Text);
            Assert.AreEqual(100, highest);
            form.Dispose();
        }

        [Test]
        public void CancelStopsTheScanBeforeTheTreeIsFilled()
        {
            DBScan form = TestSupport.StartScan("localhost," + TestSupport.SqlPort, "Sample");
            // Cancelling right after the start leaves the model with no tables and the status at
            // Cancelled.
            TestSupport.Call(form, "_cancel_Click", null, EventArgs.Empty);
            TestSupport.WaitForScan(form);
            Assert.AreEqual("Cancelled", TestSupport.Get<ToolStripStatusLabel>(form, "_statusText").Text);
            Assert.AreEqual(0, TestSupport.Controller(form).DatabaseInstance.Tables.Count);
            form.Dispose();
        }
    }
}
