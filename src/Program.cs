/*
 * Starts the application with visual styles and runs the DBScan window until it closes.
 */
using System;
using System.Windows.Forms;

namespace DatabaseAssessmentTool
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new DBScan());
        }
    }
}
