/*
 * Checks each stored procedure parameter against whatever it is compared with or assigned to
 * inside the procedure body. For each parameter declaration, the statement tree is walked until a
 * variable reference with the parameter's name is found, using a case-insensitive name match. The
 * parent node then decides what to check. For a search or logical binary expression, the opposite
 * operand is passed to CheckParameterType. For a column assignment, the column type is compared
 * directly. Mismatches are reported as critical ParameterTypeIssues, one for each occurrence, so a
 * parameter used several times can raise several issues.
 */
using System;

using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.DBDom.StoredProcedure;
using DatabaseAssessmentTool.Issues;
using StoredProcedure = DatabaseAssessmentTool.DBDom.StoredProcedure;

namespace DatabaseAssessmentTool.Tests
{
	[DBTest]
	public class SprocParameterTypeTests : TestBase
	{
		#region Constructor
		public SprocParameterTypeTests()
		{
		}
		#endregion

		#region Properties
		public override string Name
		{
			get { return "Stored procedure parameter type check"; }
		}
		#endregion

		#region Virtual Method Overrides
		public override void RunTest()
		{
			foreach (DBStoredProcedure sproc in DatabaseInstance.StoredProcedures.Values)
			{
				foreach (StoredProcedure.VariableDeclaration decl in sproc.Declarations)
				{
					// Only parameter declarations are checked. Local variable declarations in the
					// same list are passed over.
					if (decl is StoredProcedure.ParameterDeclaration)
					CheckParameter((StoredProcedure.ParameterDeclaration)decl, sproc);
				}
			}
		}
		#endregion

		#region Private Methods
		private void CheckParameter(StoredProcedure.ParameterDeclaration param, DBStoredProcedure sproc)
		{
			// Each top-level statement is searched separately for every use of this parameter.
			foreach (StoredProcedure.Statement stmt in sproc.Statements)
			{
				CheckParameterRecursive(stmt, param, sproc);
			}
		}

		private void CheckParameterRecursive(StoredProcedure.Statement stmt, StoredProcedure.ParameterDeclaration param, DBStoredProcedure sproc)
		{
			// Name comparison lowercases both sides, so @Id and @ID refer to the same parameter.
			if (stmt is StoredProcedure.VariableReferenceExpression
				&& ((StoredProcedure.VariableReferenceExpression)stmt).Name.ToLower() == param.Name.ToLower())
			{
				StoredProcedure.Statement parent = stmt.Parent;
				// Dispatch is by exact runtime class name, so a subclass with a different name
				// falls through and is not checked.
				switch (parent.GetType().Name)
				{
					case "SearchConditionExpression":
					case "LogicalOrExpression":
					case "LogicalAndExpression":
						// This cast relies on these three expression kinds deriving from
						// BinaryExpression.
						StoredProcedure.BinaryExpression binExpr = (StoredProcedure.BinaryExpression)parent;
						// The right operand is tried first. When the parameter is on the right,
						// the left side holds the value it is compared with, and vice versa.
						if (binExpr.Right is StoredProcedure.VariableReferenceExpression
							&& ((StoredProcedure.VariableReferenceExpression)binExpr.Right).Name.ToLower() == param.Name.ToLower())
						{
							CheckParameterType(binExpr.Left, param, sproc);
						}
						else if (binExpr.Left is StoredProcedure.VariableReferenceExpression
							&& ((StoredProcedure.VariableReferenceExpression)binExpr.Left).Name.ToLower() == param.Name.ToLower())
						{
							CheckParameterType(binExpr.Right, param, sproc);
						}
						break;

					case "ColumnAssignmentStatement":
						StoredProcedure.ColumnAssignmentStatement colStmt = (StoredProcedure.ColumnAssignmentStatement)parent;
						// In an assignment such as SET Col = @p, the parameter's declared type
						// must equal the target column's DataType under the != comparison.
						if (colStmt.Column.DataType != param.Type)
						{
							IssueBase issue = new ParameterTypeIssue(param, sproc, String.Format("Parameter {0} type ({1}) does not match associated column reference {2} type ({3})",
									param.Name, param.Type, colStmt.Column.Name, colStmt.Column.DataType),
								IssueBase.IssueSeverity.Critical, "Mismatching types can result in errors or, worse, lost data.");
							ReportIssue(issue);
						}
						break;
						
					// Assignments to other variables are accepted without a check.
					case "AssignmentStatement":
						break;
				}
			}
			else
			{
				// Recursion descends only while no matching reference has been found. Once the
				// parameter reference is handled, its children are not visited.
				foreach (StoredProcedure.Statement child in stmt.Children)
				{
					CheckParameterRecursive(child, param, sproc);
				}
			}
		}

