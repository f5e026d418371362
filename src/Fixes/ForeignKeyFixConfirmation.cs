/*
 * A dialog for choosing the table and column that a column's foreign key should reference. Callers
 * set BaseColumn, RefTable and SourceIssue, then call PrepareToShow before showing the form.
 * Choosing a table refills the column list from the issue's database. After OK, the choice is read
 * back through SelectedTableName and SelectedColumnName.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.Fixes
{
    /// <summary>
    /// Used to verify that the generated SQL for determining a valid foreign key reference
    /// is indeed correct, as well as to select a new reference if needed.
    /// </summary>
    /// <remarks>
    /// Current need for this form is low, but future enhancements may require a greater level
    /// of sophistication in selecting a suitable foreign key reference.
    /// </remarks>
    public class ForeignKeyFixConfirmation
        : Form
    {
        DBColumn _baseColumn;
        DBTable _refTable;
        IssueBase _issue;

        internal DBColumn BaseColumn
        {
            get { return _baseColumn; }
            set { _baseColumn = value; }
        }
        internal DBTable RefTable
        {
            get { return _refTable; }
            set { _refTable = value; }
        }

        internal IssueBase SourceIssue
        {
            get { return _issue; }
            set { _issue = value; }
        }

        /// <summary>
        /// Returns the combo's text, which is empty when nothing is selected.
        /// </summary>
        public string SelectedTableName
        {
            get { return _tables.Text; }
        }
        public string SelectedColumnName
        {
            get { return _columns.Text; }
        }

        public ForeignKeyFixConfirmation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs all three properties set first. The base column's own table is left out of the
        /// list by name, so if RefTable is that table, IndexOf returns -1 and no table is selected.
        /// </summary>
        public void PrepareToShow()
        {
            _prompt.Text = string.Format("Select a foreign key reference for {0}.{1}:", _baseColumn.Table.Name, _baseColumn.Name);
            _tables.Items.Clear();
            foreach (DBTable table in _issue.Database.Tables.Values)
            {
                if (table.Name != _baseColumn.Table.Name)
                    _tables.Items.Add(table.Name);
            }
            // The list is sorted, so an item's index is known only once all are added. Setting the
            // index raises SelectedIndexChanged, which fills the column list for the chosen table.
            _tables.SelectedIndex = _tables.Items.IndexOf(_refTable.Name);
        }

        /// <summary>
        /// Always preselects the column named like RefTable's primary key column, even when another
        /// table is chosen. If that name is absent, no column is selected. RefTable must have a
        /// primary key.
        /// </summary>
        private void _tables_SelectedIndexChanged(object sender, EventArgs e)
        {
            _columns.Items.Clear();
            foreach (DBColumn column in _issue.Database.Tables[_tables.Text].Columns.Values)
                _columns.Items.Add(column.Name);
            _columns.SelectedIndex = _columns.Items.IndexOf(_refTable.PrimaryKey.Column.Name);
        }

        #region Windows Designer Code

        private Label _prompt;
        private ComboBox _tables;
        private ComboBox _columns;
        private Button _cancel;
        private Button _ok;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._prompt = new System.Windows.Forms.Label();
            this._tables = new System.Windows.Forms.ComboBox();
            this._columns = new System.Windows.Forms.ComboBox();
            this._cancel = new System.Windows.Forms.Button();
            this._ok = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _prompt
            // 
            this._prompt.AutoSize = true;
            this._prompt.Location = new System.Drawing.Point(13, 13);
            this._prompt.Name = "_prompt";
            this._prompt.Size = new System.Drawing.Size(152, 13);
            this._prompt.TabIndex = 0;
            this._prompt.Text = "Select a foreign key reference:";
            // 
            // _tables
            // 
            this._tables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._tables.FormattingEnabled = true;
            this._tables.Location = new System.Drawing.Point(16, 34);
            this._tables.Name = "_tables";
            this._tables.Size = new System.Drawing.Size(121, 21);
            this._tables.Sorted = true;
            this._tables.TabIndex = 1;
            this._tables.SelectedIndexChanged += new System.EventHandler(this._tables_SelectedIndexChanged);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(144, 38);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(10, 13);
            label1.TabIndex = 2;
            label1.Text = ".";
            // 
            // _columns
            // 
            this._columns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._columns.FormattingEnabled = true;
            this._columns.Location = new System.Drawing.Point(161, 33);
            this._columns.Name = "_columns";
            this._columns.Size = new System.Drawing.Size(121, 21);
            this._columns.Sorted = true;
            this._columns.TabIndex = 3;
            // 
            // _cancel
            // 
            this._cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancel.Location = new System.Drawing.Point(209, 69);
            this._cancel.Name = "_cancel";
            this._cancel.Size = new System.Drawing.Size(75, 23);
            this._cancel.TabIndex = 4;
            this._cancel.Text = "Cancel";
            this._cancel.UseVisualStyleBackColor = true;
            // 
            // _ok
            // 
            this._ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._ok.Location = new System.Drawing.Point(128, 68);
            this._ok.Name = "_ok";
            this._ok.Size = new System.Drawing.Size(75, 23);
            this._ok.TabIndex = 5;
            this._ok.Text = "OK";
            this._ok.UseVisualStyleBackColor = true;
            // 
            // ForeignKeyFixConfirmation
            // 
            this.AcceptButton = this._ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancel;
            this.ClientSize = new System.Drawing.Size(296, 104);
            this.Controls.Add(this._ok);
            this.Controls.Add(this._cancel);
            this.Controls.Add(this._columns);
            this.Controls.Add(label1);
            this.Controls.Add(this._tables);
            this.Controls.Add(this._prompt);
            this.Name = "ForeignKeyFixConfirmation";
            this.Text = "Foreign Key Fix Confirmation";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
