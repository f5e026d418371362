/*
 * Holds a parsed stored procedure: its name, fixed at construction, its parameter list and its
 * body statements. Both lists are created empty and have no setters, so callers fill them in
 * place. ToString returns only the name.
 */
using System.Collections.Generic;
using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class ProcedureDeclarationStatement : Statement
    {
        private string _name;
        private List<ParameterDeclaration> _variables = new List<ParameterDeclaration>();
        private List<Statement> _statements = new List<Statement>();

        public string Name
        {
            get { return _name; }
        }

        public List<ParameterDeclaration> Variables
        {
            get { return _variables; }
        }

        public List<Statement> Statements
        {
            get { return _statements; }
        }

        public ProcedureDeclarationStatement(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
