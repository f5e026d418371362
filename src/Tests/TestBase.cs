/*
 * Base of each test. DatabaseInstance is set first, then RunTest scans it and passes what it finds
 * to ReportIssue, which raises IssueFound.
 */
using Library.Net.Data;

namespace DatabaseAssessmentTool.Tests
{
    public abstract class TestBase
    {
        private DBDom.DBDatabaseInstance _database;
        public DBDom.DBDatabaseInstance DatabaseInstance
        {
            get { return _database; }
            set { _database = value; }
        }

        public abstract string Name { get; }

        public abstract void RunTest();



        public delegate void IssueFoundHandler(IssueBase item);
        public event IssueFoundHandler IssueFound;
        protected void ReportIssue(IssueBase item)
        {
            // The issue keeps this database so that its fix can later script or run against it.
            item.Database = _database;
            // With no subscriber the issue is silently dropped.
            if (IssueFound != null)
                IssueFound(item);
        }


        protected TestBase()
        {
        }

    }
}
