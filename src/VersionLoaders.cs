using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DatabaseAssessmentTool.DatService;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Tests;

namespace DatabaseAssessmentTool
{
    /// <summary>
    /// What depends on the server's version: the scan's catalog queries (SQL Server 2005 or
    /// later), the rules to run, and the check for a newer version of this program.
    /// </summary>
    public static class VersionLoaders
    {
        /// <summary>
        /// One row a table, with its primary key and the key's first column, if it has one.
        /// </summary>
        public const string SqlGetTables =
@"SELECT s.name AS Owner, t.name AS TableName, t.object_id AS TableID,
    (SELECT SUM(p.rows) FROM sys.partitions p WHERE p.object_id = t.object_id AND p.index_id IN (0, 1)) AS [rows],
    i.index_id AS PKID, i.name AS PKName, CASE WHEN i.type = 1 THEN 1 ELSE 0 END AS IsClustered, ic.column_id AS colid
FROM sys.tables t
    JOIN sys.schemas s ON s.schema_id = t.schema_id
    LEFT JOIN sys.indexes i ON i.object_id = t.object_id AND i.is_primary_key = 1
    LEFT JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id AND ic.key_ordinal = 1
ORDER BY s.name, t.name";

        public const string SqlGetIndexes =
@"SELECT t.object_id AS TableID, i.index_id AS IndexID, i.name AS Name, i.type AS Type,
    i.is_unique AS IsUnique, i.is_primary_key AS IsPrimaryKey, ic.column_id AS ColumnID, ic.key_ordinal AS KeyOrdinal
FROM sys.tables t
    JOIN sys.indexes i ON i.object_id = t.object_id
    JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id
ORDER BY t.object_id, i.index_id, ic.key_ordinal";

        /// <summary>
        /// One row a column; Size is the length in characters (-1 for max) or the precision of
        /// decimal and numeric, and ForeignKey names the referenced column as table.column.
        /// </summary>
        public const string SqlGetColumns =
@"SELECT s.name AS Owner, t.name AS TableName, t.object_id AS TableID, c.column_id AS ColumnID, c.name AS Name,
    ty.name AS Type,
    CASE WHEN ty.name IN ('nchar', 'nvarchar') AND c.max_length > 0 THEN c.max_length / 2
         WHEN ty.name IN ('decimal', 'numeric') THEN c.precision
         ELSE c.max_length END AS Size,
    c.scale AS Scale, c.is_identity AS IsIdentity, c.is_nullable AS IsNullable,
    fk.referenced_object_id AS FKTable, rt.name + '.' + rc.name AS ForeignKey
FROM sys.tables t
    JOIN sys.schemas s ON s.schema_id = t.schema_id
    JOIN sys.columns c ON c.object_id = t.object_id
    JOIN sys.types ty ON ty.user_type_id = c.system_type_id
    LEFT JOIN sys.foreign_key_columns fk ON fk.parent_object_id = c.object_id AND fk.parent_column_id = c.column_id
    LEFT JOIN sys.tables rt ON rt.object_id = fk.referenced_object_id
    LEFT JOIN sys.columns rc ON rc.object_id = fk.referenced_object_id AND rc.column_id = fk.referenced_column_id
ORDER BY t.object_id, c.column_id";

        public const string SqlGetSprocs =
@"SELECT p.name AS Name, m.definition AS definition
FROM sys.procedures p
    JOIN sys.sql_modules m ON m.object_id = p.object_id
ORDER BY p.name";

        /// <summary>
        /// Each value of column {0} of table {1} of schema {2} with how often it occurs; all come
        /// escaped for brackets.
        /// </summary>
        public const string SqlGetDataSample =
@"SELECT [{0}] AS [Value], COUNT(*) AS [Count] FROM [{2}].[{1}] GROUP BY [{0}]";

        /// <summary>
        /// Makes one of every class marked [DBTest], bound to the database and reporting its
        /// issues to the handler.
        /// </summary>
        public static void LoadTests(List<TestBase> tests, DBDatabaseInstance database, TestBase.IssueFoundHandler handler)
        {
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (type.IsDefined(typeof(DBTestAttribute), false) && typeof(TestBase).IsAssignableFrom(type))
                {
                    TestBase test = (TestBase)Activator.CreateInstance(type);
                    test.DatabaseInstance = database;
                    test.IssueFound += handler;
                    tests.Add(test);
                }
            }
        }

        /// <summary>
        /// Asks the web service whether this version is current. False when a newer one is out and
        /// the user chooses not to go on; an unreachable service is reported and passed over.
        /// </summary>
        public static bool CheckForUpdates()
        {
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            try
            {
                DatServicesSoapClient client = new DatServicesSoapClient();
                bool isCurrent = client.CheckVersion(version);
                client.Close();
                if (!isCurrent)
                {
                    return MessageBox.Show(string.Format("A newer version of DB Assessment Tool is available.  Continue with this version ({0})?", version),
                        "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("Check for updates", ex, true);
            }
            return true;
        }
    }
}
