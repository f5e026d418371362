/*
 * Runs stored procedures and SQL text through one shared instance per connection string. Public
 * methods wrap the abstract provider hooks and rethrow any failure as a DataException naming the
 * procedure or SQL and its arguments. The typed helpers turn scalar results into strings or longs
 * with fixed fallbacks. Transactions are left to the provider subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Library.Net.Data
{
    public abstract class Database
    {
        /// <summary>
        /// Keyed by the exact connection string, so two strings written differently for the same
        /// server get separate instances.
        /// </summary>
        static private Dictionary<string, Database> _connections = new Dictionary<string, Database>();

        public static Database GetInstance(string connection)
        {
            // The lock makes the check and the add atomic, so concurrent first calls with one
            // string share one instance.
            lock (_connections)
            {
                if (_connections.ContainsKey(connection))
                {
                    return _connections[connection];
                }
                // Always builds a SQLDatabase. The field is private to Database, so only this
                // factory sets it, and subclasses read it through GetConnectionString.
                Database db = new SQLDatabase();
                db._connectionString = connection;
                _connections.Add(connection, db);
                return db;
            }
        }

        private string _connectionString;

        protected string GetConnectionString()
        {
            return _connectionString;
        }

        protected abstract int CallSprocInternal(string name, Hashtable args);

        protected abstract void CallSprocDataInternal(DataTable table, string name, Hashtable args);

        protected abstract object CallSprocScalar(string name, Hashtable args, Hashtable outputs);

        protected abstract void ExecuteSqlDataInternal(DataTable table, string sql, Hashtable args);

        protected abstract object ExecuteSqlScalar(String sql, Hashtable args);

        private void DecorateException(Exception ex, string name, Hashtable args)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Exception calling {0} ", name);
            if(args.Count > 0)
            {
                sb.Append("(");
                bool isAfterFirst = false;
                foreach (string key in args.Keys)
                {
                    if (isAfterFirst)
                    {
                        sb.Append(", ");
                    }
                    else
                    {
                        isAfterFirst = true;
                    }
                    sb.AppendFormat("{0} = {1}", key, args[key]);
                }
                sb.Append(" )");
            }
            throw new DataException(sb.ToString(), ex);
        }

        public int CallSproc(string name, Hashtable args)
        {
            int result = 0;
            try
            {
                result = CallSprocInternal(name, args);
            }
            catch (Exception ex)
            {
                // DecorateException never returns, so the return below runs only on success.
                DecorateException(ex, name, args);
            }
            return result;
        }

        public void CallSprocData(DataTable table, string name)
        {
            CallSprocData(table, name, new Hashtable());
        }

        public void CallSprocData(DataTable table, string name, Hashtable args)
        {
            try
            {
                CallSprocDataInternal(table, name, args);
            }
            catch (Exception ex)
            {
                DecorateException(ex, name, args);
            }
        }

        public string CallSprocString(string name, Hashtable args)
        {
            return CallSprocString(name, args, new Hashtable());
        }

        public string CallSprocString(string name, Hashtable args, Hashtable outputs)
        {
            string result = string.Empty;
            try
            {
                object obj = CallSprocScalar(name, args, outputs);
                // A null scalar leaves string.Empty, and DBNull also gives empty text through
                // ToString.
                if (obj != null)
                {
                    result = obj.ToString();
                }
            }
            catch (Exception ex)
            {
                DecorateException(ex, name, args);
            }
            return result;
        }

        public long CallSprocLong(string name, Hashtable args)
        {
            return CallSprocLong(name, args, new Hashtable());
        }

        public long CallSprocLong(string name, Hashtable args, Hashtable outputs)
        {
            // -1 is returned only for a null scalar. DBNull is not null, so it reaches Int64.Parse
            // as empty text, throws, and is wrapped.
            long result = -1;
            try
            {
                object obj = CallSprocScalar(name, args, outputs);
                if(obj != null)
                {
                    string res = obj.ToString();
                    // Cuts at the first '.', truncating rather than rounding: 12.75 gives "12" and
                    // so 12, and -0.5 gives "-0" and so 0.
                    if (res.IndexOf('.') > -1)
                    {
                        res = res.Substring(0, res.IndexOf('.'));
                    }
                    result = Int64.Parse(res);
                }
            }
            catch (Exception ex)
            {
                DecorateException(ex, name, args);
            }
            return result;
        }

        public void ExecuteSqlData(DataTable table, string sql)
        {
            ExecuteSqlData(table, sql, new Hashtable());
        }

        public void ExecuteSqlData(DataTable table, string sql, Hashtable args)
        {
            try
            {
                ExecuteSqlDataInternal(table, sql, args);
            }
            catch (Exception ex)
            {
                DecorateException(ex, sql, args);
            }
        }

        public object ExecuteSql(string sql)
        {
            return ExecuteSql(sql, new Hashtable());
        }

        /// <summary>
        /// Returns the raw scalar, which is null when no row comes back. The SQL text stands in as
        /// the name in any wrapped error.
        /// </summary>
        public object ExecuteSql(string sql, Hashtable args)
        {
            object obj = null;
            try
            {
                obj = ExecuteSqlScalar(sql, args);
            }
            catch (Exception ex)
            {
                DecorateException(ex, sql, args);
            }
            return obj;
        }

        /// <summary>
        /// In SQLDatabase, only ExecuteSql runs inside the transaction these calls open.
        /// </summary>
        public abstract void StartTransaction(string name);

        public abstract void CommitTransaction(string name);

        public abstract void RollbackTransaction(string name);

    }
}
