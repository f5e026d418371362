/*
 * Adds typed getters to DataRow that tolerate missing columns. Each short overload passes a
 * default of 0 or false to the long overload. The long overload returns that default when the
 * row's table lacks the column, and otherwise parses the cell's trimmed text.
 */
using System;
using System.Data;

namespace Library.Net.Data
{
    public static class DataExtensions
    {
        public static long GetLongValue(this DataRow record, string columnName)
        {
            return GetLongValue(record, columnName, 0);
        }

        public static long GetLongValue(this DataRow record, string columnName, long defaultVal)
        {
            long val = defaultVal;
            if (record.Table.Columns.Contains(columnName))
            {
                string strVal = record[columnName].ToString().Trim();
                if (strVal.StartsWith("-"))
                {
                    // Negative text skips the prefix below, since "0-5" would not parse.
                    val = Int64.Parse(strVal);
                }
                else
                {
                    // The "0" prefix lets an empty or DBNull cell, whose text is empty, parse as
                    // 0, and "42" parses as 042, which is 42. A present but blank column therefore
                    // yields 0, not defaultVal. Text such as "3.5" still throws FormatException.
                    val = Int64.Parse("0" + strVal);
                }
            }
            return val;
        }

        public static int GetIntValue(this DataRow record, string columnName)
        {
            return GetIntValue(record, columnName, 0);
        }

        public static int GetIntValue(this DataRow record, string columnName, int defaultVal)
        {
            int val = defaultVal;
            if (record.Table.Columns.Contains(columnName))
            {
                string strVal = record[columnName].ToString().Trim();
                if (strVal.StartsWith("-"))
                {
                    val = Int32.Parse(strVal);
                }
                else
                {
                    // Same prefix rule as the long getter: blank text gives 0, not defaultVal.
                    val = Int32.Parse("0" + strVal);
                }
            }
            return val;
        }

        public static bool GetBoolValue(this DataRow record, string columnName)
        {
            return GetBoolValue(record, columnName, false);
        }

        public static bool GetBoolValue(this DataRow record, string columnName, bool defaultVal)
        {
            bool val = defaultVal;
            if (record.Table.Columns.Contains(columnName))
            {
                string strVal = record[columnName].ToString().Trim();
                // Unlike the numeric getters, blank or DBNull text keeps the default here.
                if (!string.IsNullOrEmpty(strVal))
                {
                    val = Converter.StringToBoolean(strVal);
                }
            }
            return val;
        }
    }
}
