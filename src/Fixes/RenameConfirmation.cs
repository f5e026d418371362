/*
 * Builds, in code, a fixed-size modal dialog that shows a column's current name above an editable
 * box for the new one. Callers set CurrentName and NewName before ShowDialog, then read NewName
 * back when the result is OK. Enter presses OK and Escape presses Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Fixes
{
    /// <summary>
    /// Confirms, or changes, the new name of a column.
    /// </summary>
    public class RenameConfirmation : Form
    {
        private Label _currentName;
        private TextBox _newName;

        public RenameConfirmation()
        {
            Text = "Rename Column";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 100);

            _currentName = new Label();
            _currentName.Location = new Point(12, 12);
            _currentName.AutoSize = true;
            Controls.Add(_currentName);
            _newName = new TextBox();
            _newName.Location = new Point(12, 36);
            _newName.Width = 296;
            Controls.Add(_newName);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(152, 68);
            Controls.Add(ok);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(233, 68);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The raw name is kept in the label's Tag, so the getter returns it unformatted while Text
        /// holds the prompt sentence. Until the setter has run, the getter returns null.
        /// </summary>
        public string CurrentName
        {
            get { return _currentName.Tag as string; }
            set
            {
                _currentName.Tag = value;
                _currentName.Text = string.Format("Rename column {0} to:", value);
            }
        }

        public string NewName
        {
            get { return _newName.Text; }
            set { _newName.Text = value; }
        }
    }
}
