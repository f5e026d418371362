/*
 * Finds or creates an entry matching a given table, column or stored procedure, and handles an
 * event that places node data.
 */
using System;
using DatabaseAssessmentTool.DBDom;

namespace DatabaseAssessmentTool
{
    public interface INodeDataLocator
    {
        void PlaceNodeData(object sender, EventArgs args);
        DBTable FindOrCreateNode(DBTable table);
        DBColumn FindOrCreateNode(DBColumn column);
        DBStoredProcedure FindOrCreateNode(DBStoredProcedure sproc);
    }
}
