using System.Collections.Generic;
using DatabaseAssessmentTool.DBDom.StoredProcedure;
using DatabaseAssessmentTool.Issues;

namespace DatabaseAssessmentTool.DBDom
{
    /// <summary>
    /// A stored procedure, parsed from its definition into its declarations and statements.
    /// </summary>
    public class DBStoredProcedure : DBElement
    {
        private string _name;
        private List<VariableDeclaration> _declarations = new List<VariableDeclaration>();
        private List<Statement> _statements = new List<Statement>();

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The parameters, as ParameterDeclaration, then the variables the body declares.
        /// </summary>
        public List<VariableDeclaration> Declarations
        {
            get { return _declarations; }
        }

        public List<Statement> Statements
        {
            get { return _statements; }
        }

        /// <summary>
        /// Text that does not parse leaves the procedure without statements and gives it a
        /// SprocParseIssue naming the line.
        /// </summary>
        public void Load(string definition, DBDatabaseInstance database)
        {
            _declarations.Clear();
            _statements.Clear();
            try
            {
                Parser parser = new Parser(definition, database);
                ProcedureDeclarationStatement procedure = parser.Parse();
                _declarations.AddRange(parser.Declarations);
                _statements.AddRange(procedure.Statements);
            }
            catch (ParseException ex)
            {
                SprocParseIssue issue = new SprocParseIssue(this, string.Format("Could not parse line {0}: {1}", ex.Line, ex.Message),
                    "The procedure's text could not be read, so its parameters were not checked.", IssueBase.IssueSeverity.Minor);
                issue.Database = database;
                _issues.Add(issue);
            }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
