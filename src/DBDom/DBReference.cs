/*
 * Base reference type that holds only the DBColumn it points at.
 */
namespace DatabaseAssessmentTool.DBDom
{
	public class DBReference
	{
		private DBColumn _column;

		#region Properties
		public DBColumn Column
		{
			get { return _column; }
			set { _column = value; }
		}
		#endregion
	}
}
