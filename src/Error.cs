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
		/// <summary>
		/// True when "Include Screenshot" is left checked; the box starts checked.
		/// </summary>
		public bool IncludeScreenshot
		{
			get { return _screenshot.Checked; }
		}
		#endregion

		#region Event Handlers
		private void _showReport_Click(object sender, EventArgs e)
		{
		}
		#endregion
	}
}
