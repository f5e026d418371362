/*
 * Model declared variables and stored-procedure parameters as statements in the procedure tree. A
 * variable has a name and a column type. A parameter adds an output flag and an optional literal
 * default, which stays null until it is assigned. ToString prefixes the name with its kind, so a
 * parameter named @id prints as "Parameter: @id".
 */
using System;
using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class VariableDeclaration : Statement
    {
        private string _name;
        private DBColumnType _type;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DBColumnType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public override string ToString()
        {
            return string.Format("Variable: {0}", _name);
        }
    }

    public class ParameterDeclaration : VariableDeclaration
    {
        private bool _isOutput;
        private LiteralExpression _defaultValue;

        public bool IsOutput
        {
            get { return _isOutput; }
            set { _isOutput = value; }
        }

        public LiteralExpression DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        public override string ToString()
        {
            return string.Format("Parameter: {0}", Name);
        }
    }
}
