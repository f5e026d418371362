/*
 * Represents a use of a variable inside an expression: the name as written, plus a link to its
 * declaration that stays null until it is assigned.
 */
namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class VariableReferenceExpression : Expression
    {
        private string _name;
        private VariableDeclaration _declaration;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public VariableDeclaration Declaration
        {
            get { return _declaration; }
            set { _declaration = value; }
        }
    }
}
