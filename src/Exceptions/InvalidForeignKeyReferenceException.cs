/*
 * An exception carrying two strings, a source reference and a foreign-key reference, which the
 * constructor sets once and the read-only properties expose to the catcher.
 */
using System;

namespace DatabaseAssessmentTool.Exceptions
{
    class InvalidForeignKeyReferenceException : Exception
    {
        private string _sourceReference;
        private string _foreignReference;

        public string SourceReference { get { return _sourceReference; } }
        public string ForeignReference { get { return _foreignReference; } }

        public InvalidForeignKeyReferenceException(string src, string fk)
        {
            _sourceReference = src;
            _foreignReference = fk;
        }
    }
}
