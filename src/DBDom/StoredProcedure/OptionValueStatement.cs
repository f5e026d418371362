/*
 * Statement node that carries an option name and its value as plain strings. Both stay null until
 * they are set.
 */
namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
	public class OptionValueStatement : Statement
	{
		private string _option;
		private string _value;

		#region Properties
		public string Option
		{
			get { return _option; }
			set { _option = value; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}
		#endregion

		#region Constructor
		public OptionValueStatement()
		{
		}
		#endregion
	}
}
