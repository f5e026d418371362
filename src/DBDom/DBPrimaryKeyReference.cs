/*
 * Adds a clustered flag to a key reference; Load sets it from IsClustered.
 */
using System;

namespace DatabaseAssessmentTool.DBDom
{
    public class DBPrimaryKeyReference : DBKeyReference
    {
        private Boolean _isClustered;

        public Boolean IsClustered
        {
            get { return _isClustered; }
            set { _isClustered = value; }
        }
    }
}
