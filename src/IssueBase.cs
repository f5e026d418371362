/*
 * Base of every issue a test reports. Description, severity and details are fixed at construction.
 * The fix and database instance are attached afterwards. Both Resolve methods pass the database
 * and the issue itself to the fix before using it. Resolve only adds the fix to the database's
 * shared script, while ResolveImmediately runs it against the database. Resolved is set only on
 * success, and an issue without a fix returns false.
 */
namespace DatabaseAssessmentTool
{
    public abstract class IssueBase
    {
        private string _description;
        public string Description
        {
            get { return _description; }
        }

        private string _details;
        public string Details
        {
            get { return _details; }
        }

        /// <summary>
        /// Ordered by underlying value, from None (0) to Critical (3).
        /// </summary>
        public enum IssueSeverity
        {
            None,
            Minor,
            Intermediate,
            Critical
        }

        private IssueSeverity _severity;
        public IssueSeverity Severity
        {
            get { return _severity; }
        }

        /// <summary>
        /// Starts true, and callers may turn it off.
        /// </summary>
        private bool _isNotable = true;
        public bool IsNotable
        {
            get { return _isNotable; }
            set { _isNotable = value; }
        }

        private Fixes.FixBase _fix;
        public Fixes.FixBase Fix
        {
            get { return _fix; }
            set { _fix = value; }
        }

        private DBDom.DBDatabaseInstance _database;
        internal DBDom.DBDatabaseInstance Database
        {
            get { return _database; }
            set { _database = value; }
        }

        public IssueBase(string desc, IssueSeverity sev, string details)
        {
            _description = desc;
            _severity = sev;
            _details = details;
        }

        public override string ToString()
        {
            return _description;
        }


        public bool ResolveImmediately()
        {
            bool done = false;
            if (_fix != null)
            {
                // Must come before the fix runs, since the fix's Database setter picks its script
                // writer and connection from it.
                _fix.Database = _database;
                _fix.IssueSource = this;
                done = _fix.Implement();
                if (done) _fix.Resolved = true;
            }
            return done;
        }

        public bool Resolve()
        {
            bool done = false;
            if (_fix != null)
            {
                _fix.Database = _database;
                _fix.IssueSource = this;
                // May return true without prompting when the fix was already scripted earlier.
                done = _fix.RenderScript();
                if (done) _fix.Resolved = true;
            }
            return done;
        }

        public abstract void Locate(INodeDataLocator locator);

    }
}
