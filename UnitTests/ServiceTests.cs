/*
 * Runs the service executable under mono on a set port, giving it the newest version to offer and
 * a file to write received reports into. It then exercises VersionLoaders.CheckForUpdates and
 * error reporting from a scan that fails. Each test starts its own process, and TearDown kills any
 * that still runs. The error-report tests drive the program from the form's start, answer its
 * dialogs and read back what the service stored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using DatabaseAssessmentTool;
using NUnit.Framework;

namespace UnitTests
{
    /// <summary>
    /// The update check and error reports against the web service stand-in, started on the port
    /// of this assembly's app.config.
    /// </summary>
    [TestFixture]
    public class ServiceTests
    {
        private const int Port = 18733;
        private Process _service;
        private string _reports;

        private static string Version
        {
            // The program's own assembly version; offering it as the newest means no update.
            get { return typeof(DBScan).Assembly.GetName().Version.ToString(); }
        }

        private void StartService(string newest)
        {
            string exe = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(TestSupport.DataFile("Rules.sql"))),
                Path.Combine("..", Path.Combine("stubs", Path.Combine("DatService", Path.Combine("bin", Path.Combine("Debug", "DatServiceStandIn.exe"))))));
            _reports = Path.GetTempFileName();
            // The temporary file is deleted at once, so its existence later shows that a report
            // was received.
            File.Delete(_reports);
            // The arguments are the port, the newest version and the quoted report file path.
            _service = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} \"{3}\"", exe, Port, newest, _reports)) { UseShellExecute = false });
            // Ready once it answers over HTTP, here with a fault for a request that is not SOAP.
            TestSupport.WaitFor(delegate
            {
                try { new WebClient().DownloadString("http://localhost:" + Port + "/"); }
                catch (WebException ex) { return ex.Response != null; }
                return true;
            });
        }

        [TearDown]
        public void StopService()
        {
            // StartAndFailTheScan calls this itself before reading the report file. After that
            // _service is null and TearDown does nothing.
            if (_service != null && !_service.HasExited)
            {
                _service.Kill();
                _service.WaitForExit();
            }
            _service = null;
        }

        [TestCase(DialogResult.No, false)]
        [TestCase(DialogResult.Yes, true)]
        public void ANewerVersionAsksWhetherToGoOn(DialogResult answer, bool goesOn)
        {
            StartService("99.0");
            // result starts opposite to the expected outcome, so the assertion passes only if
            // CheckForUpdates set it.
            bool result = !goesOn;
            CollectionAssert.AreEqual(new[] { "Update Available" },
                TestSupport.Answering(delegate { result = VersionLoaders.CheckForUpdates(); }, TestSupport.Press(answer)));
            Assert.AreEqual(goesOn, result);
        }

        [Test]
        public void TheCurrentVersionGoesOnWithoutAsking()
        {
            StartService(Version);
            bool result = false;
            CollectionAssert.IsEmpty(TestSupport.Answering(delegate { result = VersionLoaders.CheckForUpdates(); }));
            Assert.IsTrue(result);
        }

        [Test]
        public void AnUnreachableServiceIsReportedAndPassedOver()
        {
            // No service runs here, so the check fails and shows Unexpected Error; once that is
            // cancelled, it still lets the program go on.
            bool result = false;
            CollectionAssert.AreEqual(new[] { "Unexpected Error" },
                TestSupport.Answering(delegate { result = VersionLoaders.CheckForUpdates(); }, TestSupport.Press(DialogResult.Cancel)));
            Assert.IsTrue(result);
        }

        /// <summary>
        /// From the program's start: the database dialog names a server or database that cannot
        /// be had, and the scan's error is reported through the Error dialog.
        /// </summary>
        private string[] StartAndFailTheScan(string server, string database, DialogResult send, out string report)
        {
            TestSupport.StartSqlServer();
            StartService(Version);
            string shown = null;
            // Showing the form opens the database dialog, answered first, and the wait holds until
            // Select is enabled and the tree has a node. The failing scan then brings up the Error
            // dialog, answered second.
            DBScan form = new DBScan();
            TestSupport.Answering(delegate
            {
                form.Show();
                TestSupport.WaitFor(delegate { return TestSupport.Get<ToolStripButton>(form, "_select").Enabled && TestSupport.Get<TreeView>(form, "_resultsTree").Nodes.Count > 0; });
            },
            delegate(Form locate)
            {
                DBLocate dialog = (DBLocate)locate;
                dialog.ServerName = server;
                dialog.DatabaseName = database;
                dialog.UserName = "sa";
                dialog.Password = "secret";
                dialog.DialogResult = DialogResult.OK;
            },
            delegate(Form error)
            {
                Assert.IsTrue(((Error)error).IncludeScreenshot);
                // Show Report opens a ShowScript viewer with the report text, which is captured
                // before the Error dialog is answered.
                TestSupport.Answering(delegate { TestSupport.Call(error, "_showReport_Click", null, EventArgs.Empty); },
                    delegate(Form viewer)
                    {
                        shown = ((ShowScript)viewer).Script;
                        viewer.Close();
                    });
                error.DialogResult = send;
            });
            form.Close();
            form.Dispose();
            StringAssert.StartsWith("Location: Database Scan", shown);
            StringAssert.Contains("Version: " + Version, shown);
            StringAssert.Contains("Machine: " + Environment.MachineName, shown);
            StringAssert.Contains("System.Data.SqlClient.SqlException", shown);
            report = shown;
            StopService();
            // No file means the service received nothing.
            return File.Exists(_reports) ? File.ReadAllLines(_reports) : new string[0];
        }

        [Test]
        public void SendReportLandsTheReportWithAScreenshot()
        {
            string report;
            string[] landed = StartAndFailTheScan("localhost,1", "Sample", DialogResult.OK, out report);
            // The first stored line announces the report and names its screenshot file; the
            // remaining lines equal the report as shown.
            StringAssert.StartsWith("=== Report 1 received", landed[0]);
            StringAssert.EndsWith(".1.png", landed[0]);
            Assert.AreEqual(report.Trim(), string.Join(Environment.NewLine, landed, 1, landed.Length - 1).Trim());
            byte[] png = File.ReadAllBytes(_reports + ".1.png");
            // The screenshot starts with the first two bytes of the PNG signature.
            Assert.AreEqual(0x89, png[0]);
            Assert.AreEqual((byte)'P', png[1]);
        }

        [Test]
        public void DontSendReportLandsNothing()
        {
            string report;
            // The real server with an unknown database fails at login, and Cancel sends nothing.
            CollectionAssert.IsEmpty(StartAndFailTheScan("localhost," + TestSupport.SqlPort, "Unknown", DialogResult.Cancel, out report));
            StringAssert.Contains("Cannot open database \"Unknown\" requested by the login.", report);
        }
    }
}
