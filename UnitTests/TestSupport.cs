using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DatabaseAssessmentTool;
using DatabaseAssessmentTool.DBDom;
using NUnit.Framework;

namespace UnitTests
{
    /// <summary>
    /// Runs the program's own pieces as it joins them: the main form scanning a database of the
    /// SQL Server stand-in (started in this process), and each dialog answered as a user would.
    /// </summary>
    public static class TestSupport
    {
        public const int SqlPort = 14331;
        private static bool _started;

        public static string DataFile(string name)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(Path.Combine(dir.FullName, "Data"), name)))
                dir = dir.Parent;
            return Path.Combine(Path.Combine(dir.FullName, "Data"), name);
        }

        public static void StartSqlServer()
        {
            if (_started) return;
            string sample = Path.Combine(Path.Combine(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(DataFile("Rules.sql"))), ".."), "stubs"), "SqlServer");
            SqlServerStandIn.TdsServer.Start(SqlPort, DataFile("Rules.sql"), DataFile("Text.sql"), Path.Combine(sample, "Sample.sql"));
            _started = true;
        }

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// The main form after a scan through its own StartScan, pumping its messages until the
        /// scan completes.
        /// </summary>
        public static DBScan Scan(string server, string database)
        {
            DBScan form = StartScan(server, database);
            WaitForScan(form);
            return form;
        }

        /// <summary>
        /// The main form with its scan started, not waited for.
        /// </summary>
        public static DBScan StartScan(string server, string database)
        {
            StartSqlServer();
            DBScan form = new DBScan();
            IntPtr handle = form.Handle;
            Call(form, "StartScan", server, database, false, "sa", "secret");
            return form;
        }

        public static void WaitForScan(DBScan form)
        {
            WaitFor(delegate { return Get<ToolStripButton>(form, "_select").Enabled; });
        }

        public static DBScan Scan(string database)
        {
            return Scan("localhost," + SqlPort, database);
        }

        public static ScanController Controller(DBScan form)
        {
            return Get<ScanController>(form, "_controller");
        }

        /// <summary>
        /// Pumps the form's messages until done; an exception the UI thread raised meanwhile fails
        /// the test, as the program would have shown it.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            Exception raised = null;
            System.Threading.ThreadExceptionEventHandler handler = delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { raised = raised ?? e.Exception; };
            Application.ThreadException += handler;
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                while (!done() && raised == null)
                {
                    if (watch.Elapsed.TotalSeconds > 60) Assert.Fail("Timed out");
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Application.DoEvents();
            }
            finally
            {
                Application.ThreadException -= handler;
            }
            if (raised != null) throw new Exception("The UI thread raised an exception", raised);
        }

        /// <summary>
        /// Answers each modal form that opens while the action runs, in order, with the answers
        /// given; returns the titles of the forms answered.
        /// </summary>
        public static List<string> Answering(Action action, params Action<Form>[] answers)
        {
            List<string> seen = new List<string>();
            Queue<Action<Form>> pending = new Queue<Action<Form>>(answers);
            List<Form> known = new List<Form>();
            foreach (Form open in Application.OpenForms) known.Add(open);
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (known.Contains(open) || !open.Visible || open is DBScan) continue;
                    known.Add(open);
                    seen.Add(open.Text);
                    if (pending.Count > 0) pending.Dequeue()(open);
                    else open.Close();
                    break;
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        public static Action<Form> Press(DialogResult result)
        {
            return delegate(Form form) { form.DialogResult = result; };
        }

        public static DBTable Table(DBScan form, string name)
        {
            return Controller(form).DatabaseInstance.Tables[name];
        }

        public static List<string> IssueNames(DBElement element)
        {
            List<string> names = new List<string>();
            foreach (IssueBase issue in element.Issues)
                names.Add(issue.Severity + ": " + issue.Description);
            return names;
        }
    }
}
