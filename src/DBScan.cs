/*
 * Drives one database assessment through a Windows form: it picks a server and database, runs a
 * scan, shows the scanned objects in a tree and the issues of the selected object in a grid. On
 * load it checks for updates and opens the DBLocate dialog, then StartScan builds the server and
 * database root nodes and starts a ScanController whose status, issue and completion events may
 * arrive off the UI thread, so each handler re-posts itself with BeginInvoke. Each found issue
 * gets this form as its locator, and PlaceNodeData routes it to a FindOrCreateNode overload that
 * inserts a sorted tree node. Tree nodes and database elements point at each other through their
 * Tag properties, and an element whose Tag is null counts as absent from the tree; the severity
 * filter buttons rely on this when they add or prune nodes after Assess. The report button writes
 * the tree's issues to an HTML file and opens it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Extensions;

namespace DatabaseAssessmentTool
{
    /// <summary>
    /// Implements INodeDataLocator so that issues found during a scan can ask this form to place
    /// nodes for tables, columns and stored procedures.
    /// </summary>
    public class DBScan : Form, INodeDataLocator
    {
        /// <summary>
        /// Created anew by each StartScan and null until the first one; assess, cancel, the filters
        /// and the report read the database instance it holds.
        /// </summary>
        private ScanController _controller;

        /// <summary>
        /// Tree node of the scanned database, replaced by each StartScan; table and stored
        /// procedure nodes sit directly below it, column nodes below their table node.
        /// </summary>
        private TreeNode _databaseNode;

        public DBScan()
        {
            // Handlers are wired after InitializeComponent because the controls only exist once it
            // has run.
            InitializeComponent();

            // get our events
            _resultsTree.AfterSelect += new TreeViewEventHandler(_resultsTree_AfterSelect);
            // Without this the grid would add columns for every DataTable column, including
            // Details, HasFix and the Issue object; only the designer columns, matched by
            // DataPropertyName, are shown.
            _issuesGrid.AutoGenerateColumns = false;
            _issuesGrid.RowsAdded += new DataGridViewRowsAddedEventHandler(_issuesGrid_RowsAdded);
            _issuesGrid.CellClick += new DataGridViewCellEventHandler(_issuesGrid_CellClick);
            _issuesGrid.SelectionChanged += new EventHandler(_issuesGrid_SelectionChanged);
            _issuesGrid.DataError += new DataGridViewDataErrorEventHandler(_issuesGrid_DataError);

            // The issues pane, filter toolbar and fix column stay hidden; _assess_Click is what
            // uncollapses the pane and shows the filter.
            _treeSplitContainer.Panel2Collapsed = true;
            _issuesFilter.Visible = false;
            _fixColumn.Visible = false;

            // The dialogs are opened from Load rather than the constructor, so they have a created
            // form to own them.
            Load += new EventHandler(DBScan_Load);
        }

        #region Screen Event Handlers

        /// <summary>
        /// Run the initial loader, show settings etc.
        /// </summary>
        /// <remarks>
        /// THis is done here because of the error handling issues with 
        /// web services and drawing.
        /// </remarks>
        private void DBScan_Load(object sender, EventArgs e)
        {
            // Re-posts the same handler to the UI thread and returns, so the code below always
            // runs on the thread that owns the form.
            if (InvokeRequired)
            {
                EventHandler ev = new EventHandler(DBScan_Load);
                BeginInvoke(ev, new object[] { sender, e });
                return;
            }
            
            // When the update check returns false, or the locate dialog is cancelled, the form
            // closes without scanning.
            if (VersionLoaders.CheckForUpdates())
            {
                using (DBLocate loc = new DBLocate())
                {
                    if (loc.ShowDialog(this) == DialogResult.OK)
                    {
                        StartScan(loc.ServerName, loc.DatabaseName,
                                  loc.IsIntegrated, loc.UserName, loc.Password);
                    }
                    else
                        Close();
                }
            }
            else
                Close();
        }

        /// <summary>
        /// Capture data errors, although I don't know what it could be.
        /// </summary>
        private void _issuesGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Exception.ToString();
        }

        /// <summary>
        /// Show the details of the selected row, in the text box.
        /// </summary>
        private void _issuesGrid_SelectionChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so index 0 is the whole selection; the bound item is a
            // DataRowView because BindIssuesGrid binds a DataTable whose Issue column holds the
            // IssueBase.
            if (_issuesGrid.SelectedRows.Count > 0)
            {
                DataRowView row = (DataRowView)_issuesGrid.SelectedRows[0].DataBoundItem;
                IssueBase item = (IssueBase)row["Issue"];
                _details.Text = item.Details;
            }
            else
                _details.Text = string.Empty;

        }

        /// <summary>
        /// Go through the rows that were added, and change the cells to text cells.
        /// </summary>
        private void _issuesGrid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Covers exactly the new rows: with RowIndex 3 and RowCount 2 it visits rows 3 and 4,
            // replacing each fix cell with a new text box cell.
            for (int index = e.RowIndex; index < e.RowIndex + e.RowCount; index++)
            {
                DataGridViewRow row = _issuesGrid.Rows[index];
                row.Cells[_fixColumn.Index] = new DataGridViewTextBoxCell();
            }
        }

        /// <summary>
        /// Check for a click on a button, resolve or ignore.
        /// </summary>
        private void _issuesGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for a click on the column header, which is ignored here.
            if (e.ColumnIndex == _fixColumn.Index && e.RowIndex > -1)
            {
                IssueBase item = (IssueBase)((DataTable)_issuesGrid.DataSource).Rows[e.RowIndex]["Issue"];
                // Only issues carrying a Fix can be resolved; when Resolve returns false nothing
                // in the tree or grid changes.
                if (item.Fix != null)
                {
                    try
                    {
                        if (item.Resolve())
                        {
                            // the script
                            _showScript.Visible = _showScript.Enabled = true;

                            // If the selected node's Tag is not a DBElement, the issue stays in
                            // its list and the view is not refreshed.
                            DBElement tag = _resultsTree.SelectedNode.Tag as DBElement;
                            if (tag != null)
                            {
                                // remove the issue
                                tag.Issues.Remove(item);

                                // Walks backwards so RemoveAt does not shift entries not yet
                                // visited; it also drops any other issue whose fix already reports
                                // Resolved.
                                for (int index = tag.Issues.Count - 1; index >= 0; index--)
                                {
                                    if (tag.Issues[index].Fix != null && tag.Issues[index].Fix.Resolved)
                                        tag.Issues.RemoveAt(index);
                                }

                                // The element's highest severity may have dropped, so the filter
                                // is reapplied from the database node down and may remove nodes
                                // now outside the checked severities.
                                RefreshTreeFilter(_databaseNode);

                                // just force a refresh
                                _issuesGrid.DataSource = null;
                                // Calling the AfterSelect handler directly rebuilds the grid from
                                // the remaining issues of the selected node.
                                _resultsTree_AfterSelect(_resultsTree, new TreeViewEventArgs(_resultsTree.SelectedNode));
                            }
                        }
                    }
                    catch (DataException x)
                    {
                        // Only DataException is caught and reported with the issue's description;
                        // any other exception from Resolve propagates out of the click handler.
                        ExceptionHandler.HandleException("Error attempting to fix issue: " + item.Description, x, true);
                    }
                }
            }
            else if (e.ColumnIndex == _ignoreColumn.Index)
            {
                List<IssueBase> items = (List<IssueBase>)_issuesGrid.DataSource;
                IssueBase item = items[e.RowIndex];
            }
        }

        #endregion

        #region UI Related functions

        /// <summary>
        /// Bind the issues to the grid.
        /// </summary>
        private void BindIssuesGrid(DBElement element)
        {
            // A fresh table is built on every selection; Description and Severity feed grid
            // columns by DataPropertyName, while the Issue column keeps the object for
            // SelectionChanged and CellClick to read back.
            DataTable table = new DataTable();
            table.Columns.Add("Description");
            table.Columns.Add("Details");
            table.Columns.Add("Severity");
            table.Columns.Add("HasFix", typeof(bool));
            table.Columns.Add("Issue", typeof(IssueBase));

            foreach (IssueBase issue in element.Issues)
                table.Rows.Add(issue.Description, issue.Details, issue.Severity.ToString(), issue.Fix != null, issue);

            // Binding raises RowsAdded for the new rows, which replaces their fix cells before the
            // sort.
            _issuesGrid.DataSource = table;
            _issuesGrid.Sort(_severityColumn, ListSortDirection.Ascending);
        }

        #endregion

        #region Event Handlers
        private void StartScan(string server, string dbName, 
                                bool isIntegratedLogin, string usr, string pwd)
        {
            // make the status visible
            _progress.Visible = true;
            _cancel.Visible = true;
            // Ends the tree panel 10 pixels above the progress bar so the bar and cancel button
            // are visible; with the designer layout that is 463 - 10 - 7 = 446 pixels high.
            _treeSplitContainer.Size = new Size(_treeSplitContainer.Size.Width, (_progress.Location.Y - 10) - _treeSplitContainer.Top);

            // These stay disabled until ScanCompleted re-enables them, so no second scan, assess
            // or report starts from them mid-scan.
            _assess.Enabled = false;
            _select.Enabled = false;
            _report.Visible = _report.Enabled = false;
            _showScript.Visible = _showScript.Enabled = false;

            // Hides the issues pane and filter left over from a previous assessment.
            _treeSplitContainer.Panel2Collapsed = true;
            _issuesFilter.Visible = false;
            // Mono lays a ToolStrip out again only when asked, after its items are shown or hidden.
            _menuToolbar.PerformLayout();

            // clear the current nodes.
            _resultsTree.Nodes.Clear();

            // add a new root node showing where we are.
            TreeNode node = new TreeNode(server);
            // IndexOfKey looks up the key names given in InitializeComponent; a name missing there
            // would yield -1.
            node.SelectedImageIndex = node.ImageIndex = _treeImages.Images.IndexOfKey("Server");
            _resultsTree.Nodes.Add(node);

            // create a server element to bind
            DBServer element = new DBServer(server);
            // Two-way link: the node reaches its element through Tag and the element reaches its
            // node through its own Tag.
            node.Tag = element;
            element.Tag = node;

            // add a database node showing where we are.
            _databaseNode = new TreeNode(dbName);
            _databaseNode.SelectedImageIndex = _databaseNode.ImageIndex = _treeImages.Images.IndexOfKey("Database");
            node.Nodes.Add(_databaseNode);

            // create a database element to bind
            DBDatabaseInstance database = new DBDatabaseInstance();
            _databaseNode.Tag = database;
            database.Tag = _databaseNode;
            // add it to the global list of dbs.
            element.Databases.Add(database);
            // The server link, name and credentials travel with the database instance handed to
            // the controller.
            database.Server = element;
            database.Name = dbName;
            database.IsIntegratedSecurity = isIntegratedLogin;
            database.UserName = usr;
            database.Password = pwd;

            node.Expand();

            // now do the scan
            _controller = new ScanController();
            // Handlers are attached before StartScan so events raised during the scan reach this
            // form.
            _controller.StatusUpdated += new ScanController.StatusUpdatedHandler(_controller_StatusUpdated);
            _controller.IssueFound += new ScanController.IssueFoundHandler(_controller_IssueFound);
            _controller.ScanCompleted += new EventHandler(_controller_ScanCompleted);
            _controller.StartScan(database, this);

            // Update the binding with the tables.
            _databaseNode.Tag = _controller.DatabaseInstance;

        }

        /// <summary>
        /// Scan completed.
        /// </summary>
        private void _controller_ScanCompleted(object sender, EventArgs e)
        {
            // Re-posts to the UI thread before touching any control.
            if (this.InvokeRequired)
            {
                EventHandler ev = new EventHandler(_controller_ScanCompleted);
                this.BeginInvoke(ev, new Object[] { sender, e });
                return;
            }

            // make the status visible
            _progress.Visible = false;
            _cancel.Visible = false;
            _report.Enabled = true;
            _select.Enabled = true;
            _assess.Enabled = true;

            // Stretches the tree panel back down to the progress bar's bottom edge now that the
            // bar is hidden: 463 + 23 - 7 = 479 pixels with the designer layout.
            _treeSplitContainer.Size = new Size(_treeSplitContainer.Size.Width, _progress.Bottom - _treeSplitContainer.Top);

            // Node 0 is the server root added by StartScan.
            _resultsTree.Nodes[0].Expand();
            _databaseNode.Expand();
        }

        private void _controller_IssueFound(IssueBase item)
        {
            if (InvokeRequired)
            {
                ScanController.IssueFoundHandler handler = new ScanController.IssueFoundHandler(_controller_IssueFound);
                BeginInvoke(handler, new object[] { item });
                return;
            }
            
            // put the node associated with the item.
            item.Locate(this);

            // make sure we are expanded
            if (!_databaseNode.IsExpanded)
                _databaseNode.Expand();

        }

        /// <summary>
        /// Add stats
        /// </summary>
        private void _controller_StatusUpdated(string msg, int progress)
        {
            if (InvokeRequired)
            {
                ScanController.StatusUpdatedHandler handler = new ScanController.StatusUpdatedHandler(_controller_StatusUpdated);
                BeginInvoke(handler, new object[] { msg, progress });
                return;
            }

            _statusText.Text = msg;
            // ProgressBar throws ArgumentOutOfRangeException for a value outside its Minimum and
            // Maximum, which the designer leaves at 0 and 100.
            _progress.Value = progress;
        }

        /// <summary>
        /// Cancel it.
        /// </summary>
        private void _cancel_Click(object sender, EventArgs e)
        {
            _controller.StopScan();
        }

        /// <summary>
        /// Bind issue data to the grid.
        /// </summary>
        private void _resultsTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Nodes whose Tag is not a DBElement clear the grid instead of binding it.
            DBElement element = e.Node.Tag as DBElement;
            if (element != null)
                BindIssuesGrid(element);
            else
                _issuesGrid.DataSource = null;
        }

        private void _showScript_Click(object sender, EventArgs e)
        {
            using (ShowScript script = new ShowScript())
            {
                // Shows the text gathered in the database instance's Writer in a modal dialog that
                // is disposed afterwards.
                script.Script = ((DBDatabaseInstance)_databaseNode.Tag).Writer.ToString();
                script.ShowDialog(this);
            }
        }

        /// <summary>
        /// Create a quick, simple summary off all the issues and create a Html page from it.
        /// </summary>
        private void _report_Click(object sender, EventArgs e)
        {
            // The page is built as an XmlDocument through the AppendElement and AppendAttribute
            // extensions, so text set through InnerText is escaped for the markup.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", null, null));
            XmlElement html = doc.AppendElement("html");
            XmlElement head = html.AppendElement("head");
            XmlElement style = head.AppendElement("style");
            style.AppendAttribute("type", "text/css");
            style.InnerText = "body{ font-family: Verdana, Arial, Sans-Serif; }\r\n" +
                                ".hdr{ text-align: center; background-color: #CCCCFF; }\r\n" +
                                ".row{  }\r\n" +
                                ".arow{ background-color: #DDDDDD; }";

            XmlElement body = html.AppendElement("body");

            // put the TRIAL field
            XmlElement watermark = body.AppendElement("div");
            // An absolutely positioned div covering the page carries the large italic TRIAL text
            // over the results table.
            watermark.AppendAttribute("style", "width:100%;height:100%;" +
                                                "font-size:xx-large; position:absolute;" +
                                                "left:5px;top:5px; font-style: italic; font-weight: bold; font-family: 'Arial Black'; " +
                                                "text-transform: uppercase; vertical-align: middle; text-align: center;");
            // InnerXml parses the markup, so the breaks become real elements that push the text
            // down.
            watermark.InnerXml = "<br /><br/><br/>TRIAL";

            XmlElement results = body.AppendElement("table");
            results.AppendAttribute("border", "1");
            results.AppendAttribute("cellpadding", "3");
            results.AppendAttribute("cellspacing", "0");

            XmlElement tr = results.AppendElement("tr");
            tr.AppendAttribute("style", "background_color:LightGrey;");
            XmlElement td = tr.AppendElement("td");
            td.AppendAttribute("class", "hdr");
            td.InnerText = "Location";

            td = tr.AppendElement("td");
            td.AppendAttribute("class", "hdr");
            td.InnerText = "Issue";

            td = tr.AppendElement("td");
            td.AppendAttribute("class", "hdr");
            td.InnerText = "Description";

            // Reads the tree, not the controller, and only two levels of it: elements directly
            // below the database node and their children, so nodes removed by the filter are left
            // out of the report.
            foreach (TreeNode node in _databaseNode.Nodes)
            {
                DBElement dbElement = node.Tag as DBElement;
                if (dbElement != null)
                {
                    foreach (IssueBase issue in dbElement.Issues)
                    {
                        tr = results.AppendElement("tr");

                        td = tr.AppendElement("td");
                        // The class follows the table's child count, header row included: the
                        // first issue row makes it 2 and gets "row", the second 3 and gets "arow";
                        // cells go into tr, so all three cells of a row share a class.
                        td.AppendAttribute("class", ((results.ChildNodes.Count % 2) == 0 ? "row" : "arow"));
                        td.InnerText = dbElement.ToString();

                        td = tr.AppendElement("td");
                        td.AppendAttribute("class", ((results.ChildNodes.Count % 2) == 0 ? "row" : "arow"));
                        td.InnerText = issue.Description;

                        td = tr.AppendElement("td");
                        td.AppendAttribute("class", ((results.ChildNodes.Count % 2) == 0 ? "row" : "arow"));
                        td.InnerText = issue.Details;
                    }

                    foreach (TreeNode child in node.Nodes)
                    {
                        DBElement childElement = child.Tag as DBElement;
                        if (childElement != null)
                        {
                            foreach (IssueBase issue in childElement.Issues)
                            {
                                tr = results.AppendElement("tr");

                                td = tr.AppendElement("td");
                                td.AppendAttribute("class", ((results.ChildNodes.Count % 2) == 0 ? "row" : "arow"));
                                td.InnerText = childElement.ToString();

                                td = tr.AppendElement("td");
                                td.AppendAttribute("class", ((results.ChildNodes.Count % 2) == 0 ? "row" : "arow"));
                                td.InnerText = issue.Description;

                                td = tr.AppendElement("td");
                                td.AppendAttribute("class", ((results.ChildNodes.Count % 2) == 0 ? "row" : "arow"));
                                td.InnerText = issue.Details;
                            }
                        }
                    }
                }
            }

            // Resolved against the current working directory and overwritten on each report.
            string fileName = System.IO.Path.GetFullPath("report.htm");
            using(System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName))
            {
                writer.Write(doc.OuterXml);
                writer.Close();
            }

            // Process.Start with a file path opens it in the program associated with .htm files.
            // Mono's shell execute does not open documents, so on Unix the desktop's xdg-open does.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + fileName + "\"");
            else
                Process.Start(fileName);
        }

        /// <summary>
        /// Unlike the Load handler, cancelling this dialog keeps the form open with its current
        /// results.
        /// </summary>
        private void _select_Click(object sender, EventArgs e)
        {
            using (DBLocate loc = new DBLocate())
            {
                if (loc.ShowDialog(this) == DialogResult.OK)
                {
                    StartScan(loc.ServerName, loc.DatabaseName,
                                loc.IsIntegrated, loc.UserName, loc.Password);
                }
            }
        }
        #endregion

        #region INodeDataLocator Members

        /// <summary>
        /// May be called off the UI thread, so it re-posts itself; senders of any type other than
        /// table, column or stored procedure are ignored.
        /// </summary>
        public void PlaceNodeData(object sender, EventArgs args)
        {
            if (InvokeRequired)
            {
                MethodInvoker mi = delegate { PlaceNodeData(sender, args); };
                this.BeginInvoke(mi);
                return;
            }

            if (sender is DBTable)
                FindOrCreateNode((DBTable)sender);
            else if (sender is DBColumn)
                FindOrCreateNode((DBColumn)sender);
            else if (sender is DBStoredProcedure)
                FindOrCreateNode((DBStoredProcedure)sender);
        }

        /// <summary>
        /// Looks for an existing node among the database node's direct children whose Tag equals
        /// the table; otherwise creates one, inserts it in name order and links node and table both
        /// ways.
        /// </summary>
        public DBTable FindOrCreateNode(DBTable table)
        {
            DBTable found = null;

            // see if we have it.
            foreach (TreeNode item in _databaseNode.Nodes)
            {
                DBTable tag = item.Tag as DBTable;
                if (tag != null && tag == table)
                {
                    found = tag;
                    break;
                }
            }
            if (found == null)
            {
                TreeNode tableNode = new TreeNode(table.Name);
                tableNode.SelectedImageIndex = tableNode.ImageIndex = _treeImages.Images.IndexOfKey("Table");

                bool isAdded = false;
                for (int index = 0; index < _databaseNode.Nodes.Count; index++)
                {
                    // Inserts before the first sibling whose text sorts after the new name using
                    // culture-aware CompareTo: with children Accounts and Orders, Customers goes
                    // in at index 1; tables and stored procedures share this one ordered list.
                    if (_databaseNode.Nodes[index].Text.CompareTo(tableNode.Text) > 0)
                    {
                        _databaseNode.Nodes.Insert(index, tableNode);
                        isAdded = true;
                        break;
                    }
                }
                // When no sibling sorts after the name, the node goes at the end, which also
                // covers an empty list.
                if (!isAdded)
                    _databaseNode.Nodes.Add(tableNode);
                found = table;
                tableNode.Tag = found;
                found.Tag = tableNode;
            }
            return found;
        }

        /// <summary>
        /// Same search, sorted insertion and two-way linking as the table overload, with the Script
        /// image.
        /// </summary>
        public DBStoredProcedure FindOrCreateNode(DBStoredProcedure sproc)
        {
            DBStoredProcedure found = null;

            // see if we have it.
            foreach (TreeNode item in _databaseNode.Nodes)
            {
                DBStoredProcedure tag = item.Tag as DBStoredProcedure;
                if (tag != null && tag == sproc)
                {
                    found = tag;
                    break;
                }
            }
            if (found == null)
            {
                TreeNode sprocNode = new TreeNode(sproc.Name);
                sprocNode.SelectedImageIndex = sprocNode.ImageIndex = _treeImages.Images.IndexOfKey("Script");

                bool isAdded = false;
                for (int index = 0; index < _databaseNode.Nodes.Count; index++)
                {
                    if (_databaseNode.Nodes[index].Text.CompareTo(sprocNode.Text) > 0)
                    {
                        _databaseNode.Nodes.Insert(index, sprocNode);
                        isAdded = true;
                        break;
                    }
                }
                if (!isAdded)
                    _databaseNode.Nodes.Add(sprocNode);
                found = sproc;
                sprocNode.Tag = found;
                found.Tag = sprocNode;
            }
            return found;
        }

        /// <summary>
        /// Makes sure the owning table has a node first; the table's Tag is then that TreeNode,
        /// whose children are searched and extended.
        /// </summary>
        public DBColumn FindOrCreateNode(DBColumn column)
        {
            DBTable table = FindOrCreateNode(column.Table);
            // find it if it exists
            TreeNode tableNode = (TreeNode)table.Tag;
            DBColumn found = null;
            foreach (TreeNode item in tableNode.Nodes)
            {
                DBColumn tag = item.Tag as DBColumn;
                if (tag != null && tag == column)
                {
                    found = tag;
                    break;
                }
            }
            if (found == null)
            {
                TreeNode columnNode = new TreeNode(column.Name);

                // format it accordingly.
                if(column.Table.PrimaryKey != null && column.Table.PrimaryKey.Column == column)
                {
                    columnNode.SelectedImageIndex = columnNode.ImageIndex = _treeImages.Images.IndexOfKey("PrimaryKey");
                }
                else if(column.ForeignKey != null)
                {
                    columnNode.SelectedImageIndex = columnNode.ImageIndex = _treeImages.Images.IndexOfKey("ForeignKey");
                }
                else if (column.DataType.IsStringType)
                {
                   columnNode.SelectedImageIndex = columnNode.ImageIndex = _treeImages.Images.IndexOfKey("TextColumn");
                }
                else if (column.DataType.IsNumericType)
                {
                    columnNode.SelectedImageIndex = columnNode.ImageIndex = _treeImages.Images.IndexOfKey("NumericColumn");
                }
                else if (column.DataType.TypeName == DBColumnType.DBTypeName.DateTime)
                {
                    columnNode.SelectedImageIndex = columnNode.ImageIndex = _treeImages.Images.IndexOfKey("DateColumn");
                }
                else
                    columnNode.SelectedImageIndex = columnNode.ImageIndex = _treeImages.Images.IndexOfKey("Column");

                // add it to the collection.
                bool isAdded = false;
                // Same ordered insertion as for tables, here among the table's column nodes.
                for (int index = 0; index < tableNode.Nodes.Count; index++)
                {
                    if (tableNode.Nodes[index].Text.CompareTo(columnNode.Text) > 0)
                    {
                        tableNode.Nodes.Insert(index, columnNode);
                        isAdded = true;
                        break;
                    }
                }
                if (!isAdded)
                    tableNode.Nodes.Add(columnNode);

                found = column;
                columnNode.Tag = found;
                found.Tag = columnNode;
            }
            return found;
        }
        #endregion

        /// <summary>
        /// Reruns the tests over the database instance from the current scan after wiping earlier
        /// issues, so results do not pile up across runs.
        /// </summary>
        private void _assess_Click(object sender, EventArgs e)
        {
            // make the status visible
            _progress.Visible = true;
            _cancel.Visible = true;
            _treeSplitContainer.Size = new Size(_treeSplitContainer.Size.Width, (_progress.Location.Y - 10) - _treeSplitContainer.Top);

            _select.Enabled = false;
            _report.Enabled = false;
            _showScript.Enabled = false;

            _controller.DatabaseInstance.ClearIssues();
            _controller.RunTests();

            // The status controls are hidden again as soon as RunTests returns.
            _progress.Visible = false;
            _cancel.Visible = false;
            _report.Visible = _report.Enabled = true;
            _select.Visible = _select.Enabled = true;

            _issuesFilter.Visible = true;
            _menuToolbar.PerformLayout();
            _issuesFilter.PerformLayout();
            // The tree reaches down to the bottom of the content panel that holds it, where the
            // status strip starts.
            _treeSplitContainer.Size = new Size(_treeSplitContainer.Size.Width, (toolStripContainer1.ContentPanel.Height - 12) - _treeSplitContainer.Top);
            // Opens the issues pane for the first time after an assessment.
            _treeSplitContainer.Panel2Collapsed = false;
        }

        #region UI Filter related

        private void _showIssuesNone_Click(object sender, EventArgs e)
        {
            // Mono's TreeView can misplace its rows when nodes are removed outside
            // BeginUpdate/EndUpdate.
            _resultsTree.BeginUpdate();
            // CheckOnClick flips Checked before Click is raised, so Checked here holds the new
            // state of the button.
            if (_showIssuesNone.Checked)
                ShowTreeNodes(IssueBase.IssueSeverity.None);
            else
                HideTreeNodes(_databaseNode, IssueBase.IssueSeverity.None);
            _resultsTree.EndUpdate();
        }

        private void _showIssuesMinor_Click(object sender, EventArgs e)
        {
            _resultsTree.BeginUpdate();
            if (_showIssuesMinor.Checked)
                ShowTreeNodes(IssueBase.IssueSeverity.Minor);
            else
                HideTreeNodes(_databaseNode, IssueBase.IssueSeverity.Minor);
            _resultsTree.EndUpdate();
        }

        private void _showIssuesIntermediate_Click(object sender, EventArgs e)
        {
            _resultsTree.BeginUpdate();
            if(_showIssuesIntermediate.Checked)
                ShowTreeNodes(IssueBase.IssueSeverity.Intermediate);
            else
                HideTreeNodes(_databaseNode, IssueBase.IssueSeverity.Intermediate);
            _resultsTree.EndUpdate();
        }

        private void _showIssuesCritical_Click(object sender, EventArgs e)
        {
            _resultsTree.BeginUpdate();
            if (_showIssuesCritical.Checked)
                ShowTreeNodes(IssueBase.IssueSeverity.Critical);
            else
                HideTreeNodes(_databaseNode, IssueBase.IssueSeverity.Critical);
            _resultsTree.EndUpdate();
        }

        /// <summary>
        /// Re-adds nodes of the given severity that are currently absent, meaning their Tag is
        /// null. A table's severity is the highest over its own issues and its columns' issues;
        /// matching columns are added, which also adds their table. A table alone is added only
        /// when none of its columns was added in this call and its combined severity matches: a
        /// table with a Minor issue and a Critical column is added by Critical, not by Minor.
        /// </summary>
        private void ShowTreeNodes(IssueBase.IssueSeverity severity)
        {
            foreach (DBTable table in _controller.DatabaseInstance.Tables.Values)
            {
                IssueBase.IssueSeverity tableSeverity = IssueBase.IssueSeverity.None;
                foreach (IssueBase issue in table.Issues)
                {
                    if (issue.Severity > tableSeverity)
                        tableSeverity = issue.Severity;
                }

                bool isNoCols = true;
                foreach (DBColumn column in table.Columns.Values)
                {
                    IssueBase.IssueSeverity colSeverity = IssueBase.IssueSeverity.None;
                    foreach (IssueBase issue in column.Issues)
                    {
                        if (issue.Severity > colSeverity)
                            colSeverity = issue.Severity;
                    }

                    if (colSeverity > tableSeverity)
                        tableSeverity = colSeverity;

                    if (colSeverity == severity && column.Tag == null)
                    {
                        FindOrCreateNode(column);
                        isNoCols = false;
                    }
                }

                if (isNoCols && tableSeverity == severity && table.Tag == null)
                    FindOrCreateNode(table);
            }

            // Stored procedures have no children, so only their own highest issue severity is
            // compared.
            foreach (DBStoredProcedure sproc in _controller.DatabaseInstance.StoredProcedures.Values)
            {
                IssueBase.IssueSeverity sprocSeverity = IssueBase.IssueSeverity.None;
                foreach (IssueBase issue in sproc.Issues)
                {
                    if (issue.Severity > sprocSeverity)
                        sprocSeverity = issue.Severity;
                }

                if (sprocSeverity == severity && sproc.Tag == null)
                    FindOrCreateNode(sproc);
            }
        }

        /// <summary>
        /// Removes leaf nodes of the given severity, or of any severity whose button is unchecked,
        /// and returns the highest severity found in the subtree. It walks children backwards so
        /// removals do not skip siblings, and recurses first so a parent whose children were all
        /// removed is judged as a leaf by its own issues.
        /// </summary>
        private IssueBase.IssueSeverity HideTreeNodes(TreeNode parent, IssueBase.IssueSeverity severity)
        {
            IssueBase.IssueSeverity highestFound = IssueBase.IssueSeverity.None;
            for (int index = parent.Nodes.Count - 1; index >= 0; index--)
            {
                IssueBase.IssueSeverity itemSeverity = IssueBase.IssueSeverity.None;
                TreeNode node = parent.Nodes[index];

                DBElement tag = node.Tag as DBElement;
                if (tag != null)
                {
                    foreach (IssueBase issue in tag.Issues)
                    {
                        if (issue.Severity > itemSeverity)
                            itemSeverity = issue.Severity;
                    }
                }

                IssueBase.IssueSeverity highCol = HideTreeNodes(node, severity);

                if (node.Nodes.Count == 0)
                {
                    if (itemSeverity == severity)
                    {
                        // Clearing the element's Tag marks it as absent, which is what
                        // ShowTreeNodes and FindOrCreateNode test for later.
                        tag.Tag = null;
                        node.Remove();
                    }
                    else
                    {
                        switch (itemSeverity)
                        {
                            case IssueBase.IssueSeverity.None:
                                if(!_showIssuesNone.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                            case IssueBase.IssueSeverity.Minor:
                                if(!_showIssuesMinor.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                            case IssueBase.IssueSeverity.Intermediate:
                                if(!_showIssuesIntermediate.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                            case IssueBase.IssueSeverity.Critical:
                                if(!_showIssuesCritical.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                        }
                    }
                }

                // The returned severity combines a node's own issues with its descendants',
                // removed or not.
                if (highCol > itemSeverity)
                    itemSeverity = highCol;

                if (itemSeverity > highestFound)
                    highestFound = itemSeverity;
            }
            return highestFound;
        }

        /// <summary>
        /// Prunes every leaf whose highest issue severity has its filter button unchecked, deepest
        /// nodes first and backwards, so parents emptied by the pass are judged too. Leaves without
        /// a DBElement tag are kept, and a severity outside the four known ones throws.
        /// </summary>
        private void RefreshTreeFilter(TreeNode parent)
        {
            for (int index = parent.Nodes.Count - 1; index >= 0; index--)
            {
                TreeNode node = parent.Nodes[index];
                RefreshTreeFilter(node);

                if(node.Nodes.Count == 0)
                {
                    IssueBase.IssueSeverity itemSeverity = IssueBase.IssueSeverity.None;
                    DBElement tag = node.Tag as DBElement;
                    if (tag != null)
                    {
                        foreach (IssueBase issue in tag.Issues)
                        {
                            if (issue.Severity > itemSeverity)
                                itemSeverity = issue.Severity;
                        }

                        switch (itemSeverity)
                        {
                            case IssueBase.IssueSeverity.None:
                                if (!_showIssuesNone.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                            case IssueBase.IssueSeverity.Minor:
                                if (!_showIssuesMinor.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                            case IssueBase.IssueSeverity.Intermediate:
                                if (!_showIssuesIntermediate.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                            case IssueBase.IssueSeverity.Critical:
                                if (!_showIssuesCritical.Checked)
                                {
                                    tag.Tag = null;
                                    node.Remove();
                                }
                                break;
                            default:
                                throw new ApplicationException("Unrecognized severity: " + itemSeverity.ToString());
                        }
                    }
                }
            }
        }

        #endregion

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Modal, and disposed when closed.
            using (About about = new About())
                about.ShowDialog();
        }

        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Registration registration = new Registration();
            // Shown modally and owned by this form.
            registration.ShowDialog(this);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Owns the ImageList created in InitializeComponent and is disposed by Dispose.
        /// </summary>
        private IContainer components;
        private StatusStrip _statusContainer;
        private ToolStripStatusLabel _statusText;
        private ProgressBar _progress;
        private Button _cancel;
        private TreeView _resultsTree;
        private SplitContainer _treeSplitContainer;
        private SplitContainer splitContainer2;
        private DataGridView _issuesGrid;
        private TextBox _details;
        private ToolStrip _menuToolbar;
        private ToolStripButton _showScript;
        private ToolStripButton _report;
        private ToolStripButton _select;
        private ImageList _treeImages;
        private ToolStripButton _assess;
        private ToolStripContainer toolStripContainer1;
        private ToolStrip _issuesFilter;
        private ToolStripButton _showIssuesNone;
        private ToolStripButton _showIssuesMinor;
        private ToolStripButton _showIssuesIntermediate;
        private ToolStripButton _showIssuesCritical;
        private ToolStripDropDownButton _help;
        private ToolStripMenuItem registerToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private DataGridViewTextBoxColumn _descriptionColumn;
        /// <summary>
        /// Its sort mode is Programmatic, so only the Sort call in BindIssuesGrid orders the rows.
        /// </summary>
        private DataGridViewTextBoxColumn _severityColumn;
        /// <summary>
        /// Has no DataPropertyName; RowsAdded replaces its cells with text cells, and clicking one
        /// runs the fix path in CellClick.
        /// </summary>
        private DataGridViewTextBoxColumn _fixColumn;
        /// <summary>
        /// Hidden by the designer, so its click branch is not reached while it stays hidden.
        /// </summary>
        private DataGridViewButtonColumn _ignoreColumn;

        /// <summary>
        /// Disposing components also disposes the ImageList it owns before the base form disposes
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the key names given to the tree images here must match the strings
        /// passed to IndexOfKey elsewhere in the form.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DBScan));
            DataGridViewCellStyle severityCellStyle = new DataGridViewCellStyle();
            _statusContainer = new StatusStrip();
            _statusText = new ToolStripStatusLabel();
            _progress = new ProgressBar();
            _cancel = new Button();
            _resultsTree = new TreeView();
            _treeImages = new ImageList(components);
            _treeSplitContainer = new SplitContainer();
            splitContainer2 = new SplitContainer();
            _issuesGrid = new DataGridView();
            _details = new TextBox();
            _menuToolbar = new ToolStrip();
            _select = new ToolStripButton();
            _showScript = new ToolStripButton();
            _report = new ToolStripButton();
            _assess = new ToolStripButton();
            _help = new ToolStripDropDownButton();
            registerToolStripMenuItem = new ToolStripMenuItem();
            aboutToolStripMenuItem = new ToolStripMenuItem();
            toolStripContainer1 = new ToolStripContainer();
            _issuesFilter = new ToolStrip();
            _showIssuesNone = new ToolStripButton();
            _showIssuesMinor = new ToolStripButton();
            _showIssuesIntermediate = new ToolStripButton();
            _showIssuesCritical = new ToolStripButton();
            _descriptionColumn = new DataGridViewTextBoxColumn();
            _severityColumn = new DataGridViewTextBoxColumn();
            _fixColumn = new DataGridViewTextBoxColumn();
            _ignoreColumn = new DataGridViewButtonColumn();
            _statusContainer.SuspendLayout();
            _treeSplitContainer.Panel1.SuspendLayout();
            _treeSplitContainer.Panel2.SuspendLayout();
            _treeSplitContainer.SuspendLayout();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            ((ISupportInitialize)_issuesGrid).BeginInit();
            _menuToolbar.SuspendLayout();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            _issuesFilter.SuspendLayout();
            SuspendLayout();
            // 
            // _statusContainer
            // 
            _statusContainer.Items.AddRange(new ToolStripItem[] { _statusText });
            _statusContainer.Location = new Point(0, 517);
            _statusContainer.Name = "_statusContainer";
            _statusContainer.Size = new Size(857, 22);
            _statusContainer.TabIndex = 1;
            _statusContainer.Text = "statusStrip1";
            // 
            // _statusText
            // 
            _statusText.Name = "_statusText";
            _statusText.Size = new Size(38, 17);
            _statusText.Text = "Ready";
            // 
            // _progress
            // 
            _progress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _progress.Location = new Point(9, 463);
            _progress.Name = "_progress";
            _progress.Size = new Size(752, 23);
            _progress.TabIndex = 2;
            _progress.Visible = false;
            // 
            // _cancel
            // 
            _cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _cancel.CausesValidation = false;
            _cancel.Image = (Image)resources.GetObject("_cancel.Image");
            _cancel.Location = new Point(767, 462);
            _cancel.Name = "_cancel";
            _cancel.Size = new Size(75, 24);
            _cancel.TabIndex = 3;
            _cancel.Text = "Cancel";
            _cancel.TextImageRelation = TextImageRelation.ImageBeforeText;
            _cancel.UseVisualStyleBackColor = true;
            _cancel.Visible = false;
            _cancel.Click += new EventHandler(_cancel_Click);
            // 
            // _resultsTree
            // 
            _resultsTree.CausesValidation = false;
            _resultsTree.Dock = DockStyle.Fill;
            _resultsTree.HideSelection = false;
            _resultsTree.ImageIndex = 0;
            _resultsTree.ImageList = _treeImages;
            _resultsTree.Location = new Point(0, 0);
            _resultsTree.Name = "_resultsTree";
            _resultsTree.SelectedImageIndex = 0;
            _resultsTree.ShowRootLines = false;
            _resultsTree.Size = new Size(275, 449);
            _resultsTree.TabIndex = 4;
            // 
            // _treeImages
            // 
            _treeImages.ImageStream = (ImageListStreamer)resources.GetObject("_treeImages.ImageStream");
            _treeImages.TransparentColor = Color.Transparent;
            _treeImages.Images.SetKeyName(0, "ForeignKey");
            _treeImages.Images.SetKeyName(1, "PrimaryKey");
            _treeImages.Images.SetKeyName(2, "Server");
            _treeImages.Images.SetKeyName(3, "Database");
            _treeImages.Images.SetKeyName(4, "Table");
            _treeImages.Images.SetKeyName(5, "Column");
            _treeImages.Images.SetKeyName(6, "DateColumn");
            _treeImages.Images.SetKeyName(7, "TextColumn");
            _treeImages.Images.SetKeyName(8, "NumericColumn");
            _treeImages.Images.SetKeyName(9, "View");
            _treeImages.Images.SetKeyName(10, "Script");
            _treeImages.Images.SetKeyName(11, "Index");
            _treeImages.Images.SetKeyName(12, "Critical");
            // 
            // _treeSplitContainer
            // 
            _treeSplitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _treeSplitContainer.Location = new Point(12, 7);
            _treeSplitContainer.Name = "_treeSplitContainer";
            _treeSplitContainer.Panel1.Controls.Add(_resultsTree);
            _treeSplitContainer.Panel2.Controls.Add(splitContainer2);
            _treeSplitContainer.Size = new Size(830, 449);
            _treeSplitContainer.SplitterDistance = 275;
            _treeSplitContainer.TabIndex = 5;
            // 
            // splitContainer2
            // 
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Location = new Point(0, 0);
            splitContainer2.Name = "splitContainer2";
            splitContainer2.Orientation = Orientation.Horizontal;
            splitContainer2.Panel1.Controls.Add(_issuesGrid);
            splitContainer2.Panel2.Controls.Add(_details);
            splitContainer2.Size = new Size(551, 449);
            splitContainer2.SplitterDistance = 152;
            splitContainer2.TabIndex = 0;
            // 
            // _issuesGrid
            // 
            _issuesGrid.AllowUserToAddRows = false;
            _issuesGrid.AllowUserToDeleteRows = false;
            _issuesGrid.AllowUserToResizeRows = false;
            _issuesGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _issuesGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _issuesGrid.Columns.AddRange(new DataGridViewColumn[] { _descriptionColumn, _severityColumn, _fixColumn, _ignoreColumn });
            _issuesGrid.Dock = DockStyle.Fill;
            _issuesGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            _issuesGrid.Location = new Point(0, 0);
            _issuesGrid.MultiSelect = false;
            _issuesGrid.Name = "_issuesGrid";
            _issuesGrid.ReadOnly = true;
            _issuesGrid.RowHeadersVisible = false;
            _issuesGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _issuesGrid.Size = new Size(551, 152);
            _issuesGrid.StandardTab = true;
            _issuesGrid.TabIndex = 0;
            // 
            // _details
            // 
            _details.Dock = DockStyle.Fill;
            _details.Location = new Point(0, 0);
            _details.Multiline = true;
            _details.Name = "_details";
            _details.ReadOnly = true;
            _details.Size = new Size(551, 293);
            _details.TabIndex = 0;
            // 
            // _menuToolbar
            // 
            _menuToolbar.Dock = DockStyle.None;
            _menuToolbar.Items.AddRange(new ToolStripItem[] { _select, _showScript, _report, _assess, _help });
            _menuToolbar.Location = new Point(3, 0);
            _menuToolbar.Name = "_menuToolbar";
            _menuToolbar.Size = new Size(206, 25);
            _menuToolbar.TabIndex = 6;
            // 
            // _select
            // 
            _select.Image = (Image)resources.GetObject("_select.Image");
            _select.ImageTransparentColor = Color.Magenta;
            _select.Name = "_select";
            _select.Size = new Size(105, 22);
            _select.Text = "Select Database";
            _select.Click += new EventHandler(_select_Click);
            // 
            // _showScript
            // 
            _showScript.Enabled = false;
            _showScript.Image = (Image)resources.GetObject("_showScript.Image");
            _showScript.ImageTransparentColor = Color.Magenta;
            _showScript.Name = "_showScript";
            _showScript.Size = new Size(83, 22);
            _showScript.Text = "Show Script";
            _showScript.Visible = false;
            _showScript.Click += new EventHandler(_showScript_Click);
            // 
            // _report
            // 
            _report.Enabled = false;
            _report.Image = (Image)resources.GetObject("_report.Image");
            _report.ImageTransparentColor = Color.Magenta;
            _report.Name = "_report";
            _report.Size = new Size(89, 22);
            _report.Text = "Show Report";
            _report.Visible = false;
            _report.Click += new EventHandler(_report_Click);
            // 
            // _assess
            // 
            _assess.Image = (Image)resources.GetObject("_assess.Image");
            _assess.ImageTransparentColor = Color.Magenta;
            _assess.Name = "_assess";
            _assess.Size = new Size(60, 22);
            _assess.Text = "Assess";
            _assess.Click += new EventHandler(_assess_Click);
            // 
            // _help
            // 
            _help.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _help.DropDownItems.AddRange(new ToolStripItem[] { registerToolStripMenuItem, aboutToolStripMenuItem });
            _help.Image = (Image)resources.GetObject("_help.Image");
            _help.ImageTransparentColor = Color.Magenta;
            _help.Name = "_help";
            _help.Size = new Size(29, 22);
            _help.Text = "Help";
            // 
            // registerToolStripMenuItem
            // 
            registerToolStripMenuItem.Name = "registerToolStripMenuItem";
            registerToolStripMenuItem.Size = new Size(143, 22);
            registerToolStripMenuItem.Text = "Registration";
            registerToolStripMenuItem.Click += new EventHandler(registerToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new Size(143, 22);
            aboutToolStripMenuItem.Text = "About";
            aboutToolStripMenuItem.Click += new EventHandler(aboutToolStripMenuItem_Click);
            // 
            // toolStripContainer1
            // 
            toolStripContainer1.ContentPanel.Controls.Add(_treeSplitContainer);
            toolStripContainer1.ContentPanel.Controls.Add(_cancel);
            toolStripContainer1.ContentPanel.Controls.Add(_progress);
            toolStripContainer1.ContentPanel.Size = new Size(857, 492);
            toolStripContainer1.Dock = DockStyle.Fill;
            toolStripContainer1.Location = new Point(0, 0);
            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.Size = new Size(857, 517);
            toolStripContainer1.TabIndex = 7;
            toolStripContainer1.Text = "toolStripContainer1";
            toolStripContainer1.TopToolStripPanel.Controls.Add(_menuToolbar);
            toolStripContainer1.TopToolStripPanel.Controls.Add(_issuesFilter);
            // 
            // _issuesFilter
            // 
            _issuesFilter.Dock = DockStyle.None;
            _issuesFilter.Items.AddRange(new ToolStripItem[] { _showIssuesNone, _showIssuesMinor, _showIssuesIntermediate, _showIssuesCritical });
            _issuesFilter.Location = new Point(528, 0);
            _issuesFilter.Name = "_issuesFilter";
            _issuesFilter.Size = new Size(104, 25);
            _issuesFilter.TabIndex = 6;
            _issuesFilter.Text = "toolStrip1";
            // 
            // _showIssuesNone
            // 
            _showIssuesNone.Checked = true;
            _showIssuesNone.CheckOnClick = true;
            _showIssuesNone.CheckState = CheckState.Checked;
            _showIssuesNone.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _showIssuesNone.Image = (Image)resources.GetObject("_showIssuesNone.Image");
            _showIssuesNone.ImageTransparentColor = Color.Magenta;
            _showIssuesNone.Name = "_showIssuesNone";
            _showIssuesNone.Size = new Size(23, 22);
            _showIssuesNone.Text = "No Issues";
            _showIssuesNone.TextAlign = ContentAlignment.MiddleRight;
            _showIssuesNone.Click += new EventHandler(_showIssuesNone_Click);
            // 
            // _showIssuesMinor
            // 
            _showIssuesMinor.Checked = true;
            _showIssuesMinor.CheckOnClick = true;
            _showIssuesMinor.CheckState = CheckState.Checked;
            _showIssuesMinor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _showIssuesMinor.Image = (Image)resources.GetObject("_showIssuesMinor.Image");
            _showIssuesMinor.ImageTransparentColor = Color.Magenta;
            _showIssuesMinor.Name = "_showIssuesMinor";
            _showIssuesMinor.Size = new Size(23, 22);
            _showIssuesMinor.Text = "Minimal Severity";
            _showIssuesMinor.Click += new EventHandler(_showIssuesMinor_Click);
            // 
            // _showIssuesIntermediate
            // 
            _showIssuesIntermediate.Checked = true;
            _showIssuesIntermediate.CheckOnClick = true;
            _showIssuesIntermediate.CheckState = CheckState.Checked;
            _showIssuesIntermediate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _showIssuesIntermediate.Image = (Image)resources.GetObject("_showIssuesIntermediate.Image");
            _showIssuesIntermediate.ImageTransparentColor = Color.Magenta;
            _showIssuesIntermediate.Name = "_showIssuesIntermediate";
            _showIssuesIntermediate.Size = new Size(23, 22);
            _showIssuesIntermediate.Text = "Medium Severity";
            _showIssuesIntermediate.Click += new EventHandler(_showIssuesIntermediate_Click);
            // 
            // _showIssuesCritical
            // 
            _showIssuesCritical.Checked = true;
            _showIssuesCritical.CheckOnClick = true;
            _showIssuesCritical.CheckState = CheckState.Checked;
            _showIssuesCritical.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _showIssuesCritical.Image = (Image)resources.GetObject("_showIssuesCritical.Image");
            _showIssuesCritical.ImageTransparentColor = Color.Magenta;
            _showIssuesCritical.Name = "_showIssuesCritical";
            _showIssuesCritical.Size = new Size(23, 22);
            _showIssuesCritical.Text = "Critical Severity";
            _showIssuesCritical.Click += new EventHandler(_showIssuesCritical_Click);
            // 
            // _descriptionColumn
            // 
            _descriptionColumn.DataPropertyName = "Description";
            _descriptionColumn.FillWeight = 30.50847f;
            _descriptionColumn.HeaderText = "Description";
            _descriptionColumn.Name = "_descriptionColumn";
            _descriptionColumn.ReadOnly = true;
            _descriptionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // _severityColumn
            // 
            _severityColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            _severityColumn.DataPropertyName = "Severity";
            severityCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _severityColumn.DefaultCellStyle = severityCellStyle;
            _severityColumn.FillWeight = 50f;
            _severityColumn.HeaderText = "Severity";
            _severityColumn.Name = "_severityColumn";
            _severityColumn.ReadOnly = true;
            _severityColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            _severityColumn.Width = 70;
            // 
            // _fixColumn
            // 
            _fixColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            _fixColumn.FillWeight = 50f;
            _fixColumn.HeaderText = "";
            _fixColumn.MinimumWidth = 50;
            _fixColumn.Name = "_fixColumn";
            _fixColumn.ReadOnly = true;
            _fixColumn.Resizable = DataGridViewTriState.False;
            _fixColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            _fixColumn.ToolTipText = "Fix this issue";
            _fixColumn.Width = 50;
            // 
            // _ignoreColumn
            // 
            _ignoreColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            _ignoreColumn.FillWeight = 50f;
            _ignoreColumn.HeaderText = "";
            _ignoreColumn.MinimumWidth = 50;
            _ignoreColumn.Name = "_ignoreColumn";
            _ignoreColumn.ReadOnly = true;
            _ignoreColumn.Resizable = DataGridViewTriState.False;
            _ignoreColumn.Text = "Ignore";
            _ignoreColumn.ToolTipText = "Ignore this issue.";
            _ignoreColumn.UseColumnTextForButtonValue = true;
            _ignoreColumn.Visible = false;
            _ignoreColumn.Width = 50;
            // 
            // DBScan
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(857, 539);
            Controls.Add(toolStripContainer1);
            Controls.Add(_statusContainer);
            DoubleBuffered = true;
            Name = "DBScan";
            Text = "DB Assessment Tool";
            _statusContainer.ResumeLayout(false);
            _statusContainer.PerformLayout();
            _treeSplitContainer.Panel1.ResumeLayout(false);
            _treeSplitContainer.Panel2.ResumeLayout(false);
            _treeSplitContainer.ResumeLayout(false);
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel2.ResumeLayout(false);
            splitContainer2.Panel2.PerformLayout();
            splitContainer2.ResumeLayout(false);
            ((ISupportInitialize)_issuesGrid).EndInit();
            _menuToolbar.ResumeLayout(false);
            _menuToolbar.PerformLayout();
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            _issuesFilter.ResumeLayout(false);
            _issuesFilter.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
