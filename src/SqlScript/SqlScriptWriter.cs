/*
 * Collects a generated SQL script in three buffers that fixes append to: declarations, actions and
 * cleanup. ToString builds the whole script from a warning header, a USE line for the database, a
 * GO separator, and then the sections in that order. The declaration and cleanup sections are left
 * out when blank, while the fixes heading always appears. Calling ToString does not clear the
 * buffers, so it can be called again as fixes add more text.
 */
using System;
using System.Linq;
using System.Text;

namespace DatabaseAssessmentTool.SqlScript
{
    public class SqlScriptWriter
    {
        private DBDom.DBDatabaseInstance _databaseInstance;

        private StringBuilder _declarations = new StringBuilder();
        public StringBuilder Declarations
        {
            get { return _declarations; }
        }
        
        private StringBuilder _actions = new StringBuilder();
        public StringBuilder Actions
        {
            get { return _actions; }
        }

        private StringBuilder _cleanup = new StringBuilder();
        public StringBuilder CleanUp
        {
            get { return _cleanup; }
        }


        public SqlScriptWriter(DBDom.DBDatabaseInstance instance)
        {
            _databaseInstance = instance;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("-- -- -- -- -- -- -- -- -- -- -- -- -- -- --");
            sb.Append(Environment.NewLine);
            sb.Append("-- Database Assessment Tool Generated Script");
            sb.Append(Environment.NewLine);
            sb.Append("-- -- -- -- -- -- -- -- -- -- -- -- -- -- --");
            sb.Append(Environment.NewLine);
            sb.Append("-- It is STRONGLY recommended that you review this script carefully");
            sb.Append(Environment.NewLine);
            sb.Append("-- BEFORE attempting to execute it against any database.");
            sb.Append(Environment.NewLine);
            sb.Append("-- Example Vendor makes no warranty, expressed or implied, against data loss.");
            sb.Append(Environment.NewLine);

            // Doubling ']' keeps the name bracketed: "my]db" becomes USE [my]]db].
            sb.AppendFormat("USE [{0}]", _databaseInstance.Name.Replace("]", "]]"));
            sb.Append(Environment.NewLine);
            // Ends the USE line as its own batch, which FixBase.Implement splits on.
            sb.Append("GO");
            sb.Append(Environment.NewLine);

            // Trimming drops blank lines at the edges of what fixes appended, so an empty section
            // counts as empty.
            string snippet = _declarations.ToString().Trim();
            if (string.IsNullOrEmpty(snippet) == false)
            {
                sb.Append(Environment.NewLine);
                sb.Append("-- ** Declarations and preparation ** --");
                sb.Append(Environment.NewLine);
                sb.Append(snippet);
                sb.Append(Environment.NewLine);
            }

            sb.Append(Environment.NewLine);
            sb.Append("-- ** Fixes ** --");
            sb.Append(Environment.NewLine);
            sb.Append(_actions.ToString().Trim());
            sb.Append(Environment.NewLine);

            snippet = _cleanup.ToString().Trim();
            if (string.IsNullOrEmpty(snippet) == false)
            {
                sb.Append(Environment.NewLine);
                sb.Append("-- ** Cleanup ** --");
                sb.Append(Environment.NewLine);
                sb.Append(snippet);
                sb.Append(Environment.NewLine);
            }

            return sb.ToString();
        }
    }
}
