/*
 * Runs the base class's calls against SQL Server with SqlClient. Each stored-procedure call and
 * each data call opens its own connection and disposes it when done. The scalar SQL path can
 * instead use the connection and transaction that StartTransaction keeps in two fields until
 * commit or rollback. GetInstance shares one object per connection string, so an open transaction
 * is seen by every holder of that instance.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace Library.Net.Data
{
    internal class SQLDatabase : Database
    {
        /// <summary>
        /// Both are null outside a transaction and are set together by StartTransaction.
        /// ExecuteSqlScalar checks _connection to choose its path.
        /// </summary>
        private SqlConnection _connection;
        private SqlTransaction _transaction;

        /// <summary>
        /// Returns ExecuteNonQuery's affected-row count, which is -1 when the procedure turns row
        /// counting off.
        /// </summary>
        protected override int CallSprocInternal(string name, Hashtable args)
        {
            int result = 0;
            using (SqlConnection conn = new SqlConnection(GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(name, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    foreach (string key in args.Keys)
                    {
                        // Keys become parameter names as given, such as "@id", so they must match
                        // the procedure's names. AddWithValue infers each SQL type from the value.
                        cmd.Parameters.AddWithValue(key, args[key]);
                    }
                    result = cmd.ExecuteNonQuery();
                }
            }
            return result;
        }

        protected override void CallSprocDataInternal(DataTable table, string name, Hashtable args)
        {
            using (SqlConnection conn = new SqlConnection(GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(name, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    foreach (string key in args.Keys)
                    {
                        cmd.Parameters.AddWithValue(key, args[key]);
                    }
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // Load fills the caller's table from the reader and merges into existing
                        // rows when the table has a primary key.
                        table.Load(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row and copies output parameter values back into
        /// outputs, so that Hashtable serves as both request and reply.
        /// </summary>
        protected override object CallSprocScalar(string name, Hashtable args, Hashtable outputs)
        {
            object result = null;
            using (SqlConnection conn = new SqlConnection(GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(name, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    foreach (string key in args.Keys)
                    {
                        cmd.Parameters.AddWithValue(key, args[key]);
                    }
                    foreach (string key in outputs.Keys)
                    {
                        // On entry, each value in outputs must be a System.Type whose Name picks
                        // the SQL type. typeof(long) has Name "Int64" and gives BigInt, and
                        // typeof(string) gives NVarChar(4096). Any other type, such as int, throws
                        // before the procedure runs.
                        switch (((Type)outputs[key]).Name.ToLower())
                        {
                            case "long":
                            case "int64":
                                cmd.Parameters.Add(new SqlParameter(key, SqlDbType.BigInt, 8, ParameterDirection.Output, true, 0, 0, key, DataRowVersion.Current, 0));
                                break;
                            case "string":
                                cmd.Parameters.Add(new SqlParameter(key, SqlDbType.NVarChar, 4096, ParameterDirection.Output, true, 0, 0, key, DataRowVersion.Current, string.Empty));
                                break;
                            default:
                                throw new ArgumentOutOfRangeException(string.Format("Type {0} not supported", ((Type)outputs[key]).Name));
                        }
                    }
                    // ExecuteScalar closes its reader before returning, so output values are
                    // readable in the loop below.
                    result = cmd.ExecuteScalar();
                    foreach (SqlParameter param in cmd.Parameters)
                    {
                        // Each output value replaces the Type placeholder stored under the same
                        // key.
                        if (param.Direction == ParameterDirection.InputOutput || param.Direction == ParameterDirection.Output)
                        {
                            if (outputs.ContainsKey(param.ParameterName))
                            {
                                outputs[param.ParameterName] = param.Value;
                            }
                            else
                            {
                                outputs.Add(param.ParameterName, param.Value);
                            }
                        }
                    }
                }
            }
            return result;
        }

        protected override void ExecuteSqlDataInternal(DataTable table, string sql, Hashtable args)
        {
            using (SqlConnection conn = new SqlConnection(GetConnectionString()))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    cmd.CommandType = CommandType.Text;
                    foreach (string key in args.Keys)
                    {
                        cmd.Parameters.AddWithValue(key, args[key]);
                    }
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        table.Load(reader);
                    }
                }
            }
        }

        /// <summary>
        /// With no shared connection, opens a fresh one per call. Otherwise it runs on the shared
        /// connection.
        /// </summary>
        protected override object ExecuteSqlScalar(string sql, Hashtable args)
        {
            object result;
            if (_connection == null)
            {
                using (SqlConnection conn = new SqlConnection(GetConnectionString()))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        foreach (string key in args.Keys)
                        {
                            cmd.Parameters.AddWithValue(key, args[key]);
                        }
                        result = cmd.ExecuteScalar();
                    }
                }
            }
            else
            {
                using (SqlCommand cmd = new SqlCommand(sql, _connection))
                {
                    cmd.CommandType = CommandType.Text;
                    // SqlClient rejects a command on a connection with a pending local transaction
                    // unless the command carries that transaction.
                    cmd.Transaction = _transaction;
                    foreach (string key in args.Keys)
                    {
                        cmd.Parameters.AddWithValue(key, args[key]);
                    }
                    result = cmd.ExecuteScalar();
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the connection that ExecuteSqlScalar will share and starts a named transaction on
        /// it.
        /// </summary>
        public override void StartTransaction(string name)
        {
            if (_transaction != null)
                throw new InvalidOperationException("A transaction is already open.");
            _connection = new SqlConnection(GetConnectionString());
            try
            {
                _connection.Open();
                _transaction = _connection.BeginTransaction(name);
            }
            catch
            {
                _connection.Dispose();
                _connection = null;
                throw;
            }
        }

        public override void CommitTransaction(string name)
        {
            // This requires a prior StartTransaction. Clearing both fields sends later ExecuteSql
            // calls back to per-call connections, even when the commit fails.
            try
            {
                _transaction.Commit();
            }
            finally
            {
                _transaction.Dispose();
                _connection.Dispose();
                _connection = null;
                _transaction = null;
            }
        }

        /// <summary>
        /// Like CommitTransaction, this clears both fields in finally even when Rollback throws, so
        /// a new transaction can be started afterwards.
        /// </summary>
        public override void RollbackTransaction(string name)
        {
            try
            {
                _transaction.Rollback();
            }
            finally
            {
                _transaction.Dispose();
                _connection.Dispose();
                _connection = null;
                _transaction = null;
            }
        }
    }
}
