/*
 * A fixed-size modal dialog collects a server, a database and either integrated security or a user
 * name and password, which the caller sets or reads through the properties wrapping each control.
 * OK and Cancel set DialogResult, so ShowDialog returns the button pressed; Enter and Escape
 * trigger them through AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DatabaseAssessmentTool
{
    /// <summary>
    /// Asks for the server, the database and the login to scan.
    /// </summary>
    public class DBLocate : Form
    {
        private TextBox _server;
        private TextBox _database;
        private CheckBox _integrated;
        private TextBox _userName;
        private TextBox _password;

        public DBLocate()
        {
            Text = "Select Database";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 180);

            _server = AddField("Server:", 12);
            _database = AddField("Database:", 40);
            _integrated = new CheckBox();
            _integrated.Text = "Integrated security";
            _integrated.Location = new Point(100, 68);
            _integrated.AutoSize = true;
            // The handler runs only when Checked changes, which the constructor never does, so it
            // always finds the login boxes already created.
            _integrated.CheckedChanged += new EventHandler(_integrated_CheckedChanged);
            Controls.Add(_integrated);
            _userName = AddField("User name:", 96);
            _password = AddField("Password:", 124);
            _password.UseSystemPasswordChar = true;

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(152, 150);
            Controls.Add(ok);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(233, 150);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Places the caption at x 12 and a 208-pixel box at x 100 on one row, with the caption 3
        /// pixels lower so its text lines up with the box text; callers space rows 28 pixels apart
        /// (12, 40, 96, 124).
        /// </summary>
        private TextBox AddField(string caption, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.Location = new Point(12, top + 3);
            label.AutoSize = true;
            Controls.Add(label);
            TextBox box = new TextBox();
            box.Location = new Point(100, top);
            box.Width = 208;
            Controls.Add(box);
            return box;
        }

        private void _integrated_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling leaves the typed text in place, so UserName and Password still return it
            // while integrated security is checked.
            _userName.Enabled = _password.Enabled = !_integrated.Checked;
        }

        public string ServerName
        {
            get { return _server.Text; }
            set { _server.Text = value; }
        }

        public string DatabaseName
        {
            get { return _database.Text; }
            set { _database.Text = value; }
        }

        public bool IsIntegrated
        {
            get { return _integrated.Checked; }
            // Assigning the current value raises no CheckedChanged, so the login boxes change
            // state only when the value actually flips.
            set { _integrated.Checked = value; }
        }

        public string UserName
        {
            get { return _userName.Text; }
            set { _userName.Text = value; }
        }

        public string Password
        {
            get { return _password.Text; }
            set { _password.Text = value; }
        }
    }
}
