using System;
using System.Linq;

namespace DatabaseAssessmentTool.Fixes
{
    public class RenameColumnFix : FixBase
    {
		public RenameColumnFix(DBDom.DBColumn oldName, string newName)
		{
			_oldName = oldName;
			_newName = newName;
		}

		private DBDom.DBColumn _oldName;

		private string _newName;

		private Library.Net.Data.Database _database;

        public override bool Implement()
        {
			System.Collections.Hashtable pvc;

			_database = GetDataAccess();

			pvc = new System.Collections.Hashtable();
			pvc.Add("@objname", string.Format("[{0}].[{1}].[{2}]", _oldName.Table.Owner, _oldName.Table.Name, _oldName.Name));
			pvc.Add("@newname", _newName);
			pvc.Add("@objtype", "COLUMN");
			_database.CallSproc("sp_rename", pvc);

			return true;
        }


        protected override bool Decide()
        {
			RenameConfirmation prompt;

            using (prompt = new RenameConfirmation())
			{
				prompt.CurrentName = _oldName.Name;
				prompt.NewName = _newName;

				if (prompt.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					_newName = prompt.NewName;
					return true;
				}
			}

			return false;
        }

        protected override void AddScript(SqlScript.SqlScriptWriter writer)
        {
			writer.Actions.Append(Environment.NewLine);
			writer.Actions.AppendFormat("-- Rename Column Fix {0}={1}", _oldName, _newName);
			writer.Actions.Append(Environment.NewLine);
			writer.Actions.AppendFormat("EXEC sp_rename @objname='{0}', @newname='{1}', @objtype='COLUMN'", Convert.ToString(_oldName).Replace("'", "''"), (_newName ?? string.Empty).Replace("'", "''"));
			writer.Actions.Append(Environment.NewLine);
		}
    }
}
