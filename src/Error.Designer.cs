namespace DatabaseAssessmentTool
{
	partial class Error
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label3;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Error));
			this._cancel = new System.Windows.Forms.Button();
			this._report = new System.Windows.Forms.Button();
			this._showReport = new System.Windows.Forms.Button();
			this._screenshot = new System.Windows.Forms.CheckBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(10, 12);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(468, 13);
			label1.TabIndex = 0;
			label1.Text = "An unexpected problem has occured in Database Analysis Tool.  Any unsaved work might be lost.";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(10, 34);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(353, 13);
			label2.TabIndex = 4;
			label2.Text = "You can elect to send information about this problem to technical support,";
			// 
			// label3
			// 
			label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(220, 56);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(259, 13);
			label3.TabIndex = 5;
			label3.Text = " or you can simply close this application and try again.";
			// 
			// _cancel
			// 
			this._cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancel.Location = new System.Drawing.Point(325, 87);
			this._cancel.Name = "_cancel";
			this._cancel.Size = new System.Drawing.Size(75, 23);
			this._cancel.TabIndex = 1;
			this._cancel.Text = "Don't Send Report";
			this._cancel.UseVisualStyleBackColor = true;
			// 
			// _report
			// 
			this._report.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._report.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._report.Location = new System.Drawing.Point(406, 87);
			this._report.Name = "_report";
			this._report.Size = new System.Drawing.Size(75, 23);
			this._report.TabIndex = 2;
			this._report.Text = "Send Report";
			this._report.UseVisualStyleBackColor = true;
			// 
			// _showReport
			// 
			this._showReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._showReport.Location = new System.Drawing.Point(13, 87);
			this._showReport.Name = "_showReport";
			this._showReport.Size = new System.Drawing.Size(160, 23);
			this._showReport.TabIndex = 3;
			this._showReport.Text = "Show Report Information";
			this._showReport.UseVisualStyleBackColor = true;
			this._showReport.Click += new System.EventHandler(this._showReport_Click);
			// 
			// _screenshot
			// 
			this._screenshot.AutoSize = true;
			this._screenshot.Checked = true;
			this._screenshot.CheckState = System.Windows.Forms.CheckState.Checked;
			this._screenshot.Location = new System.Drawing.Point(191, 90);
			this._screenshot.Name = "_screenshot";
			this._screenshot.Size = new System.Drawing.Size(118, 17);
			this._screenshot.TabIndex = 6;
			this._screenshot.Text = "Include Screenshot";
			this._screenshot.UseVisualStyleBackColor = true;
			// 
			// Error
			// 
			this.AcceptButton = this._report;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancel;
			this.ClientSize = new System.Drawing.Size(493, 122);
			this.Controls.Add(this._screenshot);
			this.Controls.Add(label3);
			this.Controls.Add(label2);
			this.Controls.Add(this._showReport);
			this.Controls.Add(this._report);
			this.Controls.Add(this._cancel);
			this.Controls.Add(label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Error";
			this.Text = "Unexpected Error";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Button _cancel;
		private System.Windows.Forms.Button _report;
		private System.Windows.Forms.Button _showReport;
		private System.Windows.Forms.CheckBox _screenshot;
	}
}
