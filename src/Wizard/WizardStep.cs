using System;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Wizard
{
    /// <summary>
    /// One page of a WizardForm. Text is its title, SummaryFormat turns its value into the line
    /// the wizard lists once the step is done, and StepFinished is raised when the user leaves it
    /// forward.
    /// </summary>
    public class WizardStep : UserControl
    {
        private string _summaryFormat = "{0}";

        public event EventHandler StepFinished;

        public string SummaryFormat
        {
            get { return _summaryFormat; }
            set { _summaryFormat = value; }
        }

        /// <summary>
        /// The value the step's summary shows.
        /// </summary>
        protected virtual string Value
        {
            get { return string.Empty; }
        }

        public string Summary
        {
            get { return string.Format(_summaryFormat, Value); }
        }

        internal void Finish()
        {
            if (StepFinished != null)
                StepFinished(this, EventArgs.Empty);
        }
    }
}
