/*
 * Column reference that also records which of the four create, retrieve, update or delete uses
 * applies.
 */
namespace DatabaseAssessmentTool.DBDom
{
	public class DBUseReference : DBReference
	{
		public enum UseType
		{
			Create,
			Retrieve,
			Update,
			Delete
		}

		private UseType _refType;

		#region Properties
		public UseType RefType
		{
			get { return _refType; }
			set { _refType = value; }
		}
		#endregion
	}
}
