/*
 * Exception for parse failures that keeps the line number the thrower gives alongside the message.
 */
using System;

namespace DatabaseAssessmentTool.DBDom.StoredProcedure
{
    public class ParseException : Exception
    {
        private int _line;
        public int Line
        {
            get { return _line; }
        }

        public ParseException(string msg, int line)
            :base(msg)
        {
            _line = line;
        }

    }
}
