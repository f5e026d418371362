/*
 * A column-definition issue that also carries strong-typing suggestions for its column. The list
 * starts empty and can be filled in place or replaced whole. The constructor hands all its
 * arguments to the base issue unchanged.
 */
using System.Collections.Generic;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Tests;

namespace DatabaseAssessmentTool.Issues
{
    public class StrongTypeIssue : ColumnDefinitionIssue
    {
        private List<StrongTypingTest.StrongTypeSuggestion> _suggestions = new List<StrongTypingTest.StrongTypeSuggestion>();

        public List<StrongTypingTest.StrongTypeSuggestion> Suggestions
        {
            get { return _suggestions; }
            set { _suggestions = value; }
        }

        public StrongTypeIssue(DBColumn column, string desc, IssueSeverity severity, string details)
            : base(column, desc, severity, details)
        {
        }
    }
}
