/*
 * Base node of a statement tree, where each node keeps its children in order and a link to its
 * parent.
 */
using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public abstract class Statement
    {
        private List<Statement> _children = new List<Statement>();
        public List<Statement> Children
        {
            get { return _children; }
        }

        private Statement _parent;
        public Statement Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// A null child is ignored. Adding straight to Children leaves Parent unset, so use this
        /// method to keep both links in step.
        /// </summary>
        public void AddChild(Statement child)
        {
            if (child != null)
            {
                child.Parent = this;
                _children.Add(child);
            }
        }

    }
}
