/*
 * Runs a database scan on a background worker and reports its results only through the
 * StatusUpdated, IssueFound and ScanCompleted events. StartScan stores the instance and locator,
 * then starts worker_DoWork. worker_DoWork loads the SQL texts and tests, then fills one DataSet
 * with schema result sets and character-column samples over a single connection. It then loads
 * that DataSet into the database instance and hands the tables, columns and stored procedures to
 * the locator. RunTests runs the loaded tests on the caller's thread and reads the worker's
 * cancellation flag, so StartScan must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.ServiceModel;

using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Tests;

namespace DatabaseAssessmentTool {
    public class ScanController {

        private DBDatabaseInstance _databaseInstance;
        private System.ComponentModel.BackgroundWorker _worker;
        private INodeDataLocator _locator;
        /// <summary>
        /// Built by LoadTests; each test gets ReportIssue, so issues it finds reach IssueFound
        /// subscribers.
        /// </summary>
        private List<TestBase> _tests;

        public DBDatabaseInstance DatabaseInstance {
            get { return _databaseInstance; }
        }

        public delegate void StatusUpdatedHandler(string msg, int progress);
        public event StatusUpdatedHandler StatusUpdated;
        /// <summary>
        /// Called directly from worker_DoWork, so StatusUpdated handlers run on the worker thread,
        /// not the UI thread.
        /// </summary>
        private void ReportStatus(string msg, int percentage) {
            if (StatusUpdated != null) StatusUpdated(msg, percentage);
        }

        public delegate void IssueFoundHandler(IssueBase item);
        public event IssueFoundHandler IssueFound;
        private void ReportIssue(IssueBase item) {
            if (IssueFound != null) IssueFound(item);
        }

        public event EventHandler ScanCompleted;

        /// <summary>
        /// worker_DoWork catches every exception itself, so this fires after success, cancellation
        /// or a handled failure alike.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            if (ScanCompleted != null) ScanCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// _SqlGetDataSample is a format string: {0} is the column, {1} the table and {2} the
        /// owner, as filled in by the sampling loop.
        /// </summary>
        private string _SqlGetTables;
        private string _SqlGetIndexes;
        private string _SqlGetColumns;
        private string _SqlGetDataSample;
        private string _SqlGetSprocs;

        private void LoadSqlStrings() {
            // All five strings are set together, so checking one is enough to tell they were
            // loaded.
            if (!string.IsNullOrEmpty(_SqlGetTables)) return;   // Already loaded them
            _SqlGetColumns = VersionLoaders.SqlGetColumns;
            _SqlGetDataSample = VersionLoaders.SqlGetDataSample;
            _SqlGetIndexes = VersionLoaders.SqlGetIndexes;
            _SqlGetSprocs = VersionLoaders.SqlGetSprocs;
            _SqlGetTables = VersionLoaders.SqlGetTables;
        }

        private void LoadTests() {
            _tests = new List<TestBase>();
            // Each call replaces the list, so tests from an earlier load are dropped.
            VersionLoaders.LoadTests(_tests, _databaseInstance, ReportIssue);
        }

        /// <summary>
        /// Each call creates a new worker and overwrites _worker, so StopScan afterwards reaches
        /// only the newest scan.
        /// </summary>
        public void StartScan(DBDatabaseInstance database, INodeDataLocator locator) {
            _locator = locator;
            _databaseInstance = database;
            _worker = new System.ComponentModel.BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Only requests cancellation: worker_DoWork checks the flag between sample fetches and
        /// before parsing, so a query already running finishes first.
        /// </summary>
        public void StopScan() {
            if (_worker == null) return;
            if (_worker.IsBusy)
                _worker.CancelAsync();
        }

        private void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {

            try {
                int progress = 0;

                ReportStatus("Loading tests...", progress);
                LoadSqlStrings();
                LoadTests();
                // With no tests, no connection is opened and progress jumps straight to 100.
                if (_tests.Count > 0) {

                    progress++;
                    ReportStatus("Connecting...", progress);

                    DataSet schemaInfo = new DataSet();
                    // First, suck out the datastructure definitions
                    using (SqlConnection cn = new SqlConnection(_databaseInstance.ConnectionString)) {
                        cn.Open();
                        // Progress trace: 1 after connecting, then each of these four fetches adds
                        // 10, giving 41 before sampling starts.
                        FetchData("tables", schemaInfo, _SqlGetTables, cn, ref progress, 10);
                        FetchData("indexes", schemaInfo, _SqlGetIndexes, cn, ref progress, 10);
                        FetchData("columns", schemaInfo, _SqlGetColumns, cn, ref progress, 10);
                        FetchData("storedProcedures", schemaInfo, _SqlGetSprocs, cn, ref progress, 10);
                        // Leaves the next 58 points of progress to the per-column samples, so the
                        // bar ends at 99 before parsing and never passes 100. With 200 columns this
                        // gives 58 / 200 = 0, so progress stops rising during sampling. Max(1, ...)
                        // avoids dividing by zero when no columns come back.
                        int increment = (58 / Math.Max(1, schemaInfo.Tables["columns"].Rows.Count));

                        foreach (DataRow row in schemaInfo.Tables["columns"].Rows) {    // Look for columns we want samples of
                            if (_worker.CancellationPending) break;
                            // The columns query must return Owner, TableName, Name and Type
                            // fields, and a missing one throws into the handler below.
                            string owner = row["Owner"].ToString();
                            string tableName = row["TableName"].ToString();
                            string col = row["Name"].ToString();
                            string type = row["Type"].ToString();
                            // Only character types are sampled; every other type is skipped
                            // without a fetch.
                            switch (type.ToLower()) {
                                case "char":
                                case "varchar":
                                case "nchar":
                                case "nvarchar":
                                    FetchData(
                                        string.Format("sample data for {0}.{1}", tableName, col),
                                        string.Format("{0}_[{1}].[{2}].[{3}]",
                                            "tableSampleData", owner, tableName, col),
                                        schemaInfo,
                                        string.Format(_SqlGetDataSample, col.Replace("]", "]]"), tableName.Replace("]", "]]"), owner.Replace("]", "]]")),
                                        cn,
                                        ref progress,
                                        increment
                                    );
                                    break;
                            }
                        }
                    }
                    // On cancellation the fetched DataSet is never loaded and nothing is placed
                    // with the locator.
                    if (!_worker.CancellationPending) {

                        // For example, 41 plus the sampling increments, plus one here, gives the
                        // parsing step.
                        ReportStatus("Parsing data...", ++progress);
                        _databaseInstance.Load(schemaInfo);

                        foreach (DBTable curTbl in _databaseInstance.Tables.Values) {
                            _locator.PlaceNodeData(curTbl, EventArgs.Empty);        // Display tables first, so that if there's an issue with the columns it's attached relatively correctly
                            foreach (DBColumn curCol in curTbl.Columns.Values)
                                _locator.PlaceNodeData(curCol, EventArgs.Empty);
                        }

                        foreach (DataRow row in schemaInfo.Tables["storedProcedures"].Rows) {   // Handle sprocs: load, add to database, and place in scan tree
                            string name = row["Name"].ToString();
                            DBStoredProcedure item = new DBStoredProcedure();
                            item.Name = name;
                            item.Load(row["definition"].ToString(), _databaseInstance);
                            _databaseInstance.StoredProcedures.Add(item.Name, item);
                            _locator.PlaceNodeData(item, EventArgs.Empty);
                        }

                        ReportStatus("Finished", 100);
                    }

                    // Checked again because cancellation can arrive during parsing, in which case
                    // "Finished" is followed by "Cancelled".
                    if (_worker.CancellationPending)
                        ReportStatus("Cancelled", progress);
                } else
                    ReportStatus("No tests to run, nothing to do", 100);
            } catch (Exception ex) {
                // Connection, query and load failures all end here, so the worker still completes
                // and ScanCompleted fires.
                ExceptionHandler.HandleException("Database Scan", ex, true);
            }
        }


        /// <summary>
        /// Runs synchronously on the caller's thread, and loads tests itself if none are present
        /// yet.
        /// </summary>
        public void RunTests() {
            if (_tests == null || _tests.Count == 0)
                LoadTests();
            int progress = 0;
            // Divides the range equally among the tests with integer division. For 3 tests each
            // step is 33, and the final report sets 100. Max(1, ...) avoids dividing by zero when
            // LoadTests still yields no tests.
            int increment = (100 - progress) / Math.Max(1, _tests.Count);

            foreach (TestBase curTest in _tests) {
                if (_worker.CancellationPending) break;
                curTest.RunTest();
                // Progress advances by the fixed increment, and the remainder from integer
                // division is covered by the final 100 report.
                progress += increment;
                ReportStatus("Tested: " + curTest.Name, progress);
            }
            ReportStatus("Finished", 100);
        }



        /// <summary>
        /// Uses the progress label as the DataTable name, which is how "tables", "indexes",
        /// "columns" and "storedProcedures" get their names.
        /// </summary>
        private void FetchData(string name, DataSet data, string sql, SqlConnection cn, ref int progress, int increment) {
            FetchData(name, name, data, sql, cn, ref progress, increment);
        }

        private void FetchData(string name, string tableName, DataSet data, string sql, SqlConnection cn, ref int progress, int increment) {
            // The increment is added before the query runs, so the reported figure already counts
            // the step being started.
            progress += increment;
            ReportStatus(string.Format("Fetching {0}...", name), progress);

            DataTable tbl = new DataTable();        // Place results in temp datatable
            using (SqlCommand command = new SqlCommand(sql, cn)) {
                command.CommandType = CommandType.Text;
                tbl.Load(command.ExecuteReader());
            }
            // DataSet.Tables.Add throws on a duplicate table name, so each name must be unique per
            // scan; the sampling names include owner, table and column for that reason.
            tbl.TableName = tableName;
            data.Tables.Add(tbl);
        }


    }
}
