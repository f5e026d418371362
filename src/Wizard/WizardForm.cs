/*
 * Hosts WizardStep controls in one panel and shows the step at _current with its title, with the
 * summaries of earlier steps below it. Next calls Finish on the shown step before moving on, so a
 * step may insert more steps through InsertNextStep while finishing; Back moves without finishing.
 * OnLoad starts again at the first step. ShowStep does nothing until the form has a handle, so
 * steps added before showing are drawn only then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Wizard
{
    /// <summary>
    /// Shows its steps one at a time with Back and Next; the last step's button is OK, which
    /// closes the wizard with DialogResult.OK unless finishing that step inserted another.
    /// </summary>
    public class WizardForm : Form
    {
        private List<WizardStep> _steps = new List<WizardStep>();
        private int _current;
        private Label _title;
        private Panel _page;
        private Label _summary;
        private Button _back;
        private Button _next;

        public WizardForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 330);

            _title = new Label();
            _title.Location = new Point(12, 9);
            _title.Size = new Size(396, 20);
            _title.Font = new Font(Font, FontStyle.Bold);
            _page = new Panel();
            _page.Location = new Point(12, 32);
            _page.Size = new Size(396, 200);
            _summary = new Label();
            _summary.Location = new Point(12, 236);
            _summary.Size = new Size(396, 56);
            _back = new Button();
            _back.Text = "< Back";
            _back.Location = new Point(171, 298);
            _back.Click += new EventHandler(_back_Click);
            _next = new Button();
            _next.Location = new Point(252, 298);
            _next.Click += new EventHandler(_next_Click);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(333, 298);
            Controls.AddRange(new Control[] { _title, _page, _summary, _back, _next, cancel });
            AcceptButton = _next;
            CancelButton = cancel;
        }

        public List<WizardStep> Steps
        {
            get { return _steps; }
        }

        /// <summary>
        /// Puts a step right after the one shown (or first, before the wizard is shown).
        /// </summary>
        public void InsertNextStep(WizardStep step)
        {
            // Min keeps the index in range: with no steps the new one goes at 0. With three steps
            // and the second one shown, it goes at 2 and the old third moves to 3.
            _steps.Insert(Math.Min(_current + 1, _steps.Count), step);
            ShowStep();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _current = 0;
            ShowStep();
        }

        private void ShowStep()
        {
            // With no handle yet or no steps, nothing is drawn; OnLoad calls this again once the
            // handle exists.
            if (!IsHandleCreated || _steps.Count == 0)
                return;
            WizardStep step = _steps[_current];
            // Clear takes the previous step off the panel without disposing it, so Back shows the
            // same control with its entries intact.
            _page.Controls.Clear();
            step.Dock = DockStyle.Fill;
            _page.Controls.Add(step);
            _title.Text = step.Text;
            _back.Enabled = _current > 0;
            // This is worked out on every show, so a step inserted after the current one turns OK
            // back into Next.
            _next.Text = _current == _steps.Count - 1 ? "OK" : "Next >";
            List<string> done = new List<string>();
            // Summaries are rebuilt from steps 0 to _current - 1 on every show rather than stored.
            for (int index = 0; index < _current; index++)
                done.Add(_steps[index].Summary);
            _summary.Text = string.Join(Environment.NewLine, done.ToArray());
        }

        private void _back_Click(object sender, EventArgs e)
        {
            // There is no bound check here; Back is disabled on the first step, which keeps
            // _current from going below 0.
            _current--;
            ShowStep();
        }

        private void _next_Click(object sender, EventArgs e)
        {
            // Finish runs before the count is compared, so a step it inserts is counted and the
            // wizard moves to it instead of closing.
            _steps[_current].Finish();
            if (_current < _steps.Count - 1)
            {
                _current++;
                ShowStep();
            }
            else
            {
                // Setting DialogResult on a modal form ends ShowDialog with OK.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
