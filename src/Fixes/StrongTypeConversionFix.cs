using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.Tests;
using DatabaseAssessmentTool.Wizard;
using DatabaseAssessmentTool.SqlScript;

namespace DatabaseAssessmentTool.Fixes
{
    /// <summary>
    /// A fix that changes the data type of the target column.
    /// </summary>
    public class StrongTypeConversionFix :
        FixBase
    {
        // the type selected by the wizard as the correct conversion target
        private DBColumnType _selectedType;

        // the step that names the new column, if avail/needed
        private CreateName _nameColumnStep;

        // the database access object used to test a conversion command
        private Library.Net.Data.Database _databaseAccess;

        /// <summary>
        /// Gets or sets the database access object.
        /// </summary>
        /// <value>The database access.</value>
        public Library.Net.Data.Database DatabaseAccess
        {
            get { return _databaseAccess; }
            set { _databaseAccess = value; }
        }

        #region Methods

        // escapes a value for use inside a quoted SQL string literal
        private static string EscapeLiteral(object value)
        {
            // Doubles single quotes so the value can sit inside '...'; for example, O'Neil becomes
            // O''Neil. A null value becomes an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        // pulls the conversion command based on the target type
        private string GetConversionSQL(DBColumnType type)
        {
            // default conversion command
            string conversion = "UPDATE {0} SET [{1}]=CONVERT( {2}, COALESCE([{3}],'') )";

            // Placeholders shared by every variant: {0} table, {1} temporary column, {2} target
            // type, {3} original column, in the order AddScript passes them. The default turns
            // NULL into an empty string before CONVERT.
            switch (type.TypeName)
            {
                case DBColumnType.DBTypeName.Boolean:
                    {
                        // we try to see if it's a true or false value and convert it to a true/false
                        // type of value.
                        string[] boolvalues = AppConfig.BooleanValues.Split('|');
                        // construct the CASE statement here, the overarching concept is to first
                        // check if the value is something that should be a boolean and then
                        // convert it to a boolean value, defaulting to false otherwise, assuming
                        // that NULL values would be false as well.
                        StringBuilder boolconvert = new StringBuilder("UPDATE {0} SET [{1}]=(CASE [{3}]");
                        // Each configured value, split on '|', becomes one WHEN branch, and
                        // anything unmatched, including NULL, falls to ELSE 0. For example, Y|True
                        // gives CASE [col] WHEN 'Y' THEN 1 WHEN 'True' THEN 1 ELSE 0 END.
                        foreach (string bv in boolvalues)
                        {
                            boolconvert.AppendFormat(" WHEN '{0}' THEN 1", EscapeLiteral(bv));
                        }
                        boolconvert.Append(" ELSE 0 END )");
                        conversion = boolconvert.ToString();
                    }
                    break;
            }
            return conversion;
        }

        /// <summary>
        /// Add steps to the <see cref="Wizard.WizardForm"/> to assist the user in providing input into
        /// a fix for an issue.
        /// </summary>
        /// <returns><b>True</b> if the dialog completed successfully, <b>false</b> if the fix should be cancelled.</returns>
        protected override bool Decide()
        {
            // More than one suggestion puts a type choice in the wizard, exactly one is taken
            // directly, and none throws.
            StrongTypeIssue stIssue = (StrongTypeIssue)IssueSource;
            // is there more than one? hmm...possibly due to cross-table relationships
            // we can show a multi-step wizard at this point
            using (WizardForm dlg = new WizardForm())
            {

                SelectFromList typeSelectStep = null;
                if (stIssue.Suggestions.Count > 1)
                {
                    typeSelectStep = new SelectFromList();
                    typeSelectStep.Text = "Select a type";
                    typeSelectStep.SummaryFormat = "Selected type: {0}";
                    typeSelectStep.StepFinished += new EventHandler(typeSelect_StepFinished);
                    typeSelectStep.List.DisplayMember = "FriendlyName";
                    foreach (StrongTypingTest.StrongTypeSuggestion sugg in stIssue.Suggestions)
                        typeSelectStep.List.Items.Add(sugg.DBType);
                    dlg.Steps.Add(typeSelectStep);
                }
                else if (stIssue.Suggestions.Count == 1)
                {
                    _selectedType = stIssue.Suggestions[0].DBType;
                    CheckForAppropriateTypeName(dlg, stIssue.Suggestions[0].DBType);
                }
                else
                {
                    // assertion: there should always be at least one suggested type if
                    // there is an issue
                    throw new InvalidOperationException("A strong type issue must have at least one suggested type.");
                }

                // If no step was added, the fix goes ahead without showing the wizard and keeps the
                // single suggested type.
                if (dlg.Steps.Count > 0)
                {
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The chosen type is read only after OK. Cancelling returns false without
                        // touching _selectedType.
                        if (typeSelectStep != null)
                            _selectedType = typeSelectStep.List.SelectedItem as DBColumnType;

                        return true;
                    }
                }
                else
                {
                    return true;
                }


                return false;
            }
        }

        /// <summary>
        /// Runs when the type step finishes, so the naming suggestion follows the type just chosen.
        /// </summary>
        private void typeSelect_StepFinished(object sender, EventArgs e)
        {
            SelectFromList step = (SelectFromList)sender;
            CheckForAppropriateTypeName((WizardForm)step.ParentForm, step.List.SelectedItem as DBColumnType);
        }

        private void CheckForAppropriateTypeName(WizardForm dlg, DBColumnType typeName)
        {
            StrongTypeIssue stIssue = (StrongTypeIssue)IssueSource;
            ColumnTypeNamingTest naming = new ColumnTypeNamingTest();
            string recommendedname = naming.CheckColumn(stIssue.Reference, typeName);

            if (!string.IsNullOrEmpty(recommendedname))
            {
                // insert the rename step; use the chosen type to remind of useful
                // column naming patterns
                if (dlg.Steps.Count <= 2)
                {
                    _nameColumnStep = new CreateName();
                    _nameColumnStep.Text = "Determine an appropriate name for the column";
                    _nameColumnStep.Prompt = "Naming standards makes it easier to understand the type and purpose behind the fields.";
                    _nameColumnStep.SummaryFormat = "Rename the column to {0}";
                    dlg.InsertNextStep(_nameColumnStep);
                }
                _nameColumnStep.ChosenName = recommendedname;
            }
        }

        protected override void AddScript(SqlScriptWriter writer)
        {
            // Script order: add a nullable temporary column, fill it from the old one, rename the
            // old column aside, then give the temporary column the old name. The old column must
            // move first or the last rename would clash.
            StrongTypeIssue issue = (StrongTypeIssue)IssueSource;
            string tempname = GetValidTempName(issue.Reference.Table, issue.Reference.Name);

            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("-- Strong Type Conversion {0}={1}", issue.Reference, _selectedType);
            writer.Actions.Append(Environment.NewLine);
            // Added as NULL so existing rows are accepted before any values are converted.
            writer.Actions.AppendFormat("ALTER TABLE {0} ADD [{1}] {2} NULL",
                issue.Reference.Table, tempname, _selectedType);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);

            writer.Actions.AppendFormat(GetConversionSQL(_selectedType), issue.Reference.Table,
                tempname, _selectedType, issue.Reference.Name);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);


