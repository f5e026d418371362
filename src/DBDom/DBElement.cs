using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom
{
    /// <summary>
    /// Base of every element shown in the scan tree: it holds the element's issues and, through
    /// Tag, the tree node that shows it (null while the element is not in the tree).
    /// </summary>
    public class DBElement
    {
        protected List<IssueBase> _issues = new List<IssueBase>();
        private object _tag;

        public List<IssueBase> Issues
        {
            get { return _issues; }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public virtual void ClearIssues()
        {
            _issues.Clear();
        }
    }
}