		/// <summary>
		/// Checks one expression that the parameter is compared with. It reports a mismatch
		/// according to the kind of expression and passes over kinds that have no single comparable
		/// type.
		/// </summary>
		private void CheckParameterType(StoredProcedure.Expression expression, StoredProcedure.ParameterDeclaration param, DBStoredProcedure sproc)
		{
			switch (expression.GetType().Name)
			{
				#region Empty
				// Nested conditions and null-equivalency tests yield a truth value rather than a
				// typed operand, so nothing is compared.
				case "SearchConditionExpression":
				case "LogicalOrExpression":
				case "LogicalAndExpression":
				case "NullEquivalencyExpression":
					break;
				#endregion

				case "ColumnReferenceExpression":
					StoredProcedure.ColumnReferenceExpression colRef = (StoredProcedure.ColumnReferenceExpression)expression;
					// An unresolved column reference is reported as a minor parse issue instead of
					// a type mismatch.
					if (colRef.Reference == null)
					{
						IssueBase issue = new SprocParseIssue(sproc, String.Format("Could not find column {0}", colRef.Source), "Most likely, DAT just failed to parse this reference.", IssueBase.IssueSeverity.Minor);
						ReportIssue(issue);
					}
					else if (colRef.Reference.DataType != param.Type)
					{
						IssueBase issue = new ParameterTypeIssue(param, sproc,
							String.Format("Parameter {0} type ({1}) does not match associated column reference {2} type ({3})",
								param.Name, param.Type, colRef.Reference.Name, colRef.Reference.DataType),
							IssueBase.IssueSeverity.Critical, "Mismatching types can result in errors or, worse, lost data.");
						ReportIssue(issue);
					}
					break;

				case "StringLiteralValue":
					// Any string literal is accepted for string-typed parameters. For example, an
					// int parameter compared with 'abc' is reported.
					if (!param.Type.IsStringType)
					{
						IssueBase issue = new ParameterTypeIssue(param, sproc, String.Format("Parameter ({0}) type does not match string literal type {1}", param.Name, ((StoredProcedure.StringLiteralValue)expression).Value),
							IssueBase.IssueSeverity.Critical, "Mismatching types can result in errors or, worse, lost data.");
						ReportIssue(issue);
					}
					break;

				case "NumericLiteralValue":
					// Numeric literals are accepted for numeric parameters and also for Boolean
					// ones. For example, a Boolean parameter compared with 1 is not reported.
					if (!param.Type.IsNumericType && param.Type.TypeName != DBColumnType.DBTypeName.Boolean)
					{
						IssueBase issue = new ParameterTypeIssue(param, sproc, String.Format("Parameter ({0}) type does not match numeric literal type {1}", param.Name, ((StoredProcedure.NumericLiteralValue)expression).Value),
							IssueBase.IssueSeverity.Critical, "Mismatching types can result in errors or, worse, lost data.");
						ReportIssue(issue);
					}
					break;

				case "ScopeExpression":
					// Only a subquery selecting exactly one column has a single type to compare;
					// that column is checked recursively. Any other parenthesised expression is
					// not checked.
					if (((StoredProcedure.ScopeExpression)expression).SubExpression is StoredProcedure.SubqueryExpression
						&& ((StoredProcedure.SubqueryExpression)(((StoredProcedure.ScopeExpression)expression).SubExpression)).QueryStatement.Columns.Count == 1)
					{
						StoredProcedure.Expression subExpr = ((StoredProcedure.SubqueryExpression)(((StoredProcedure.ScopeExpression)expression).SubExpression)).QueryStatement.Columns[0];
						CheckParameterType(subExpr, param, sproc);
					}
					break;

				case "VariableReferenceExpression":
					StoredProcedure.VariableReferenceExpression varRef = (StoredProcedure.VariableReferenceExpression)expression;
					// The other variable's declared type must equal the parameter's type.
					if (varRef.Declaration.Type != param.Type)
					{
						IssueBase issue = new ParameterTypeIssue(param, sproc,
							String.Format("Parameter ({0}) type does not match associated variable ({1})",
								param.Name, varRef.Declaration.Name),
							IssueBase.IssueSeverity.Critical, "Mismatching types can result in errors or, worse, lost data.");
						ReportIssue(issue);
					}
					break;

				// Any other expression kind, such as a function call, is not checked.
				default:
					break;
			}
		}
		#endregion
	}
}
