/*
 * Turns a column flagged by an EnumTypeIssue into a lookup table plus a new key column. Decide
 * runs a wizard whose value list is filled from the issue's sample values, from its single
 * suggestion, or from the suggestion picked in a selection step. On OK it stores the table name,
 * the values and a data type widened to fit them. AddScript reads that stored state, so its output
 * only makes sense after Decide has returned true. The script creates and fills the table, adds
 * and populates the key, patches renamed values, and renames the old column, which the clean-up
 * part drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseAssessmentTool.Tests;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Wizard;

namespace DatabaseAssessmentTool.Fixes
{
    public class EnumConversionFix : FixBase
    {
        
        /// <summary>
        /// Items kept after the wizard ends with OK; each pairs the value first offered (Original)
        /// with the value after editing (Current). It stays empty if the wizard is cancelled.
        /// </summary>
        List<EditList.ListItem> _values = new List<EditList.ListItem>();
        private string _tableName;
        private DBColumnType _dataType;
        private EditList _editList;
        /// <summary>
        /// The suggestion whose values filled the list. It stays null when there were no
        /// suggestions, or when several existed and none was picked.
        /// </summary>
        private EnumTypesTest.EnumerationSuggestion _suggestion;

        /// <summary>
        /// Builds and shows the wizard, then returns true on OK after copying its results into the
        /// fields, or false on cancel.
        /// </summary>
        protected override bool Decide()
        {
            WizardForm wizard = new WizardForm();
            Issues.EnumTypeIssue issue = (Issues.EnumTypeIssue)IssueSource;
            wizard.Text = "Enumeration Creation Wizard";

            SelectFromList selectStep;
            // A selection step is offered only when more than one suggestion exists. With exactly
            // one suggestion it is used directly, and with none the column's sample values are
            // used.
            if (issue.Suggestions.Count > 1)
            {
                selectStep = new SelectFromList();
                selectStep.Text = "Choose the appropriate enumeration";
                selectStep.SummaryFormat = "Type chosen: {0}";
                selectStep.StepFinished += new EventHandler(selectEnumeration_StepFinished);
                selectStep.List.DisplayMember = "FriendlyName";
                foreach (EnumTypesTest.EnumerationSuggestion suggest in issue.Suggestions)
                {
                    selectStep.List.Items.Add(suggest.Name);
                }
                wizard.Steps.Add(selectStep);
            }
            using (wizard)
            {
                CreateName namePage = new CreateName();
                namePage.Text = "Choose the new enumeration table name";
                namePage.SummaryFormat = "Table name: {0}";
                // The proposed table name starts as the name of the flagged column.
                namePage.ChosenName = issue.Reference.Name;
                wizard.Steps.Add(namePage);

                _editList = new EditList();
                _editList.Text = "Edit the enumeration values";
                _editList.SummaryFormat = "Values: {0}";
                wizard.Steps.Add(_editList);

                if (issue.Suggestions.Count == 0)
                {
                    _dataType = issue.Reference.DataType;
                    // Sample values are trimmed and blanks dropped. AddScript trims them the same
                    // way so they can be matched to edited items later.
                    foreach (string value in issue.Reference.SampleValues.Keys)
                    {
                        string v = value.Trim();
                        if (!string.IsNullOrEmpty(v))
                        {
                            _editList.AddItem(v);
                        }
                    }
                }
                else if (issue.Suggestions.Count == 1)
                {
                    _dataType = issue.Suggestions[0].DBType;
                    MakeSuggestedList(issue.Suggestions[0]);
                }

                if (wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _tableName = namePage.ChosenName;
                    foreach (EditList.ListItem item in _editList.Items)
                    {
                        _values.Add(item);
                        // The type grows to the longest value. Example: a size of 10 and an item
                        // "Light Blue Sky" (14 characters) gives SetSize(14), and the result
                        // replaces _dataType.
                        if (item.Current.Length > _dataType.Size)
                        {
                            _dataType = _dataType.SetSize(item.Current.Length);
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        void selectEnumeration_StepFinished(object sender, EventArgs e)
        {
            // Runs when the selection step finishes. The chosen suggestion then sets the data type
            // and the edit list's values, as a single suggestion does in Decide.
            SelectFromList selectStep = (SelectFromList)sender;
            Issues.EnumTypeIssue issue = (Issues.EnumTypeIssue)IssueSource;
            foreach (EnumTypesTest.EnumerationSuggestion suggest in issue.Suggestions)
            {
                // The list holds the suggestions' names. The first suggestion whose name equals
                // the selection wins, and the loop stops there.
                if (suggest.Name == (string)selectStep.List.SelectedItem)
                {
                    _dataType = suggest.DBType;
                    MakeSuggestedList(suggest);
                    break;
                }
            }
        }

        private void MakeSuggestedList(EnumTypesTest.EnumerationSuggestion suggestion)
        {
            // Each entry is split on '|' and read by LookupValue. Entries that are blank after that
            // are skipped.
            _suggestion = suggestion;
            string[] parts = suggestion.LookupValues.Split('|');
            foreach (string p in parts)
            {
                string v = LookupValue(p);
                if (!string.IsNullOrEmpty(v))
                {
                    _editList.AddItem(v);
                }
            }
        }


        /// <summary>
        /// An entry trimmed, with any text from the first '(' onward dropped, so "Red(1)" becomes
        /// "Red".
        /// </summary>
        private static string LookupValue(string entry)
        {
            string v = entry.Trim();
            int pos = v.IndexOf('(');
            return pos > -1 ? v.Substring(0, pos) : v;
        }

        protected override void AddScript(SqlScript.SqlScriptWriter writer)
        {
            Issues.EnumTypeIssue issue = (Issues.EnumTypeIssue)IssueSource;
            string identType = "int";
            // With a table name of "Color", the key column is ColorID, an int identity, and the
            // values go in a column named Code.
            string identName = _tableName + "ID";
            string dataName = "Code";
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("-- Enumeration Conversion Fix {0}", issue.Reference);
            writer.Actions.Append(Environment.NewLine);
            // The lookup table is created under the same owner as the table holding the flagged
            // column.
            writer.Actions.AppendFormat("CREATE TABLE [{0}].[{1}] (", issue.Reference.Table.Owner, _tableName);
            writer.Actions.AppendFormat("[{0}] {1} NOT NULL IDENTITY (1, 1),", identName, identType);
            writer.Actions.AppendFormat("[{0}] {1} NOT NULL ) ON [PRIMARY]", dataName, _dataType.GetTypeString());
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("ALTER TABLE [{0}].[{1}] ADD CONSTRAINT PK_{1} PRIMARY KEY CLUSTERED ({2})", issue.Reference.Table.Owner, _tableName, identName);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]");
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);
            
            // One INSERT is written per kept value, using its edited text, with quotes doubled by
            // EscapeLiteral.
            foreach (EditList.ListItem item in _values)
            {
                writer.Actions.AppendFormat("INSERT INTO [{0}].[{1}] ([{2}]) VALUES ('{3}')",
                    issue.Reference.Table.Owner, _tableName, dataName, EscapeLiteral(item.Current));
                writer.Actions.Append(Environment.NewLine);
            }
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);
            // The key column is added as NULL so existing rows can receive it before the UPDATE
            // below fills it in.
            writer.Actions.AppendFormat("ALTER TABLE {0} ADD [{1}] {2} NULL", issue.Reference.Table, identName, identType);
            writer.Actions.Append(Environment.NewLine);
            // The foreign key is named FK_<source table>_<lookup table>, and the next statement
            // enables checking of that constraint.
            writer.Actions.AppendFormat(
                "ALTER TABLE [{0}].[{1}] WITH CHECK ADD CONSTRAINT [FK_{1}_{2}] FOREIGN KEY([{3}]) REFERENCES [{0}].[{2}] ([{3}]) ON DELETE NO ACTION",
                issue.Reference.Table.Owner, issue.Reference.Table.Name, _tableName, identName);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.AppendFormat("ALTER TABLE [{0}].[{1}] CHECK CONSTRAINT [FK_{1}_{2}]",
                issue.Reference.Table.Owner, issue.Reference.Table.Name, _tableName, identName);
            writer.Actions.Append(Environment.NewLine);
            writer.Actions.Append("GO");
            writer.Actions.Append(Environment.NewLine);
            // Each row takes the key of the lookup row whose Code equals its old column value.
            // Rows whose value was renamed in the wizard, or never listed, find no match, and the
            // subquery gives them NULL.
            writer.Actions.AppendFormat(
                "UPDATE {0} SET {1} = (SELECT {2} FROM [{7}].[{3}] WHERE [{3}].[{4}]=[{5}].[{6}])",
                issue.Reference.Table, identName, identName,
                _tableName,
                dataName, issue.Reference.Table.Name,issue.Reference.Name, issue.Reference.Table.Owner);
            writer.Actions.Append(Environment.NewLine);
           
            // This pass fixes renamed values. It walks the same original values the list was built
            // from and writes an UPDATE for each one that was edited.
            if (issue.Suggestions.Count == 0)
            {
                foreach (string value in issue.Reference.SampleValues.Keys)
                {
                    CheckOldEnumerationItem(writer, value.Trim(), 
                        issue.Reference.Table, identName, 
                        issue.Reference.Table.Owner, _tableName, identName, dataName, issue.Reference);
                }
            }
            else if (_suggestion != null)
            {
                // The values of the suggestion chosen are read as MakeSuggestedList reads them, so
                // each meets the item it made.
                string[] parts = _suggestion.LookupValues.Split('|');
                foreach (string p in parts)
                {
                    CheckOldEnumerationItem(writer, LookupValue(p),
                        issue.Reference.Table, identName, 
                        issue.Reference.Table.Owner, _tableName, identName, dataName, issue.Reference);
                }
            }

            // The old column is renamed with AppConfig.FixedColumnSuffix rather than dropped, so
            // its data stays until the clean-up script below drops it.
            writer.Actions.AppendFormat("EXEC sp_rename @objname='{0}', @newname='{1}', @objtype='COLUMN'", issue.Reference, issue.Reference.Name + AppConfig.FixedColumnSuffix);
            writer.Actions.Append(Environment.NewLine);

            writer.CleanUp.Append(Environment.NewLine);
            writer.CleanUp.AppendFormat("-- Enumeration Conversion Fix {0}", issue.Reference);
            writer.CleanUp.Append(Environment.NewLine);
            writer.CleanUp.AppendFormat("ALTER TABLE {0} DROP COLUMN [{1}]", issue.Reference.Table, issue.Reference.Name + AppConfig.FixedColumnSuffix);
            writer.CleanUp.Append(Environment.NewLine);
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. A null value is returned as null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void CheckOldEnumerationItem(SqlScript.SqlScriptWriter writer, string item, 
            DBTable updateTable, string updateColumn, string refOwner, string refTable, string refColumn, 
            string refKey, DBColumn oldCol)
        {
            // Blank entries are skipped, matching how blanks were left out of the edit list.
            if (!string.IsNullOrEmpty(item))
            {
                EditList.ListItem renamed = null;
                // Only the first item whose Original equals this value and whose Current differs
                // from it is used. Unchanged values were already matched by the general UPDATE.
                foreach (EditList.ListItem listItem in _values)
                {
                    if (listItem.Original == item && listItem.Current != item)
                    {
                        renamed = listItem;
                        break;
                    }
                }
                if (renamed != null)
                {
                    // Example: "Blu" edited to "Blue" writes an UPDATE that sets the key from the
                    // lookup row where Code='Blue', for rows whose old column is 'Blu'.
                    writer.Actions.AppendFormat(
                        "UPDATE {0} SET {1} = (SELECT {2} FROM [{3}].[{4}] WHERE [{5}]='{6}') WHERE {7}='{8}'",
                        updateTable,
                        updateColumn,
                        refColumn,
                        refOwner,
                        refTable,
                        refKey,
                        EscapeLiteral(renamed.Current),
                        oldCol.Name,
                        EscapeLiteral(item));
                    writer.Actions.Append(Environment.NewLine);

                }
            }
        }
    }
}
