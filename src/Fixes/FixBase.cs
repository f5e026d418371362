/*
 * Base of each fix, which runs an issue's repair in one of two ways. RenderScript asks Decide once
 * and, on a yes, appends SQL to the writer taken from the database. Implement scripts into a fresh
 * writer instead and runs that script batch by batch against the database. Database must be set
 * before either call, because it supplies the writer and the connection string. The decided and
 * scripted flags make repeated RenderScript calls prompt and append only once.
 */
using System;
using System.Text.RegularExpressions;

namespace DatabaseAssessmentTool.Fixes
{
    public abstract class FixBase
    {
        private bool _resolved = false;
        public bool Resolved
        {
            get { return _resolved; }
            set { _resolved = value; }
        }

        private IssueBase _source;
        public IssueBase IssueSource
        {
            get { return _source; }
            set { _source = value; }
        }

        private DBDom.DBDatabaseInstance _database;
        internal DBDom.DBDatabaseInstance Database
        {
            get { return _database; }
            set 
            { 
                _database = value;
                if (_database != null)
                    _writer = _database.Writer;
            }
        }

        private bool Generate()
        {
            if (_scripted == false)
            {
                // Once Decide has said yes it is not asked again. A no leaves _decided false, so a
                // later call prompts again.
                if (_decided == false && Decide())
                    _decided = true;
                if (_decided == true)
                {
                    AddScript(_writer);
                    _scripted = true;
                }
            }
            // True once the fix has been scripted, including by an earlier call.
            return _scripted;
        }

        /// <summary>
        /// Returns false without running anything when Decide says no.
        /// </summary>
        public virtual bool Implement()
        {
            Library.Net.Data.Database db = GetDataAccess();
            _writer = new SqlScript.SqlScriptWriter(_database);
            // A fix scripted before is scripted again into this writer, so that its SQL runs.
            _scripted = false;
            bool done = RenderScript();
            // The script runs batch by batch, split on its GO separator lines.
            string[] commands = Regex.Split(_writer.ToString(), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (string stmt in commands)
            {
                if (done && stmt.Trim().Length > 0)
                    db.ExecuteSql(stmt);
            }
            // Restores the shared writer, so later RenderScript calls append to the database's
            // script and not to this temporary one.
            _writer = _database.Writer;
            return done;
        }


        protected abstract bool Decide();
        protected abstract void AddScript(SqlScript.SqlScriptWriter writer);


        private SqlScript.SqlScriptWriter _writer;
        private bool _decided = false;
        private bool _scripted = false;

        public bool RenderScript()
        {
            return Generate();
        }

        protected Library.Net.Data.Database GetDataAccess()
        {
            // Uses the base class's database instance, so Database must already be assigned.
            return Library.Net.Data.Database.GetInstance(_database.ConnectionString);
        }

    }
}
