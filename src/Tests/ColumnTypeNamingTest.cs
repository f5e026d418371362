/*
 * Flags columns whose names do not fit their type: boolean names must start with Is or Has, and
 * date-time names must end with Date, Time, On or DT. RunTest walks every column of every table
 * and asks CheckColumn for a suggested name. CheckColumn returns an empty string when the name is
 * acceptable. Each non-empty suggestion becomes a minor issue carrying a RenameColumnFix to that
 * name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.Fixes;
using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.Tests
{
    [DBTest]
    public class ColumnTypeNamingTest : TestBase
    {
        /// <summary>
        /// Maps a column type to its naming rule, and a type with no entry is never flagged.
        /// </summary>
        private Dictionary<DBColumnType.DBTypeName, NamingTest> _typeTests = new Dictionary<DBColumnType.DBTypeName, NamingTest>();

        private class NamingTest
        {
            public Regex Test;
            public string Suggestion;
            public string Description;

            public NamingTest(string test, string sug, string desc)
            {
                Test = new Regex(test);
                Suggestion = sug;
                Description = desc;
            }
        }

        public override string Name
        {
            get
            {
                return "Column names with respect to their type.";
            }
        }

        public ColumnTypeNamingTest() 
        {
            // The regex is case-sensitive and \A anchors at the start, so "IsActive" passes while
            // "isActive" and "Active" fail. "Active" gets the suggestion "IsActive".
            _typeTests.Add(DBColumnType.DBTypeName.Boolean, new NamingTest(@"\A(Is|Has)", "Is{0}", "Boolean column does not start with \"Is\" or \"Has\"."));
            // \Z anchors at the end, so "CreatedOn" passes while "Created" fails and gets
            // "CreatedDate".
            _typeTests.Add(DBColumnType.DBTypeName.DateTime, new NamingTest(@"(Date|Time|On|DT)\Z", "{0}Date", "Date column does not end with \"Date\" or \"Time\"."));
        }

        public override void RunTest()
        {
            foreach (DBTable table in DatabaseInstance.Tables.Values)
            {
                foreach (DBColumn col in table.Columns.Values)
                {
                    string suggest = CheckColumn(col, col.DataType);
                    if (!string.IsNullOrEmpty(suggest))
                    {
                        // This lookup always finds an entry, because a suggestion is produced only
                        // for types in the map.
                        ColumnDefinitionIssue issue = new ColumnDefinitionIssue(col, _typeTests[col.DataType.TypeName].Description, IssueBase.IssueSeverity.Minor, "Naming standards makes it easier to understand the type and purpose behind the fields.");
                        issue.Fix = new RenameColumnFix(col, suggest);
                        this.ReportIssue(issue);
                    }
                }
            }
        }

        internal string CheckColumn(DBColumn column, DBColumnType dbtype)
        {
            string suggest = string.Empty;
            // Names ending in AppConfig.FixedColumnSuffix are exempt whatever their type.
            if (!column.Name.EndsWith(AppConfig.FixedColumnSuffix) && _typeTests.ContainsKey(dbtype.TypeName) && !_typeTests[dbtype.TypeName].Test.IsMatch(column.Name))
            {
                suggest = string.Format(_typeTests[dbtype.TypeName].Suggestion, column.Name);
            }
            return suggest;
        }

    }
}
