// SQL Server stand-in (not SQL Server): one database of the stand-in, held in an in-memory SQLite
// database. It runs T-SQL batches through SQLite, keeps CREATE PROCEDURE batches with their text,
// and provides the SQL Server catalog views the scan reads (sys.tables, sys.columns, ...) as
// tables of an attached "sys" database, computed from SQLite's own schema after every batch.
// A table of a schema other than dbo is the SQLite table [schema.table].
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInDatabase
    {
        /// <summary>
        /// The SQL Server system types: name, id, storage length, precision and scale.
        /// </summary>
        private static readonly object[][] _types = {
            new object[] { "tinyint", 48, 1, 3, 0 }, new object[] { "smallint", 52, 2, 5, 0 },
            new object[] { "int", 56, 4, 10, 0 }, new object[] { "bigint", 127, 8, 19, 0 },
            new object[] { "bit", 104, 1, 1, 0 }, new object[] { "decimal", 106, 9, 18, 0 },
            new object[] { "numeric", 108, 9, 18, 0 }, new object[] { "money", 60, 8, 19, 4 },
            new object[] { "smallmoney", 122, 4, 10, 4 }, new object[] { "float", 62, 8, 53, 0 },
            new object[] { "real", 59, 4, 24, 0 }, new object[] { "datetime", 61, 8, 23, 3 },
            new object[] { "smalldatetime", 58, 4, 16, 0 }, new object[] { "date", 40, 3, 10, 0 },
            new object[] { "time", 41, 5, 16, 7 }, new object[] { "datetime2", 42, 8, 27, 7 },
            new object[] { "char", 175, 8000, 0, 0 }, new object[] { "varchar", 167, 8000, 0, 0 },
            new object[] { "nchar", 239, 8000, 0, 0 }, new object[] { "nvarchar", 231, 8000, 0, 0 },
            new object[] { "text", 35, 16, 0, 0 }, new object[] { "ntext", 99, 16, 0, 0 },
            new object[] { "binary", 173, 8000, 0, 0 }, new object[] { "varbinary", 165, 8000, 0, 0 },
            new object[] { "image", 34, 16, 0, 0 }, new object[] { "uniqueidentifier", 36, 16, 0, 0 } };

        /// <summary>
        /// These views carry only the columns listed, a few of SQL Server's, so a query naming any
        /// other column of them fails here where SQL Server would answer it.
        /// </summary>
        private static readonly string[] _catalog = {
            "schemas (schema_id INTEGER, name TEXT)",
            "types (user_type_id INTEGER, system_type_id INTEGER, name TEXT, max_length INTEGER, precision INTEGER, scale INTEGER)",
            "tables (object_id INTEGER, name TEXT, schema_id INTEGER)",
            "columns (object_id INTEGER, column_id INTEGER, name TEXT, system_type_id INTEGER, user_type_id INTEGER, max_length INTEGER, precision INTEGER, scale INTEGER, is_nullable INTEGER, is_identity INTEGER)",
            "indexes (object_id INTEGER, index_id INTEGER, name TEXT, type INTEGER, is_unique INTEGER, is_primary_key INTEGER)",
            "index_columns (object_id INTEGER, index_id INTEGER, index_column_id INTEGER, column_id INTEGER, key_ordinal INTEGER)",
            "foreign_key_columns (constraint_object_id INTEGER, constraint_column_id INTEGER, parent_object_id INTEGER, parent_column_id INTEGER, referenced_object_id INTEGER, referenced_column_id INTEGER)",
            "partitions (object_id INTEGER, index_id INTEGER, partition_number INTEGER, rows INTEGER)",
            "procedures (object_id INTEGER, name TEXT, schema_id INTEGER)",
            "sql_modules (object_id INTEGER, definition TEXT)" };

        private static readonly Regex _createProcedure = new Regex(@"^\s*CREATE\s+PROC(EDURE)?\s+(?<name>(\[[^\]]+\]|[\w@#$]+)(\s*\.\s*(\[[^\]]+\]|[\w@#$]+))*)", RegexOptions.IgnoreCase);

        private string _name;
        private SqliteConnection _connection;
        private Dictionary<string, string> _procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, long> _objectIds = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private List<string> _schemas = new List<string>();

        public StandInDatabase(string scriptFile)
        {
            _name = Path.GetFileNameWithoutExtension(scriptFile);
            _connection = new SqliteConnection("Data Source=:memory:");
            _connection.Open();
            Run("PRAGMA foreign_keys = ON; ATTACH DATABASE ':memory:' AS sys");
            foreach (string table in _catalog)
                Run("CREATE TABLE sys." + table);
            foreach (string batch in Regex.Split(File.ReadAllText(scriptFile), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length > 0)
                    Execute(batch, delegate(IDataReader reader) { });
            }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Runs one batch, handing each result set to the callback, and returns the rows that
        /// statements without results changed. A failing batch throws SqliteException.
        /// </summary>
        public int Execute(string batch, Action<IDataReader> resultSet)
        {
            lock (this)
            {
                Match procedure = _createProcedure.Match(batch);
                // A CREATE PROCEDURE batch is only kept as text, neither checked nor runnable, and
                // replaces without complaint a procedure with the same last name part; SQL Server
                // checks its syntax and refuses a name already in use.
                if (procedure.Success)
                {
                    string[] parts = procedure.Groups["name"].Value.Split('.');
                    _procedures[parts[parts.Length - 1].Trim().Trim('[', ']')] = batch.Trim();
                    RefreshCatalog();
                    return 0;
                }
                int changed = 0;
                using (SqliteCommand command = new SqliteCommand(Translate(batch), _connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                            resultSet(reader);
                    } while (reader.NextResult());
                    changed = Math.Max(0, reader.RecordsAffected);
                }
                RefreshCatalog();
                return changed;
            }
        }

        /// <summary>
        /// Where T-SQL and SQLite differ in what the scan's queries use: a + beside a string
        /// literal is T-SQL's string concatenation, which SQLite writes ||, SQLite has no
        /// N'...' literals, and [schema].[table] names the table [schema.table], or [table] in dbo.
        /// </summary>
        private string Translate(string batch)
        {
            MatchCollection tokens = Regex.Matches(batch, @"[Nn]?'(?:[^']|'')*'|\[[^\]]*\]|--[^\n]*|/\*.*?\*/|\s+|.", RegexOptions.Singleline);
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < tokens.Count; i++)
            {
                string token = tokens[i].Value;
                if (token == "+" && (IsLiteral(tokens, i, -1) || IsLiteral(tokens, i, 1)))
                    token = "||";
                else if (token.Length > 1 && (token[0] == 'N' || token[0] == 'n') && token[1] == '\'')
                    token = token.Substring(1);
                else if (token.StartsWith("[") && i + 2 < tokens.Count && tokens[i + 1].Value == "." && tokens[i + 2].Value.StartsWith("[")
                    && SchemaId(token.Trim('[', ']')) > 0)
                {
                    string table = tokens[i + 2].Value;
                    token = SchemaId(token.Trim('[', ']')) == 1 ? table : token.TrimEnd(']') + "." + table.Substring(1);
                    i += 2;
                }
                result.Append(token);
            }
            return result.ToString();
        }

        private static bool IsLiteral(MatchCollection tokens, int index, int step)
        {
            for (index += step; index >= 0 && index < tokens.Count; index += step)
            {
                if (tokens[index].Value.Trim().Length > 0)
                    return tokens[index].Value.Length > 1 && tokens[index].Value.EndsWith("'");
            }
            return false;
        }

        private void Run(string sql, params object[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, _connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        private List<object[]> Query(string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand command = new SqliteCommand(sql, _connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        private int SchemaId(string schema)
        {
            return _schemas.FindIndex(s => string.Equals(s, schema, StringComparison.OrdinalIgnoreCase)) + 1;
        }

        private long ObjectId(string key)
        {
            if (!_objectIds.ContainsKey(key))
                _objectIds[key] = 245575913 + 16000 * _objectIds.Count;
            return _objectIds[key];
        }

        /// <summary>
        /// Maps a declared SQLite column type, such as nvarchar(50) or INTEGER, to a SQL Server
        /// type: its row of _types, max_length, precision and scale.
        /// </summary>
        private static object[] MapType(string declared)
        {
            Match match = Regex.Match(declared ?? string.Empty, @"^\s*(?<name>[A-Za-z0-9_ ]*?)\s*(\(\s*(?<size>\w+)\s*(,\s*(?<scale>\d+)\s*)?\))?\s*$");
            string name = match.Groups["name"].Value.ToLower();
            string size = match.Groups["size"].Value.ToLower();
            int scale = match.Groups["scale"].Success ? int.Parse(match.Groups["scale"].Value) : 0;
            object[] type = Array.Find(_types, t => (string)t[0] == name);
            if (type == null)
            {
                // SQLite's own names, by its rules of type affinity.
                string upper = name.ToUpper();
                // Types SQL Server lacks are reported as one it has, chosen by SQLite affinity,
                // with text and blob ones as nvarchar(max) and varbinary(max); SQL Server itself
                // would refuse such a column.
                string mapped = upper.Contains("INT") ? "int" : upper.Contains("CHAR") || upper.Contains("CLOB") || upper.Contains("TEXT") ? "nvarchar"
                    : upper.Length == 0 || upper.Contains("BLOB") ? "varbinary" : upper.Contains("REAL") || upper.Contains("FLOA") || upper.Contains("DOUB") ? "float"
                    : upper.Contains("BOOL") ? "bit" : "numeric";
                type = Array.Find(_types, t => (string)t[0] == mapped);
                if (mapped == "nvarchar" || mapped == "varbinary") size = "max";
            }
            int length = (int)type[2], precision = (int)type[3];
            if (length == 8000)
            {
                length = size == "max" ? -1 : size.Length > 0 ? int.Parse(size) : 1;
                if (length > 0 && ((string)type[0] == "nchar" || (string)type[0] == "nvarchar")) length *= 2;
            }
            else if ((string)type[0] == "decimal" || (string)type[0] == "numeric")
            {
                if (size.Length > 0) precision = int.Parse(size);
                length = precision < 10 ? 5 : precision < 20 ? 9 : precision < 29 ? 13 : 17;
            }
            else
                scale = (int)type[4];
            return new object[] { type[1], length, precision, scale };
        }

        private void RefreshCatalog()
        {
            foreach (string table in _catalog)
                Run("DELETE FROM sys." + table.Substring(0, table.IndexOf(' ')));
            _schemas.Clear();
            _schemas.Add("dbo");
            // Only these system types are listed, each with user_type_id equal to system_type_id,
            // so types SQL Server also lists, such as sysname, xml and user-defined ones, are
            // absent here.
            foreach (object[] type in _types)
                Run("INSERT INTO sys.types VALUES (@p0, @p0, @p1, @p2, @p3, @p4)", type[1], type[0], type[2], type[3], type[4]);

            foreach (object[] table in Query("SELECT name, sql FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' ORDER BY name"))
            {
                string name = (string)table[0];
                string sql = (string)table[1];
                long id = ObjectId(name);
                int dot = name.IndexOf('.');
                string schema = dot > 0 ? name.Substring(0, dot) : "dbo";
                if (SchemaId(schema) == 0)
                    _schemas.Add(schema);
                Run("INSERT INTO sys.tables VALUES (@p0, @p1, @p2)", id, name.Substring(dot + 1), SchemaId(schema));

                List<object[]> columns = Query("SELECT cid, name, type, \"notnull\", pk FROM pragma_table_info(@p0)", name);
                List<object[]> keys = columns.FindAll(c => Convert.ToInt32(c[4]) > 0);
                bool rowidKey = keys.Count == 1 && string.Equals((string)keys[0][2], "INTEGER", StringComparison.OrdinalIgnoreCase);
                bool clustered = rowidKey || Regex.IsMatch(sql, @"WITHOUT\s+ROWID\s*$", RegexOptions.IgnoreCase);
                foreach (object[] column in columns)
                {
                    object[] type = MapType(column[2] as string);
                    bool isKey = Convert.ToInt32(column[4]) > 0;
                    // Identity is reported only for a lone INTEGER PRIMARY KEY whose table text
                    // contains AUTOINCREMENT anywhere, where SQL Server reports a column's own
                    // IDENTITY property.
                    bool identity = isKey && rowidKey && sql.IndexOf("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase) >= 0;
                    Run("INSERT INTO sys.columns VALUES (@p0, @p1, @p2, @p3, @p3, @p4, @p5, @p6, @p7, @p8)",
                        id, Convert.ToInt64(column[0]) + 1, column[1], type[0], type[1], type[2], type[3],
                        Convert.ToInt32(column[3]) == 0 && !isKey ? 1 : 0, identity ? 1 : 0);
                }

                // SQL Server keeps a table as a heap (index 0) or in its clustered index (index 1);
                // here a rowid alias or WITHOUT ROWID key is clustered and any other key is not.
                Run("INSERT INTO sys.indexes VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", id, clustered ? 1 : 0, clustered ? "PK_" + name : null, clustered ? 1 : 0, clustered ? 1 : 0, clustered ? 1 : 0);
                int indexId = 2;
                if (keys.Count > 0 && !clustered)
                    Run("INSERT INTO sys.indexes VALUES (@p0, @p1, @p2, 2, 1, 1)", id, indexId++, "PK_" + name);
                foreach (object[] key in keys)
                    Run("INSERT INTO sys.index_columns VALUES (@p0, @p1, @p2, @p3, @p2)", id, clustered ? 1 : 2, key[4], Convert.ToInt64(key[0]) + 1);
                foreach (object[] index in Query("SELECT name, \"unique\" FROM pragma_index_list(@p0) WHERE origin <> 'pk'", name))
                {
                    Run("INSERT INTO sys.indexes VALUES (@p0, @p1, @p2, 2, @p3, 0)", id, indexId, index[0], index[1]);
                    foreach (object[] part in Query("SELECT seqno, cid FROM pragma_index_info(@p0)", index[0]))
                        Run("INSERT INTO sys.index_columns VALUES (@p0, @p1, @p2, @p3, @p2)", id, indexId, Convert.ToInt64(part[0]) + 1, Convert.ToInt64(part[1]) + 1);
                    indexId++;
                }
                // Each table gets one sys.partitions row, for its heap or clustered index only;
                // SQL Server also has a row for each nonclustered index.
                Run("INSERT INTO sys.partitions VALUES (@p0, @p1, 1, (SELECT COUNT(*) FROM main.[" + name.Replace("]", "]]") + "]))", id, clustered ? 1 : 0);
            }

            foreach (object[] table in Query("SELECT name FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'"))
            {
                string name = (string)table[0];
                foreach (object[] fk in Query("SELECT id, seq, \"table\", \"from\", \"to\" FROM pragma_foreign_key_list(@p0)", name))
                {
                    string target = (string)fk[2];
                    string to = fk[4] as string;
                    List<object[]> referenced = to == null
                        ? Query("SELECT cid FROM pragma_table_info(@p0) WHERE pk = @p1", target, Convert.ToInt64(fk[1]) + 1)
                        : Query("SELECT cid FROM pragma_table_info(@p0) WHERE name = @p1 COLLATE NOCASE", target, to);
                    List<object[]> parent = Query("SELECT cid FROM pragma_table_info(@p0) WHERE name = @p1 COLLATE NOCASE", name, fk[3]);
                    if (referenced.Count == 0 || parent.Count == 0 || !_objectIds.ContainsKey(target))
                        continue;
                    Run("INSERT INTO sys.foreign_key_columns VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                        ObjectId("FK_" + name + "_" + fk[0]), Convert.ToInt64(fk[1]) + 1, ObjectId(name), Convert.ToInt64(parent[0][0]) + 1,
                        ObjectId(target), Convert.ToInt64(referenced[0][0]) + 1);
                }
            }

            // Schema ids run 1 for dbo, then 2, 3, ... in the name order of each other schema's
            // first table, and a schema holding no table is absent; SQL Server also lists guest,
            // INFORMATION_SCHEMA and sys at ids 2 to 4.
            for (int index = 0; index < _schemas.Count; index++)
                Run("INSERT INTO sys.schemas VALUES (@p0, @p1)", index + 1, _schemas[index]);
            foreach (KeyValuePair<string, string> procedure in _procedures)
            {
                long id = ObjectId("procedure " + procedure.Key);
                // Every procedure gets schema 1 (dbo), whatever schema its CREATE PROCEDURE named.
                Run("INSERT INTO sys.procedures VALUES (@p0, @p1, 1)", id, procedure.Key);
                Run("INSERT INTO sys.sql_modules VALUES (@p0, @p1)", id, procedure.Value);
            }
        }
    }
}
