using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom
{
    /// <summary>
    /// A server by its name, holding the databases scanned on it.
    /// </summary>
    public class DBServer : DBElement
    {
        private string _name;
        private List<DBDatabaseInstance> _databases = new List<DBDatabaseInstance>();

        public DBServer(string name)
        {
            _name = name;
        }

        public List<DBDatabaseInstance> Databases
        {
            get { return _databases; }
        }

        /// <summary>
        /// The name as given, which the connection string uses as its data source.
        /// </summary>
        public override string ToString()
        {
            return _name;
        }
    }
}
