/*
 * Renames a column to a proposed name. Implement calls sp_rename directly with parameters and
 * skips the base class's Decide and script path. RenderScript instead asks the user to confirm or
 * edit the name and then writes an equivalent EXEC line into the script.
 */
using System;
using System.Linq;

namespace DatabaseAssessmentTool.Fixes
{
    public class RenameColumnFix : FixBase
    {
		public RenameColumnFix(DBDom.DBColumn column, string newName)
		{
			_column = column;
			_newName = newName;
		}

		private DBDom.DBColumn _column;

		private string _newName;

		/// <summary>
		/// A separate field from the base class's private database instance. It is filled from
		/// GetDataAccess.
		/// </summary>
		private Library.Net.Data.Database _database;

        public override bool Implement()
        {
			// GetDataAccess needs the base Database to be set, which IssueBase does before calling
			// Implement.
			_database = GetDataAccess();

			System.Collections.Hashtable parameters = new System.Collections.Hashtable();
			parameters.Add("@objname", string.Format("[{0}].[{1}].[{2}]", _column.Table.Owner, _column.Table.Name, _column.Name));
			parameters.Add("@newname", _newName);
			parameters.Add("@objtype", "COLUMN");
			_database.CallSproc("sp_rename", parameters);

			// Returns true whenever sp_rename returns without throwing.
			return true;
        }


        protected override bool Decide()
        {
            using (RenameConfirmation prompt = new RenameConfirmation())
			{
				prompt.CurrentName = _column.Name;
				prompt.NewName = _newName;

				if (prompt.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// Any edit made in the dialog replaces the proposed name.
					_newName = prompt.NewName;
					return true;
				}
			}

			return false;
        }

        protected override void AddScript(SqlScript.SqlScriptWriter writer)
        {
			writer.Actions.Append(Environment.NewLine);
			writer.Actions.AppendFormat("-- Rename Column Fix {0}={1}", _column, _newName);
			writer.Actions.Append(Environment.NewLine);
			// Single quotes are doubled so names stay inside the SQL literals, e.g. O'Brien
			// becomes 'O''Brien'. A null new name is written as empty.
			writer.Actions.AppendFormat("EXEC sp_rename @objname='{0}', @newname='{1}', @objtype='COLUMN'", Convert.ToString(_column).Replace("'", "''"), (_newName ?? string.Empty).Replace("'", "''"));
			writer.Actions.Append(Environment.NewLine);
		}
    }
}
