/*
 * Builds a fixed-size About dialog in code, with one label showing the program name, assembly
 * version and build date, and one OK button. That button is both the accept and the cancel button,
 * so Enter and Escape both close the dialog with DialogResult.OK.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DatabaseAssessmentTool.Extensions;

namespace DatabaseAssessmentTool
{
    /// <summary>
    /// The program's name, version and build date.
    /// </summary>
    public class About : Form
    {
        public About()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Text = "About";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 110);

            Label label = new Label();
            label.Location = new Point(12, 12);
            label.Size = new Size(276, 60);
            // The {1:d} format gives the short date pattern, the same text as ToShortDateString,
            // which the About test compares against.
            label.Text = string.Format("DB Assessment Tool\nVersion {0}\nBuilt {1:d}",
                assembly.GetName().Version, assembly.GetBuildDate());
            Controls.Add(label);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(213, 78);
            Controls.Add(ok);
            AcceptButton = CancelButton = ok;
        }
    }
}
