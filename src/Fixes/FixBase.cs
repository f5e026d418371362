using System;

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
                if (_decided == false && Decide())
                    _decided = true;
                if (_decided == true)
                {
                    AddScript(_writer);
                    _scripted = true;
                }
            }
            return _scripted;
        }

        public virtual bool Implement()
        {
            Library.Net.Data.Database db = GetDataAccess();
            _writer = new SqlScript.SqlScriptWriter(_database);
            RenderScript();
            string[] commands = _writer.ToString().Split(Environment.NewLine[0]);
            foreach (string stmt in commands)
            {
                if (stmt.Trim().StartsWith("--") == false)
                    db.ExecuteSql(stmt);
            }
            _writer = _database.Writer;
            return true;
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
            return Library.Net.Data.Database.GetInstance(_database.ConnectionString);
        }

    }
}
