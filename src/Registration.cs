/*
 * Registration form whose constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace DatabaseAssessmentTool
{
	public partial class Registration : Form
	{
		#region Constructor
		public Registration()
		{
			InitializeComponent();
		}
		#endregion
	}
}
