/*
 * A wizard step with a prompt label above a single text box. ChosenName sets or reads the box, and
 * Value gives the typed text as it stands.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Wizard
{
    /// <summary>
    /// A step asking for a name, with a Prompt explaining it.
    /// </summary>
    public class CreateName : WizardStep
    {
        private Label _prompt;
        private TextBox _name;

        public CreateName()
        {
            _prompt = new Label();
            _prompt.Location = new Point(0, 0);
            _prompt.Size = new Size(390, 40);
            _name = new TextBox();
            _name.Location = new Point(0, 44);
            _name.Width = 390;
            Controls.Add(_prompt);
            Controls.Add(_name);
        }

        public string Prompt
        {
            get { return _prompt.Text; }
            set { _prompt.Text = value; }
        }

        public string ChosenName
        {
            get { return _name.Text; }
            set { _name.Text = value; }
        }

        /// <summary>
        /// The text is not trimmed, so surrounding spaces reach whatever reads Value, and an empty
        /// box gives an empty string.
        /// </summary>
        protected override string Value
        {
            get { return _name.Text; }
        }
    }
}
