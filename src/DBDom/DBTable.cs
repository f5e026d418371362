/*
 * Holds one table's owner, name, id, row count, primary key and its columns keyed by name, all as
 * plain settable properties. ClearIssues extends the base method so that clearing a table also
 * clears the issues of every one of its columns.
 */
using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom
{
    /// <summary>
    /// A table of a database with its columns by name and its primary key, if it has one.
    /// </summary>
    public class DBTable : DBElement
    {
        private DBDatabaseInstance _database;
        private string _owner;
        private string _name;
        private long _id;
        private long _rowCount;
        private DBPrimaryKeyReference _primaryKey;
        /// <summary>
        /// Uses the default string comparer, which is case-sensitive. The parser does not index
        /// into this dictionary; it scans Values with a case-insensitive compare instead.
        /// </summary>
        private Dictionary<string, DBColumn> _columns = new Dictionary<string, DBColumn>();

        public DBDatabaseInstance Database
        {
            get { return _database; }
            set { _database = value; }
        }

        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public long RowCount
        {
            get { return _rowCount; }
            set { _rowCount = value; }
        }

        public DBPrimaryKeyReference PrimaryKey
        {
            get { return _primaryKey; }
            set { _primaryKey = value; }
        }

        public Dictionary<string, DBColumn> Columns
        {
            get { return _columns; }
        }

        public override void ClearIssues()
        {
            base.ClearIssues();
            // Each column keeps its own issue list, so those lists are cleared here as well as the
            // table's own.
            foreach (DBColumn column in _columns.Values)
                column.ClearIssues();
        }

        /// <summary>
        /// The bracketed, owner-qualified name, e.g. [dbo].[Orders], as the scripts use it.
        /// </summary>
        public override string ToString()
        {
            // For example, owner dbo and name Orders give [dbo].[Orders].
            return string.Format("[{0}].[{1}]", _owner, _name);
        }
    }
}
