using System;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Wizard
{
    /// <summary>
    /// A step choosing one item of List; the first is chosen until the user picks another.
    /// </summary>
    public class SelectFromList : WizardStep
    {
        private ListBox _list;

        public SelectFromList()
        {
            _list = new ListBox();
            _list.Dock = DockStyle.Fill;
            Controls.Add(_list);
        }

        public ListBox List
        {
            get { return _list; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_list.SelectedIndex < 0 && _list.Items.Count > 0)
                _list.SelectedIndex = 0;
        }

        protected override string Value
        {
            get { return _list.Text; }
        }
    }
}
