/*
 * Checks stored-procedure parsing and SprocParameterTypeTests: first through the scan and
 * assessment of the Rules database, then on single definitions loaded against its schema. Check
 * gathers a probe's parse issues followed by its parameter-type issues, each as "Severity:
 * Description", so one expected list covers both.
 */
using System;
using System.Collections.Generic;
using DatabaseAssessmentTool;
using DatabaseAssessmentTool.DBDom;
using DatabaseAssessmentTool.DBDom.StoredProcedure;
using DatabaseAssessmentTool.Issues;
using DatabaseAssessmentTool.Tests;
using NUnit.Framework;

namespace UnitTests
{
    [TestFixture]
    public class ProcedureTests
    {
        /// <summary>
        /// The Rules model is scanned once, on first use, and shared by every test that loads a
        /// definition. The form is disposed as soon as its database instance is held.
        /// </summary>
        private static DBDatabaseInstance _database;

        private static DBDatabaseInstance Database
        {
            get
            {
                if (_database == null)
                {
                    DBScan form = TestSupport.Scan("Rules");
                    _database = TestSupport.Controller(form).DatabaseInstance;
                    form.Dispose();
                }
                return _database;
            }
        }

        [Test]
        public void AssessReportsEachMismatchedParameterOnItsProcedureAndKeepsParseIssues()
        {
            DBScan form = TestSupport.Scan("Rules");
            Dictionary<string, DBStoredProcedure> procedures = TestSupport.Controller(form).DatabaseInstance.StoredProcedures;
            // Parse issues exist straight after the scan, before any assessment.
            Assert.AreEqual(9, TestSupport.Controller(form).DatabaseInstance.Tables.Count);
            CollectionAssert.AreEqual(new[] { "Minor: Could not parse line 5: Unexpected FROM" }, TestSupport.IssueNames(procedures["Broken"]));
            // Assessing twice must give the same lists each time. Mismatches are not added again,
            // and Broken keeps its parse issue from the scan.
            for (int pass = 0; pass < 2; pass++)
            {
                TestSupport.Call(form, "_assess_Click", null, EventArgs.Empty);
                CollectionAssert.AreEqual(new[] {
                    "Critical: Parameter @AccountID type (nvarchar(10)) does not match associated column reference AccountID type (int)",
                    "Critical: Parameter @Points type (int) does not match associated column reference Points type (nvarchar(10))",
                    "Critical: Parameter (@Points) type does not match string literal type many" }, TestSupport.IssueNames(procedures["MismatchedTypes"]));
                CollectionAssert.IsEmpty(procedures["MatchingTypes"].Issues);
                CollectionAssert.AreEqual(new[] { "Minor: Could not parse line 5: Unexpected FROM" }, TestSupport.IssueNames(procedures["Broken"]));
            }
            form.Dispose();
        }

        private static List<string> Check(string definition)
        {
            DBStoredProcedure procedure = new DBStoredProcedure();
            procedure.Name = "Probe";
            // Loading parses the definition and resolves its tables and columns against the shared
            // Rules model.
            procedure.Load(definition, Database);
            List<string> found = TestSupport.IssueNames(procedure);
            // The test runs over a database holding only the probe, so no other procedure adds
            // issues.
            DBDatabaseInstance single = new DBDatabaseInstance();
            single.StoredProcedures.Add(procedure.Name, procedure);
            SprocParameterTypeTests test = new SprocParameterTypeTests();
            test.DatabaseInstance = single;
            test.IssueFound += delegate(IssueBase issue) { found.Add(issue.Severity + ": " + issue.Description); };
            test.RunTest();
            return found;
        }

        /// <summary>
        /// A comparison with a subquery takes the subquery column's type, while COUNT(*) raises
        /// nothing. A column missing from a resolved table is a Minor finding. An unknown column in
        /// an UPDATE target, an undeclared variable, an unterminated string or a DELETE each stop
        /// the parse.
        /// </summary>
        [TestCase("SELECT Name FROM Customer WHERE @P = (SELECT Points FROM Customer WHERE CustomerID = 1)", "@P int",
            "Critical: Parameter @P type (int) does not match associated column reference Points type (nvarchar(10))")]
        [TestCase("SELECT Name FROM Customer WHERE @P = (SELECT COUNT(*) FROM Customer)", "@P int")]
        [TestCase("DECLARE @V nvarchar(5)\nIF @P = @V RETURN", "@P int", "Critical: Parameter (@P) type does not match associated variable (@V)")]
        [TestCase("SELECT a.Owner FROM Account a JOIN Customer c ON c.CustomerID = a.Owner WHERE a.AccountID = @P", "@P int")]
        [TestCase("SELECT Owner FROM Account WHERE Missing = @P", "@P int", "Minor: Could not find column Missing")]
        [TestCase("IF @P = 5 SET NOCOUNT ON", "@P nvarchar(5)", "Critical: Parameter (@P) type does not match numeric literal type 5")]
        [TestCase("IF @P = 1 SET NOCOUNT ON", "@P bit")]
        [TestCase("IF @P IS NULL OR @P = N'x' RETURN", "@P nvarchar(5)")]
        [TestCase("UPDATE Customer SET Verified = @P, Name = @P WHERE CustomerID = 1", "@P nvarchar(50)",
            "Critical: Parameter @P type (nvarchar(50)) does not match associated column reference Verified type (nvarchar(1))")]
        [TestCase("INSERT INTO Notes (Body) VALUES (@P)\nSELECT TOP 5 Body, COUNT(*) FROM Notes GROUP BY Body ORDER BY Body DESC", "@P int")]
        [TestCase("SET @Q = 1", "@P int", "Minor: Could not parse line 3: Undeclared variable @Q")]
        [TestCase("UPDATE Customer SET Missing = @P", "@P int", "Minor: Could not parse line 3: Unknown column Missing in Customer")]
        [TestCase("SELECT 'open", "@P int", "Minor: Could not parse line 3: Unterminated string")]
        [TestCase("DELETE FROM Notes", "@P int", "Minor: Could not parse line 3: Unsupported statement starting with DELETE")]
        public void ParameterTypesAreCheckedWhereverTheParserPlacesThem(string body, string parameters, params string[] expected)
        {
            CollectionAssert.AreEqual(expected, Check("CREATE PROCEDURE dbo.Probe " + parameters + "\nAS\n" + body));
        }

        [Test]
        public void DeclarationsListTheParametersThenTheVariables()
        {
            DBStoredProcedure procedure = new DBStoredProcedure();
            procedure.Load("CREATE PROC [dbo].[Probe] (@A int = 5, @B nvarchar(max) OUTPUT) AS BEGIN DECLARE @C decimal(10, 2), @D bit; SET @C = @A * 2 END", Database);
            List<string> declarations = new List<string>();
            foreach (VariableDeclaration declaration in procedure.Declarations)
                declarations.Add(declaration + " " + declaration.Type);
            // A declaration's text gives its kind and name, and the type text drops the space in
            // decimal(10, 2). Parameters come before variables, and the BEGIN END body is one
            // compound statement.
            CollectionAssert.AreEqual(new[] { "Parameter: @A int", "Parameter: @B nvarchar(max)", "Variable: @C decimal(10,2)", "Variable: @D bit" }, declarations);
            Assert.IsTrue(((ParameterDeclaration)procedure.Declarations[1]).IsOutput);
            Assert.AreEqual("5", ((NumericLiteralValue)((ParameterDeclaration)procedure.Declarations[0]).DefaultValue).Value);
            Assert.IsInstanceOf<CompoundStatement>(procedure.Statements[0]);
        }
    }
}
