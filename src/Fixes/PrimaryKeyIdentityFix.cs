/*
 * Generates a SQL script that turns a table's primary key column into an identity column. The
 * script adds a temporary column with the same data type and copies the key values into it. It
 * then drops the key constraint, renames the old column with AppConfig.FixedColumnSuffix, gives
 * the temporary column the old name, and re-creates the constraint as clustered. Decide always
 * accepts, and a short block is also written to the writer's clean-up section.
 */
using System;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.SqlScript;

namespace DatabaseAssessmentTool.Fixes
{
    public class PrimaryKeyIdentityFix : FixBase
    {
        /// <summary>
        /// These feed IDENTITY(seed,increment), so the values given here count up from 1000 in
        /// steps of 1.
        /// </summary>
        private int _seed = 1000;
        private int _increment = 1;

        protected override bool Decide()
        {
            return true;
        }

        protected override void AddScript(SqlScriptWriter writer)
        {
            TableDefinitionIssue issue = (TableDefinitionIssue)IssueSource;
            // For key column OrderID the temporary column is TMP_OrderID, and it takes the
            // original name back after the renames below.
            String tempColumnName = String.Format("TMP_{0}", issue.Table.PrimaryKey.Column.Name);

            writer.Actions.AppendFormat("-- Primary Key Identity Fix ({0})", issue.Table);
            writer.Actions.Append(Environment.NewLine);

            // An identity column is never NULL, so existing rows are numbered from the seed as it is
            // added.
            writer.Actions.AppendFormat("ALTER TABLE {0} ADD [{1}] {2} NOT NULL IDENTITY({3},{4})",
                issue.Table,
                tempColumnName,
                issue.Table.PrimaryKey.Column.DataType.DatabaseTypeName,
                _seed,
                _increment);
            writer.Actions.Append(Environment.NewLine);
            // GO ends the batch so that the statements that follow run against the table with the
            // new column in place.
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);

            writer.Actions.Append("\t-- Update assumes that all records have unique key values");
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("\tUPDATE {0} SET [{1}]=[{2}]",
                issue.Table,
                tempColumnName,
                issue.Table.PrimaryKey.Column.Name);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("\tALTER TABLE {0} ALTER COLUMN [{1}] {2} NOT NULL",
                issue.Table,
                tempColumnName,
                issue.Table.PrimaryKey.Column.DataType.DatabaseTypeName);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("\tALTER TABLE {0} DROP CONSTRAINT [{1}]",
                issue.Table,
                issue.Table.PrimaryKey.Name);
            writer.Actions.Append(Environment.NewLine);
            // Keeps the old key column under its name plus AppConfig.FixedColumnSuffix, which
            // frees the original name for the next rename.
            writer.Actions.AppendFormat("EXEC sp_rename @objname='{0}.[{1}]', @newname='{2}', @objtype='COLUMN'",
                issue.Table,
                issue.Table.PrimaryKey.Column.Name,
                issue.Table.PrimaryKey.Column.Name + AppConfig.FixedColumnSuffix);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("EXEC sp_rename @objname='{0}.[{1}]', @newname='{2}', @objtype='COLUMN'",
                issue.Table,
                tempColumnName,
                issue.Table.PrimaryKey.Column.Name);
            writer.Actions.Append(Environment.NewLine);
            // Re-created under the original constraint name, now on the renamed identity column.
            writer.Actions.AppendFormat("\tALTER TABLE {0} ADD CONSTRAINT [{1}] PRIMARY KEY CLUSTERED( [{2}] )",
                issue.Table,
                issue.Table.PrimaryKey.Name,
                issue.Table.PrimaryKey.Column.Name);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);
            
            writer.CleanUp.AppendFormat("-- Primary Key Identity Fix ({0})", issue.Table);
            writer.CleanUp.Append(Environment.NewLine);
            writer.CleanUp.AppendFormat("\t");
            writer.CleanUp.Append(Environment.NewLine);
            writer.CleanUp.Append("GO");
            writer.CleanUp.Append(Environment.NewLine);
        }
    }
}
