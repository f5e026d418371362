/*
 * Immutable token whose text and line number are fixed at construction. ToString returns the text,
 * so a token formats as its value.
 */
namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
	internal class Token
	{
		private string _value;
		private int _line;

		#region Properties
		public string Value
		{
			get { return _value; }
		}

		public int Line
		{
			get { return _line; }
		}
		#endregion

		#region Constructor
		public Token(string val, int line)
		{
			_value = val;
			_line = line;
		}
		#endregion

		public override string ToString()
		{
			return _value;
		}
	}
}
