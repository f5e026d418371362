/*
 * Flags table columns whose sampled values look like a fixed set of choices. Each column is
 * checked against built-in suggestions (US states, compass directions and color names), each of
 * which is a case-insensitive whole-value regex. RunTest starts with every suggestion for each
 * column and drops any suggestion that a trimmed, non-blank sample fails to match. It then reports
 * one of three outcomes: too little data, an enumeration naming the surviving suggestions, or a
 * generic enumeration when few distinct values cover many rows. Columns whose names end with
 * AppConfig.FixedColumnSuffix are skipped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.Fixes;
using DatabaseAssessmentTool.Issues;

namespace DatabaseAssessmentTool.Tests
{
	[DBTest]
	public class EnumTypesTest : TestBase
	{
		/// <summary>
		/// A named candidate set. Items is a pipe-separated alternation used for matching, and
		/// LookupValues is the text handed on with the issue.
		/// </summary>
		public class EnumerationSuggestion
		{
			#region Private Data Members
			private string		_name			= null;
			private DBColumnType _dbType		= null;
			private string		_items			= null;
			private string		_lookupValues	= null;
			private Regex		_testRegex		= null;
			#endregion

			#region Properties
			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}

			public DBColumnType DBType
			{
				get { return _dbType; }
				set { _dbType = value; }
			}

			public string LookupValues
			{
				get { return _lookupValues; }
				set { _lookupValues = value; }
			}

			public Regex TestRegex
			{
				get { return _testRegex; }
				set { _testRegex = value; }
			}
			#endregion

			#region Constructor
			/// <summary>
			/// With this overload, the lookup values are the same string as the items.
			/// </summary>
			public EnumerationSuggestion(string name, DBColumnType dbtype, string items)
			{
				_name = name;
				_dbType = dbtype;
				_lookupValues = _items = items;

				if (!String.IsNullOrEmpty(items))
				{
					// For example, items "N|North" become the pattern \A(n|north)\Z. It is built
					// in lower case because samples are lowercased before matching, which makes
					// the test case-insensitive and whole-value. No regex is built for null or
					// empty items.
					_testRegex = new Regex(String.Format(@"\A({0})\Z",
						items.ToLower()));
				}
			}

			/// <summary>
			/// This overload takes lookup values that differ from the match list, as the compass
			/// entry does with "North(N)".
			/// </summary>
			public EnumerationSuggestion(string name, DBColumnType dbtype, string items, string lookupValues)
			{
				_name = name;
				_dbType = dbtype;
				_items = items;
				_lookupValues = lookupValues;

				if (!String.IsNullOrEmpty(items))
				{
					_testRegex = new Regex(String.Format(@"\A({0})\Z",
						items.ToLower()));
				}
			}
			#endregion
		}

		/// <summary>
		/// The full candidate list, built once per test instance and copied for each column.
		/// </summary>
		private List<EnumerationSuggestion> _enumSuggestions = new List<EnumerationSuggestion>();

		#region Constructor
		public EnumTypesTest()
		{
			_enumSuggestions.Add(new EnumerationSuggestion("US states",
				DBColumnType.GetType("nchar", 2, 0),
				"AL|AK|AS|AZ|AR|CA|CO|CT|DE|DC|FM|FL|GA|GU|HI|ID|IL|IN|IA|KS|KY|LA|ME|MH|MD|MA|MI|MN|MS|MO|MT|NE|NV|NH|NJ|NM|NY|NC|ND|MP|OH|OK|OR|PW|PA|PR|RI|SC|SD|TN|TX|UT|VT|VI|VA|WA|WV|WI|WY|AE|AA|AP"));

			_enumSuggestions.Add(new EnumerationSuggestion("Compass Directions",
				DBColumnType.GetType("nvarchar", 10, 0),
				"N|North|NW|NorthWest|W|West|SW|SouthWest|S|South|SE|SouthEast|E|East|NE|NorthEast",
				"North(N)|NorthWest(NW)|West(W)|SouthWest(SW)|South(S)|SouthEast(SE)|East(E)|NorthEast(NE)"));

			_enumSuggestions.Add(new EnumerationSuggestion("Color",
				DBColumnType.GetType("nvarchar", 50, 0),
				"AliceBlue|AntiqueWhite|Aqua|Aquamarine|Azure|Beige|Bisque|Black|BlanchedAlmond|Blue|BlueViolet|Brown|BurlyWood|Chartreuse|Chocolate|Coral|CornflowerBlue|Cornsilk|Crimson|Cyan|DarkBlue|DarkCyan|DarkGoldenRod|DarkGray|DarkGrey|DarkGreen|DarkKhaki|DarkMagenta|DarkOliveGreen|Darkorange|DarkOrchid|DarkRed|DarkSalmon|DarkSeaGreen|DarkSlateBlue|DarkSlateGray|DarkSlateGrey|DarkTurquoise|DarkViolet|DeepPink|DeepSkyBlue|DimGray|DimGrey|DodgerBlue|FireBrick|FloralWhite|ForestGreen|Fuchsia|Gainsboro|GhostWhite|Gold|GoldenRod|Gray|Grey|Green|GreenYellow|HoneyDew|HotPink|IndianRed|Indigo|Ivory|Khaki|Lavender|LavenderBlush|LawnGreen|LemonChiffon|LightBlue|LightCoral|LightCyan|LightGoldenRodYellow|LightGray|LightGrey|LightGreen|LightPink|LightSalmon|LightSeaGreen|LightSkyBlue|LightSlateGray|LightSlateGrey|LightSteelBlue|LightYellow|Lime|LimeGreen|Linen|Magenta|Maroon|MediumAquaMarine|MediumBlue|MediumOrchid|MediumPurple|MediumSeaGreen|MediumSlateBlue|MediumSpringGreen|MediumTurquoise|MediumVioletRed|MidnightBlue|MintCream|MistyRose|Moccasin|NavajoWhite|Navy|OldLace|Olive|OliveDrab|Orange|OrangeRed|Orchid|PaleGoldenRod|PaleGreen|PaleTurquoise|PaleVioletRed|PapayaWhip|PeachPuff|Peru|Pink|Plum|PowderBlue|Purple|Red|RosyBrown|RoyalBlue|SaddleBrown|Salmon|SandyBrown|SeaGreen|SeaShell|Sienna|Silver|SkyBlue|SlateBlue|SlateGray|SlateGrey|Snow|SpringGreen|SteelBlue|Tan|Teal|Thistle|Tomato|Turquoise|Violet|Wheat|White|WhiteSmoke|Yellow|YellowGreen"));
		}
		#endregion

		#region Properties
		public override string Name
		{
			get	{ return "Check for potential enumerations"; }
		}
		#endregion

		#region Virtual Method Overrides
		/// <summary>
		/// Walks every column of every table. Only columns with at least one sample value and no
		/// fixed-column suffix are evaluated.
		/// </summary>
		public override void RunTest()
		{
			foreach (DBTable table in this.DatabaseInstance.Tables.Values)
			{
				foreach (DBColumn column in table.Columns.Values)
				{
					if (column.SampleValues.Count > 0 && !column.Name.EndsWith(AppConfig.FixedColumnSuffix))
					{
						long sampleCount = 0;
						bool bNoData = true;

						// Prepare to check agains all possible enumerations.
						List<EnumerationSuggestion> foundEnumerations = new List<EnumerationSuggestion>();
						// The list is copied so that removing candidates for this column leaves
						// _enumSuggestions intact for the next column.
						foundEnumerations.AddRange(this._enumSuggestions);

						foreach (string sample in column.SampleValues.Keys)
						{
							// Samples that are empty after trimming count neither as data nor
							// toward sampleCount. They still count in SampleValues.Count, which is
							// used in the ratio below.
							string test = sample.Trim();

							if (!String.IsNullOrEmpty(test))
							{
								bNoData = false;

								string lowerTest = test.ToLower();

								// Keep track of how many samples
								sampleCount += column.SampleValues[sample];

								// The loop runs backwards so that RemoveAt(i) does not shift an
								// unvisited candidate into index i. A candidate survives only if
								// every non-blank sample matches it.
								for (int i = foundEnumerations.Count - 1; i >= 0; i--)
								{
									EnumerationSuggestion enumCheck = foundEnumerations[i];

									if (!enumCheck.TestRegex.IsMatch(lowerTest))
									{
										foundEnumerations.RemoveAt(i);
									}
								}
							}
						}

						// There are three outcomes. If every sample is blank, a minor, non-notable
						// issue is raised. If any candidate survived, an enumeration issue names
						// those candidates. Otherwise, the ratio of distinct values to total rows
						// is compared with CustomEnumThreshold: with the default 0.1, 5 distinct
						// values over 100 rows gives 0.05 and is reported, while 20 over 100 gives
						// 0.2 and is not.
						if (bNoData)
						{
							IssueBase issue = new ColumnDefinitionIssue(column, "Not enough data for enumeration evaluation", IssueBase.IssueSeverity.Minor,
								"Enumeration evaluations are based on data stored in the field.");
							issue.IsNotable = false;
							ReportIssue(issue);
						}
						else if (foundEnumerations.Count > 0)
						{
							// The value "ne" matches both US states and Compass Directions. With
							// those two candidates, the text continues "one of US states, " and
							// then " or Compass Directions", followed by a period.
							StringBuilder enumDesc = new StringBuilder("Field data appears to be an enumeration of ");

							if (foundEnumerations.Count == 1)
							{
								enumDesc.AppendFormat("{0}", foundEnumerations[0].Name);
							}
							else
							{
								enumDesc.Append("one of ");

								for (int i = 0; i < foundEnumerations.Count; i++)
								{
									if (i < (foundEnumerations.Count - 1))
									{
										enumDesc.AppendFormat("{0}, ", foundEnumerations[i].Name);
									}
									else
									{
										enumDesc.AppendFormat(" or {0}", foundEnumerations[i].Name);
									}
								}
							}

							enumDesc.Append(".");

							Issues.EnumTypeIssue issue = new EnumTypeIssue(column,
								enumDesc.ToString(), IssueBase.IssueSeverity.Intermediate,
								"If a field represents a choice from a limited number of options, then an enumeration will help keep database integrity.");
							issue.Fix = new EnumConversionFix();
							// The surviving candidates go on with the issue, so the fix can use
							// their lookup values.
							issue.Suggestions = foundEnumerations;

							ReportIssue(issue);
						}
						else if (((float)column.SampleValues.Count / sampleCount) < AppConfig.CustomEnumThreshold)
						{
							IssueBase issue = new EnumTypeIssue(column, "Field data appears to be an enumeration.",
								IssueBase.IssueSeverity.Intermediate,
								"If a field represents a choice from a limited number of options, then an enumeration will help keep database integrity.");
							issue.Fix = new EnumConversionFix();
							ReportIssue(issue);
						}
					}
				}
			}
		}
		#endregion
	}
}
