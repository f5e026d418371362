/*
 * Turns an unexpected exception into a text report that is always written to the trace. When
 * showDialog is true, it also shows the report in the Error dialog and can send it through the web
 * service client. HandleException first picks an owner window; if it is called off that window's
 * thread, it re-enters itself through Invoke, so the screenshot, dialog and message box all run on
 * the UI thread. The screenshot is taken before the dialog opens and is sent only if the user
 * keeps the dialog's screenshot option.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DatabaseAssessmentTool.DatService;

namespace DatabaseAssessmentTool
{
    /// <summary>
    /// Reports unexpected errors: the Error dialog over the main window, on its thread, offers to
    /// send the report, with a screenshot of the program, through the web service.
    /// </summary>
    public static class ExceptionHandler
    {
        public static void HandleException(string where, Exception ex, bool showDialog)
        {
            // The main window once it shows, else the first window open.
            Form owner = null;
            foreach (Form open in Application.OpenForms)
            {
                // Forms without a handle are skipped because InvokeRequired and Invoke need one.
                if (!open.IsHandleCreated) continue;
                if (open is DBScan && open.Visible) { owner = open; break; }
                if (owner == null) owner = open;
            }
            // With no owner, everything runs on the calling thread and the dialog opens without a
            // parent.
            if (owner != null && owner.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run the whole handler,
                // dialog and any send included; the re-entered call sees InvokeRequired as false
                // and goes on.
                owner.Invoke((MethodInvoker)delegate { HandleException(where, ex, showDialog); });
                return;
            }

            string report = BuildReport(where, ex);
            Trace.WriteLine(report);
            if (!showDialog)
                return;

            // Captured before ShowDialog so the Error dialog is not in the picture; null when
            // there is no visible owner or the capture fails.
            byte[] screenshot = TakeScreenshot(owner);
            using (Error dialog = new Error())
            {
                dialog.Report = report;
                // Only OK sends; any other result leaves the report in the trace alone.
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                    SendReport(owner, report, dialog.IncludeScreenshot ? screenshot : null);
            }
        }

        /// <summary>
        /// Where it happened, the exception with its inner ones and their stacks, the program's
        /// version and the machine.
        /// </summary>
        internal static string BuildReport(string where, Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Location: {0}{1}", where, Environment.NewLine);
            sb.AppendFormat("Version: {0}{1}", Assembly.GetExecutingAssembly().GetName().Version, Environment.NewLine);
            sb.AppendFormat("Machine: {0} ({1}, CLR {2}){3}", Environment.MachineName, Environment.OSVersion, Environment.Version, Environment.NewLine);
            // The u format writes universal time in sortable form ending in Z.
            sb.AppendFormat("Time: {0:u}{1}", DateTime.UtcNow, Environment.NewLine);
            sb.Append(Environment.NewLine);
            // Exception.ToString includes the type, message, stack trace and the chain of inner
            // exceptions.
            sb.Append(ex.ToString());
            return sb.ToString();
        }

        private static byte[] TakeScreenshot(Form owner)
        {
            // A missing or hidden owner gives no screenshot rather than a capture of whatever else
            // sits at those bounds.
            if (owner == null || !owner.Visible)
                return null;
            try
            {
                Rectangle bounds = owner.Bounds;
                // Bounds is the outer window rectangle, frame included, and CopyFromScreen copies
                // those screen pixels, so anything overlapping the window shows too. A zero-sized
                // window makes the Bitmap constructor throw, which the catch turns into null.
                using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                        graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    using (MemoryStream stream = new MemoryStream())
                    {
                        bitmap.Save(stream, ImageFormat.Png);
                        return stream.ToArray();
                    }
                }
            }
            catch (Exception shotError)
            {
                // A failed capture is traced and swallowed, so it never stops the report from
                // being shown.
                Trace.WriteLine("No screenshot: " + shotError.Message);
                return null;
            }
        }

        private static void SendReport(Form owner, string report, byte[] screenshot)
        {
            try
            {
                // A new client is made for each report, and Close runs only after LogError
                // returns.
                DatServicesSoapClient client = new DatServicesSoapClient();
                client.LogError(report, screenshot);
                client.Close();
            }
            catch (Exception sendError)
            {
                // A send failure is shown to the user instead of being rethrown.
                MessageBox.Show(owner, "The report could not be sent: " + sendError.Message, "Send Report",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
