/*
 * A column-definition issue that also carries the enumeration suggestions found for its column.
 * The list starts empty and can be filled in place or replaced whole. The constructor hands all
 * its arguments to the base issue unchanged.
 */
using System.Collections.Generic;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Tests;

namespace DatabaseAssessmentTool.Issues
{
    public class EnumTypeIssue : ColumnDefinitionIssue
    {
        private List<EnumTypesTest.EnumerationSuggestion> _suggestions = new List<EnumTypesTest.EnumerationSuggestion>();

        public List<EnumTypesTest.EnumerationSuggestion> Suggestions
        {
            get { return _suggestions; }
            set { _suggestions = value; }
        }

        public EnumTypeIssue(DBColumn column, string desc, IssueSeverity severity, string details)
            : base(column, desc, severity, details)
        {
        }
    }
}
