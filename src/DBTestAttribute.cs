/*
 * An empty attribute with no data that tags classes as database tests.
 */
using System;

namespace DatabaseAssessmentTool
{
    public class DBTestAttribute : Attribute
    {
    }
}
