/*
 * Proposes a foreign key from one column to a referenced column and writes the script for it.
 * Decide shows a confirmation dialog seeded with the column, the suggested table and the source
 * issue, and records the column the user picks. AddScript then writes two ALTER TABLE statements,
 * one to add the constraint and one to enable it. A linked type-conversion object, when present,
 * has its source issue resolved as the script is written.
 */
using System;
using System.Windows.Forms;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Fixes;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.SqlScript;
using DatabaseAssessmentTool.Tests;

namespace DatabaseAssessmentTool.Fixes
{
    public class ForeignKeyFix : FixBase
    {
        private DBColumn _baseColumn;
        private DBTable _refTable;
        private DBColumn _refColumn;
        /// <summary>
        /// Assigned from outside. When it is non-null, writing this key also resolves the issue
        /// that conversion came from.
        /// </summary>
        private StrongTypeConversionFix _typeConversionFix;

        internal StrongTypeConversionFix TypeConversionFix
        {
            get { return _typeConversionFix; }
            set { _typeConversionFix = value; }
        }

        public ForeignKeyFix(DBColumn column, DBTable refTable)
        {
            _baseColumn = column;
            _refTable = refTable;
        }

        /// <summary>
        /// Returns true only for OK with a column picked. The referenced column is looked up in
        /// Database by the table and column names chosen in the dialog, so the dialog's table
        /// choice replaces the one given to the constructor.
        /// </summary>
        protected override bool Decide()
        {
            // The using block disposes the dialog on either return path.
            using (ForeignKeyFixConfirmation confirmation = new ForeignKeyFixConfirmation())
            {
                confirmation.BaseColumn = _baseColumn;
                confirmation.RefTable = _refTable;
                confirmation.SourceIssue = IssueSource;
                confirmation.PrepareToShow();
                // OK with no column chosen, as when the chosen table has no column named like the
                // key, makes no foreign key.
                if (confirmation.ShowDialog() == DialogResult.OK && confirmation.SelectedColumnName.Length > 0)
                {
                    // The target is set only on OK, and AddScript depends on it.
                    _refColumn = Database.Tables[confirmation.SelectedTableName].Columns[confirmation.SelectedColumnName];
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        protected override void AddScript(SqlScriptWriter writer)
        {
            if (_typeConversionFix != null)
            {
                _typeConversionFix.IssueSource.Resolve();
            }
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("-- Foreign Key Fix {0}", _baseColumn);
            writer.Actions.Append(Environment.NewLine);
            // Placeholders: {0} is the base table's database, {1} and {2} are the base owner and
            // table, {3} is the base column, {4} and {5} are the referenced owner and table, and
            // {6} is the referenced column. Both tables are addressed in database {0}. The
            // constraint name depends only on the two table names: Orders referencing Customers
            // gives FK_Orders_Customers.
            writer.Actions.AppendFormat("ALTER TABLE [{0}].[{1}].[{2}] WITH CHECK ADD CONSTRAINT [FK_{2}_{5}] FOREIGN KEY([{3}]) REFERENCES [{0}].[{4}].[{5}] ([{6}]) ON DELETE NO ACTION",   
                _baseColumn.Table.Database.Name, _baseColumn.Table.Owner, _baseColumn.Table.Name, _baseColumn.Name,   
                _refColumn.Table.Owner, _refColumn.Table.Name, _refColumn.Name);
            writer.Actions.Append(Environment.NewLine);
            // Reuses the same arguments, but only {0}, {1}, {2} and {5} appear, which name the
            // base table and the constraint just added.
            writer.Actions.AppendFormat("ALTER TABLE [{0}].[{1}].[{2}] CHECK CONSTRAINT [FK_{2}_{5}]",
                _baseColumn.Table.Database.Name, _baseColumn.Table.Owner, _baseColumn.Table.Name, _baseColumn.Name,
                _refColumn.Table.Owner, _refColumn.Table.Name, _refColumn.Name);
            writer.Actions.Append(Environment.NewLine);
            // GO separates this batch from whatever the writer appends next.
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);
        }
    }
}