            // The original column keeps its data under its name plus FixedColumnSuffix. Its drop
            // goes to the cleanup section, not the actions, so the old values survive until
            // cleanup runs.
            writer.Actions.AppendFormat("EXEC sp_rename @objname='{0}', @newname='{1}', @objtype='COLUMN'",
                EscapeLiteral(issue.Reference), EscapeLiteral(issue.Reference.Name + AppConfig.FixedColumnSuffix));
            writer.Actions.Append(Environment.NewLine);

            writer.CleanUp.Append(Environment.NewLine);
            writer.CleanUp.AppendFormat("-- Strong Type Conversion Cleanup {0}={1}", issue.Reference, _selectedType);
            writer.CleanUp.Append(Environment.NewLine);
            writer.CleanUp.AppendFormat("ALTER TABLE {0} DROP COLUMN [{1}]",
                issue.Reference.Table, issue.Reference.Name + AppConfig.FixedColumnSuffix);
            writer.CleanUp.Append(Environment.NewLine);

            // The temporary column has no model object, so its qualified name is built by hand
            // from owner, table and temp name. It takes the name chosen in the wizard's naming
            // step, if it had one.
            writer.Actions.AppendFormat("EXEC sp_rename @objname='[{0}].[{1}].[{2}]', @newname='{3}', @objtype='COLUMN'",
                EscapeLiteral(issue.Reference.Table.Owner), EscapeLiteral(issue.Reference.Table.Name), EscapeLiteral(tempname),
                EscapeLiteral(_nameColumnStep != null ? _nameColumnStep.ChosenName : issue.Reference.Name));
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);
        }

        /// <summary>
        /// Tries name_temp1, name_temp2 and so on until no model column matches; for example, Price
        /// with Price_temp1 present gives Price_temp2. Names are compared case-sensitively and only
        /// against columns already in the model.
        /// </summary>
        private string GetValidTempName(DBTable table, string columnName)
        {
            string candidatename;
            int i = 0;
            bool found = false;
            do
            {
                ++i;
                candidatename = string.Format("{0}_temp{1}", columnName, i);
                found = false;
                foreach (DBColumn column in table.Columns.Values)
                {
                    if (column.Name == candidatename)
                    {
                        found = true;
                        break;
                    }
                }
            } while (found);

            return candidatename;
        }

        #endregion
    }
}
