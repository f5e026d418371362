/*
 * A resizable window filled by one read-only, monospaced text box; callers set Script before
 * showing it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DatabaseAssessmentTool
{
    /// <summary>
    /// Shows the fix script, read-only.
    /// </summary>
    public class ShowScript : Form
    {
        private TextBox _script;

        public ShowScript()
        {
            Text = "Script";
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            _script = new TextBox();
            _script.Multiline = true;
            _script.ReadOnly = true;
            _script.ScrollBars = ScrollBars.Both;
            // With word wrap off and both scroll bars on, each script line stays on one row and
            // long statements scroll sideways instead of breaking.
            _script.WordWrap = false;
            _script.Font = new Font(FontFamily.GenericMonospace, 9f);
            _script.Dock = DockStyle.Fill;
            Controls.Add(_script);
        }

        public string Script
        {
            get { return _script.Text; }
            set { _script.Text = value; }
        }
    }
}
