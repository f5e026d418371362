namespace DatabaseAssessmentTool.Fixes
{
    partial class AddPrimaryKeyConfirmation
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._existingColumn = new System.Windows.Forms.RadioButton();
            this._existingColumns = new System.Windows.Forms.ComboBox();
            this._newColumn = new System.Windows.Forms.RadioButton();
            this._newColumnName = new System.Windows.Forms.TextBox();
            this._cancel = new System.Windows.Forms.Button();
            this._ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _existingColumn
            // 
            this._existingColumn.AutoSize = true;
            this._existingColumn.Checked = true;
            this._existingColumn.Location = new System.Drawing.Point(13, 13);
            this._existingColumn.Name = "_existingColumn";
            this._existingColumn.Size = new System.Drawing.Size(151, 17);
            this._existingColumn.TabIndex = 0;
            this._existingColumn.TabStop = true;
            this._existingColumn.Text = "Choose an existing column";
            this._existingColumn.UseVisualStyleBackColor = true;
            this._existingColumn.CheckedChanged += new System.EventHandler(this._existingColumn_CheckedChanged);
            // 
            // _existingColumns
            // 
            this._existingColumns.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._existingColumns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._existingColumns.FormattingEnabled = true;
            this._existingColumns.Location = new System.Drawing.Point(138, 34);
            this._existingColumns.Name = "_existingColumns";
            this._existingColumns.Size = new System.Drawing.Size(157, 21);
            this._existingColumns.Sorted = true;
            this._existingColumns.TabIndex = 2;
            // 
            // _newColumn
            // 
            this._newColumn.AutoSize = true;
            this._newColumn.Location = new System.Drawing.Point(13, 60);
            this._newColumn.Name = "_newColumn";
            this._newColumn.Size = new System.Drawing.Size(125, 17);
            this._newColumn.TabIndex = 3;
            this._newColumn.TabStop = true;
            this._newColumn.Text = "Create a new column";
            this._newColumn.UseVisualStyleBackColor = true;
            this._newColumn.CheckedChanged += new System.EventHandler(this._newColumn_CheckedChanged);
            // 
            // _newColumnName
            // 
            this._newColumnName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._newColumnName.Enabled = false;
            this._newColumnName.Location = new System.Drawing.Point(138, 84);
            this._newColumnName.Name = "_newColumnName";
            this._newColumnName.Size = new System.Drawing.Size(157, 20);
            this._newColumnName.TabIndex = 4;
            // 
            // _cancel
            // 
            this._cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancel.Location = new System.Drawing.Point(220, 119);
            this._cancel.Name = "_cancel";
            this._cancel.Size = new System.Drawing.Size(75, 23);
            this._cancel.TabIndex = 5;
            this._cancel.Text = "Cancel";
            this._cancel.UseVisualStyleBackColor = true;
            // 
            // _ok
            // 
            this._ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._ok.Location = new System.Drawing.Point(139, 119);
            this._ok.Name = "_ok";
            this._ok.Size = new System.Drawing.Size(75, 23);
            this._ok.TabIndex = 6;
            this._ok.Text = "OK";
            this._ok.UseVisualStyleBackColor = true;
            // 
            // AddPrimaryKeyConfirmation
            // 
            this.AcceptButton = this._ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancel;
            this.ClientSize = new System.Drawing.Size(307, 154);
            this.Controls.Add(this._ok);
            this.Controls.Add(this._cancel);
            this.Controls.Add(this._newColumnName);
            this.Controls.Add(this._newColumn);
            this.Controls.Add(this._existingColumns);
            this.Controls.Add(this._existingColumn);
            this.MaximumSize = new System.Drawing.Size(600, 188);
            this.MinimumSize = new System.Drawing.Size(315, 188);
            this.Name = "AddPrimaryKeyConfirmation";
            this.Text = "Add Primary Key Confirmation";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton _existingColumn;
        private System.Windows.Forms.ComboBox _existingColumns;
        private System.Windows.Forms.RadioButton _newColumn;
        private System.Windows.Forms.TextBox _newColumnName;
        private System.Windows.Forms.Button _cancel;
        private System.Windows.Forms.Button _ok;


    }
}
