/*
 * Models one database as a set of tables, columns and stored procedures, and keeps a connection
 * string in step with its settings. Each connection property setter rebuilds the string, so it
 * reflects the latest server, name and credential values. Load fills the table and column maps
 * from a DataSet in two passes. The first pass builds everything and links foreign keys whose
 * targets already exist; the second links the rest once every table is present. ClearIssues walks
 * the same maps to drop findings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.Exceptions;
using Library.Net.Data;
using System.Data;
using DatabaseAssessmentTool.SqlScript;

namespace DatabaseAssessmentTool.DBDom
{
    public class DBDatabaseInstance : DBElement
    {
        private String _name = String.Empty;
        private DBServer _server;
        /// <summary>
        /// Null until one of the connection property setters first runs, because the constructor
        /// does not build it.
        /// </summary>
        private String _connectionString;
        private Boolean _integratedSecurity = true;
        private String _userName = String.Empty;
        private String _password = String.Empty;
        /// <summary>
        /// Keyed by table name as loaded, and foreign key names are resolved against these keys.
        /// </summary>
        private Dictionary<String, DBTable> _tables = new Dictionary<String, DBTable>();
        private Dictionary<String, DBStoredProcedure> _sprocs = new Dictionary<String, DBStoredProcedure>();
        private SqlScriptWriter _writer;

        public DBDatabaseInstance()
        {
            // The script writer is bound to this instance from construction, and the Writer setter
            // can replace it.
            this._writer = new SqlScriptWriter(this);
        }

        #region Properties

        public String Name
        {
            get { return _name; }
            set
            {
                _name = value;
                BuildConnectionString();
            }
        }

        public DBServer Server
        {
            get { return _server; }
            set
            {
                _server = value;
                BuildConnectionString();
            }
        }

        public String ConnectionString
        {
            get { return _connectionString; }
        }

        public Boolean IsIntegratedSecurity
        {
            get { return _integratedSecurity; }
            set
            {
                _integratedSecurity = value;
                BuildConnectionString();
            }
        }

        public String UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                BuildConnectionString();
            }
        }

        public String Password
        {
            get { return _password; }
            set
            {
                _password = value;
                BuildConnectionString();
            }
        }

        public Dictionary<String, DBTable> Tables
        {
            get { return _tables; }
        }

        public Dictionary<String, DBStoredProcedure> StoredProcedures
        {
            get { return _sprocs; }
        }

        public SqlScriptWriter Writer
        {
            get { return this._writer; }
            set { this._writer = value; }
        }
        #endregion

        /// <summary>
        /// Appends only the parts that are set, with the server in its string form. Example: server
        /// srv, Name Sales and integrated security give Data Source=srv;Initial
        /// Catalog=Sales;Integrated Security=True. With integrated security off, user u and
        /// password p, the end becomes User ID=u; Password=p;.
        /// </summary>
        private void BuildConnectionString()
        {
            StringBuilder connStr = new StringBuilder();
            if (_server != null)
            {
                connStr.AppendFormat("Data Source={0};", _server);
            }
            if (!String.IsNullOrEmpty(this._name))
            {
                connStr.AppendFormat("Initial Catalog={0};", this._name);
            }
            if (_integratedSecurity)
            {
                connStr.Append("Integrated Security=True");
            }
            else
            {
                connStr.AppendFormat("User ID={0}; Password={1};", _userName, _password);
            }

            this._connectionString = connStr.ToString();
        }

        public override void ClearIssues()
        {
            _issues.Clear();
            foreach (DBTable table in _tables.Values)
            {
                table.ClearIssues();
            }
            foreach (DBStoredProcedure sproc in _sprocs.Values)
            {
                // Walks backwards so that RemoveAt does not shift entries still to be visited;
                // SprocParseIssue entries stay and all other issues are removed.
                for (int i = sproc.Issues.Count - 1; i >= 0; i--)
                {
                    if (!(sproc.Issues[i] is SprocParseIssue))
                    {
                        sproc.Issues.RemoveAt(i);
                    }
                }
            }
        }

        public void Load(DataSet data)
        {
            // Expects DataSet tables named tables and columns, plus optional per-column sample
            // tables.
            foreach (DataRow row in data.Tables["tables"].Rows)
            {
                DBTable table = new DBTable();
                table.Database = this;
                table.Owner = row["Owner"].ToString();
                table.RowCount = row.GetLongValue("rows");
                table.ID = row.GetLongValue("TableID");
                table.Name = row["TableName"].ToString();
                // Dictionary.Add throws ArgumentException if two rows share a TableName.
                _tables.Add(table.Name, table);

                // -1 means no primary key column. When PKID is present, it is replaced by the
                // colid value and matched against each column's ID below.
                Int32 pkColumnID = -1;
                if (!row.IsNull("PKID"))
                {
                    table.PrimaryKey = new DBPrimaryKeyReference();
                    table.PrimaryKey.ID = row.GetLongValue("PKID");
                    table.PrimaryKey.Name = row["PKName"].ToString();
                    table.PrimaryKey.IsClustered = row.GetBoolValue("IsClustered");

                    pkColumnID = Int32.Parse(row["colid"].ToString());
                }

                // The filter expression selects this table's column rows, e.g. TableID=42.
                DataRow[] columnRows = data.Tables["columns"].Select("TableID=" + table.ID.ToString());
                foreach (DataRow columnRow in columnRows)
                {
                    DBColumn c = new DBColumn();
                    c.DataType = DBColumnType.GetType(columnRow["Type"].ToString(), columnRow.GetIntValue("Size"), columnRow.GetIntValue("Scale"));
                    c.IsIdentity = columnRow.GetBoolValue("IsIdentity");
                    c.Name = columnRow["Name"].ToString();
                    c.ID = columnRow.GetLongValue("ColumnID");
                    c.IsNullable = columnRow.GetBoolValue("IsNullable");
                    c.Table = table;
                    table.Columns.Add(c.Name, c);

                    if (c.ID == pkColumnID)
                    {
                        table.PrimaryKey.Column = c;
                    }

                    if (!columnRow.IsNull("FKTable"))
                    {
                        c.ForeignKey = new DBKeyReference();
                        c.ForeignKey.ID = columnRow.GetLongValue("FKTable");
                        c.ForeignKey.Name = columnRow["ForeignKey"].ToString();
                        // The name is split at the first dot, so Orders.CustomerID gives table
                        // Orders and column CustomerID. A name with no dot makes Substring throw
                        // ArgumentOutOfRangeException.
                        var dotIndex = c.ForeignKey.Name.IndexOf('.');
                        var tblName = c.ForeignKey.Name.Substring(0, dotIndex);
                        var colName = c.ForeignKey.Name.Substring(dotIndex + 1);
                        // Resolves here only when the target table was added earlier, or is this
                        // same table with the column already added; otherwise Column stays null
                        // until the second pass.
                        if (this._tables.ContainsKey(tblName) && this._tables[tblName].Columns.ContainsKey(colName))
                        {
                            c.ForeignKey.Column = this._tables[tblName].Columns[colName];
                        }
                        else
                        {
                            c.ForeignKey.Column = null;
                        }
                    }

                    // Sample data for a column is read from a table named tableSampleData_
                    // followed by the column's string form. Rows with a null Value are skipped.
                    String tableName = String.Format("{0}_{1}", "tableSampleData", c);
                    if (data.Tables.Contains(tableName))
                    {
                        foreach (DataRow sampleRow in data.Tables[tableName].Rows)
                        {
                            if (!sampleRow.IsNull("Value"))
                            {
                                c.SampleValues.Add(sampleRow["Value"].ToString(), sampleRow.GetLongValue("Count"));
                            }
                        }
                    }
                }
            }

            // Every table is loaded by now, so each still-unlinked key either resolves or raises
            // InvalidForeignKeyReferenceException. That exception ends Load, and tables already
            // added stay in the map.
            foreach (DBTable table in this._tables.Values)
            {
                foreach (DBColumn column in table.Columns.Values)
                {
                    if (column.ForeignKey != null && column.ForeignKey.Column == null)
                    {
                        var dotIndex = column.ForeignKey.Name.IndexOf('.');
                        var tblName = column.ForeignKey.Name.Substring(0, dotIndex);
                        var colName = column.ForeignKey.Name.Substring(dotIndex + 1);
                        if (this._tables.ContainsKey(tblName) && this._tables[tblName].Columns.ContainsKey(colName))
                        {
                            column.ForeignKey.Column = this._tables[tblName].Columns[colName];
                        }
                        else
                        {
                            throw new InvalidForeignKeyReferenceException(column.ToString(), column.ForeignKey.Name);
                        }
                    }
                }
            }
        }

    }
}
