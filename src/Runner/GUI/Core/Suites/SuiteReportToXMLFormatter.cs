using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Runner.Core.ProjectManagement;
using Runner.Core.TestOutputParsers;

namespace Runner.Core.Suites
{
    /// <summary>
    /// Writes a run's results in NUnit 2's XML result format: test suites for the project, its
    /// variants and namespaces, a test fixture per test, a test case per case and platform.
    /// </summary>
    public class SuiteReportToXMLFormatter
    {
        /// <summary>
        /// NUnit's result for each CompositeTestStatus.
        /// </summary>
        private static readonly string[] Results = { "Inconclusive", "Success", "Ignored", "Inconclusive", "Error", "Failure" };

        private readonly ProjectStructureGenerator _generator;

        public SuiteReportToXMLFormatter(ProjectStructureGenerator generator)
        {
            _generator = generator;
        }

        public XDocument Format(TestSuiteReport report, TestSuite suite)
        {
            CompositeTestStatus status;
            // errors holds the timed-out tests. The counts are per test, not per case.
            return new XDocument(new XElement("test-results",
                new XAttribute("name", suite.Name),
                new XAttribute("total", report.TotalRuns),
                new XAttribute("failures", report.TotalFailed),
                new XAttribute("errors", report.TotalTimedout),
                new XAttribute("inconclusive", report.TotalInconclusive),
                new XAttribute("time", report.TimeConsumed.TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture)),
                Suite(_generator.Create(suite), suite.Name, report.Reports.ToDictionary(r => r.Test.NameSpace), out status)));
        }

        /// <summary>
        /// path grows from the suite name by "\" and each child's name, so at a Test node it equals
        /// the test's NameSpace.
        /// </summary>
        private static XElement Suite(ProjectStructure node, string path, Dictionary<string, TestReport> reports, out CompositeTestStatus status)
        {
            var results = new XElement("results");
            string type = node.Type == ProjectStructureType.Project ? "Project" : "Namespace";
            status = CompositeTestStatus.Unknown;
            if (node.Type == ProjectStructureType.Test)
            {
                // Every test of the suite must have a report here, or the lookup throws
                // KeyNotFoundException.
                TestReport report = reports[path];
                type = "TestFixture";
                status = report.CompositeStatus;
                results.Add(report.Cases.Select(c => Case(path, c)));
            }
            else
                foreach (ProjectStructure child in node.Children)
                {
                    CompositeTestStatus childStatus;
                    results.Add(Suite(child, path + "\\" + child.Name, reports, out childStatus));
                    // A suite's result is its worst child's. An empty suite stays Unknown, which
                    // is written as Inconclusive.
                    if (childStatus > status)
                        status = childStatus;
                }
            // Results is indexed by CompositeTestStatus: Timedout is written as Error and Unknown
            // as Inconclusive.
            return new XElement("test-suite", new XAttribute("type", type), new XAttribute("name", node.Name), new XAttribute("result", Results[(int)status]), results);
        }

        private static XElement Case(string path, TestCaseReport report)
        {
            // E.g. "Proj.debug.arm.tgt.test_a.test_Foo (ghost)". The tag keeps one case's
            // platforms apart, and the status maps to CompositeTestStatus by name.
            var element = new XElement("test-case",
                new XAttribute("name", path.Replace('\\', '.') + "." + report.TestFunction + " (" + report.Tag + ")"),
                new XAttribute("result", Results[(int)Enum.Parse<CompositeTestStatus>(report.Status.ToString())]));
            // Ignored cases get a reason. Other cases that did not pass get a failure whose stack
            // trace is file:line.
            if (report.Status == TestCaseStatus.Ignored)
                element.Add(new XElement("reason", new XElement("message", report.Message)));
            else if (report.Status != TestCaseStatus.Passed)
                element.Add(new XElement("failure", new XElement("message", report.Message), new XElement("stack-trace", report.FileName + ":" + report.LineNumber)));
            return element;
        }
    }
}
