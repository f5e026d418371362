/*
 * Dialog shown after an unexpected error. The caller sets Report, shows the form, and then reads
 * DialogResult: OK comes from Send Report and Cancel from Don't Send Report. The caller also reads
 * IncludeScreenshot, which starts checked.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;

using DatabaseAssessmentTool.Extensions;

namespace DatabaseAssessmentTool
{
	public partial class Error : Form
	{
		#region Constructor
		public Error()
		{
			InitializeComponent();
		}
		#endregion

		#region Public Properties
		private string _reportText;

		/// <summary>
		/// The report that Send Report sends, as Show Report Information shows it.
		/// </summary>
		public string Report
		{
			get { return _reportText; }
			set { _reportText = value; }
		}

		public bool IncludeScreenshot
		{
			get { return _screenshot.Checked; }
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Opens the report text read-only in a ShowScript window, modal to this dialog.
		/// </summary>
		private void _showReport_Click(object sender, EventArgs e)
		{
			ShowScript viewer = new ShowScript();
			viewer.Text = "Report Information";
			viewer.Script = _reportText;
			viewer.ShowDialog(this);
		}
		#endregion
	}
}
