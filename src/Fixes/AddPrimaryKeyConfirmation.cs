/*
 * Dialog that asks whether a primary key should use an existing column of the issue's table or a
 * new column with a typed name. The two radio handlers keep one choice checked and enable only its
 * input. Callers read CreateNew, ExistingColumnName and NewColumnName after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Fixes
{
    public partial class AddPrimaryKeyConfirmation : Form
    {
        public AddPrimaryKeyConfirmation(Issues.TableDefinitionIssue issue)
        {
            InitializeComponent();

            this._existingColumns.Items.Clear();
            this._existingColumns.SelectedIndex = -1;

            foreach (var col in issue.Table.Columns.Values)
            {
                int index = _existingColumns.Items.Add(col.Name);
                // Preselects the first numeric column in the order the table's columns are
                // enumerated. If no column is numeric, nothing is selected and ExistingColumnName
                // is empty.
                if (col.DataType.IsNumericType && _existingColumns.SelectedIndex == -1)
                    _existingColumns.SelectedIndex = index;
            }
        }

        public bool CreateNew
        {
            get { return _newColumn.Checked; }
        }

        public string ExistingColumnName
        {
            get { return _existingColumns.Text; }
        }

        public string NewColumnName
        {
            get { return _newColumnName.Text; }
        }


        private void _existingColumn_CheckedChanged(object sender, EventArgs e)
        {
            // Setting _newColumn.Checked raises the other handler, which writes back the same
            // value, so the pair settles after one round.
            _newColumnName.Enabled = _newColumn.Checked = !_existingColumn.Checked;
            _existingColumns.Enabled = _existingColumn.Checked;
        }

        private void _newColumn_CheckedChanged(object sender, EventArgs e)
        {
            _existingColumns.Enabled = _existingColumn.Checked = !_newColumn.Checked;
            _newColumnName.Enabled = _newColumn.Checked;
        }

    }
}
