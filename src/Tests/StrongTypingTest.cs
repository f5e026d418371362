/*
 * Goes through every character column of the database, skipping names that end in the fixed-column
 * suffix, and asks Suggest which stronger types all its non-blank samples fit. A column with at
 * least one suggestion is reported as a critical StrongTypeIssue. The issue lists each suggested
 * type with an example and carries a StrongTypeConversionFix. Suggest trims the samples and tests
 * each one as a whole number, a decimal and a date in the invariant culture; it then checks
 * separately for a two-valued boolean column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Fixes;
using DatabaseAssessmentTool.Issues;

namespace DatabaseAssessmentTool.Tests
{
    /// <summary>
    /// Finds character columns whose non-blank samples all read as one stronger type: whole
    /// number, decimal, date and time, or boolean (two values at most, one of them among
    /// AppConfig.BooleanValues).
    /// </summary>
    [DBTest]
    public class StrongTypingTest : TestBase
    {
        /// <summary>
        /// A type the column could take; Example is a sample that reads as it, when there is one.
        /// </summary>
        public class StrongTypeSuggestion
        {
            private DBColumnType _dbType;
            private string _example;

            public StrongTypeSuggestion(DBColumnType dbType, string example)
            {
                _dbType = dbType;
                _example = example;
            }

            public DBColumnType DBType
            {
                get { return _dbType; }
            }

            public string Example
            {
                get { return _example; }
            }
        }

        public override string Name
        {
            get { return "Check for text fields holding stronger types"; }
        }

        public override void RunTest()
        {
            foreach (DBTable table in DatabaseInstance.Tables.Values)
            {
                foreach (DBColumn column in table.Columns.Values)
                {
                    if (!column.DataType.IsStringType || column.Name.EndsWith(AppConfig.FixedColumnSuffix))
                        continue;

                    List<StrongTypeSuggestion> suggestions = Suggest(column);
                    if (suggestions.Count > 0)
                    {
                        StringBuilder details = new StringBuilder("Fields that represent something other than a string should be strongly typed.");
                        details.Append(Environment.NewLine);
                        foreach (StrongTypeSuggestion suggestion in suggestions)
                        {
                            // Example is never null here, since Suggest makes a suggestion only
                            // from samples[0] or from a matched boolean sample.
                            details.AppendFormat("{0}Every sample reads as {1}, e.g. '{2}'.", Environment.NewLine, suggestion.DBType.FriendlyName, suggestion.Example);
                        }
                        StrongTypeIssue issue = new StrongTypeIssue(column, "Field data appears to be of a stronger type.", IssueBase.IssueSeverity.Critical, details.ToString());
                        issue.Suggestions = suggestions;
                        issue.Fix = new StrongTypeConversionFix();
                        ReportIssue(issue);
                    }
                }
            }
        }

        internal static List<StrongTypeSuggestion> Suggest(DBColumn column)
        {
            List<StrongTypeSuggestion> suggestions = new List<StrongTypeSuggestion>();
            List<string> samples = new List<string>();
            // Samples are the keys of SampleValues, so each stored value is tested once however
            // often it occurs. Values that differ only in surrounding blanks become equal after
            // trimming and are tested again.
            foreach (string sample in column.SampleValues.Keys)
            {
                if (sample.Trim().Length > 0)
                    samples.Add(sample.Trim());
            }
            if (samples.Count == 0)
                return suggestions;

            // Each type flag starts true and is cleared by the first sample that fails its parse;
            // isBig turns true once any whole value falls outside the int range.
            bool isWhole = true, isDecimal = true, isDate = true, isBig = false;
            int scale = 0, digits = 0;
            foreach (string sample in samples)
            {
                long whole;
                decimal number;
                DateTime date;
                // With only a leading sign allowed, '12' and '-7' pass, while '1.0' or '1,000'
                // makes the column not whole.
                if (long.TryParse(sample, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                    isBig |= whole > int.MaxValue || whole < int.MinValue;
                else
                    isWhole = false;
                if (decimal.TryParse(sample, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                {
                    // For '-123.45', point is 4 and fraction is 7 - 4 - 1 = 2. Digits is 6 (the
                    // sign trimmed) - 1 for the point - 2 = 3.
                    int point = sample.IndexOf('.');
                    int fraction = point < 0 ? 0 : sample.Length - point - 1;
                    scale = Math.Max(scale, fraction);
                    // Scale and digits are separate maxima across all samples, so the precision
                    // fits the widest integer part and the longest fraction even when they come
                    // from different samples.
                    digits = Math.Max(digits, sample.TrimStart('-', '+').Length - (point < 0 ? 0 : 1) - fraction);
                }
                else
                    isDecimal = false;
                // While every sample so far has read as a whole or decimal number, isDate is
                // cleared, so a column of numbers alone never gets a datetime suggestion.
                // Otherwise each sample must parse as a date.
                if (isWhole || isDecimal || !DateTime.TryParse(sample, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    isDate = false;
            }

            // Whole wins over decimal, since every whole sample also parses as a decimal; at most
            // one numeric suggestion is made.
            if (isWhole)
                suggestions.Add(new StrongTypeSuggestion(DBColumnType.GetType(isBig ? "bigint" : "int", 0, 0), samples[0]));
            else if (isDecimal)
                suggestions.Add(new StrongTypeSuggestion(DBColumnType.GetType("decimal", Math.Min(38, digits + scale), scale), samples[0]));
            if (isDate)
                suggestions.Add(new StrongTypeSuggestion(DBColumnType.GetType("datetime", 0, 0), samples[0]));

            // Values are counted lower-cased, so 'Y', 'y' and 'N' make two distinct values. Truth
            // keeps the last sample found among the pipe-separated words of
            // AppConfig.BooleanValues.
            List<string> distinct = new List<string>();
            string truth = null;
            foreach (string sample in samples)
            {
                if (!distinct.Contains(sample.ToLower()))
                    distinct.Add(sample.ToLower());
                if (Array.IndexOf(AppConfig.BooleanValues.ToLower().Split('|'), sample.ToLower()) >= 0)
                    truth = sample;
            }
            // A bit suggestion needs at most two distinct values, one of them a configured word,
            // and it can come on top of a numeric suggestion.
            if (distinct.Count <= 2 && truth != null)
                suggestions.Add(new StrongTypeSuggestion(DBColumnType.GetType("bit", 0, 0), truth));
            return suggestions;
        }
    }
}
