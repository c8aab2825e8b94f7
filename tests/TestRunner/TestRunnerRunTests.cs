/*
 * Runs a throwaway project end to end through TestSuiteRunner and the Unity output parser, then
 * checks reports, events, cancellation and the NUnit XML file. The constructor writes p.xml, C
 * source stubs whose function names are the expected test cases, and the scripts that the ghost
 * and simulator commands run, then loads the project through Engine. Dispose deletes the folder
 * after each test. Tests subscribe to the runner's events before calling RunSuite and read
 * per-test reports in the order crash, fail, hang, pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Runner.Core;
using Runner.Core.ProjectManagement;
using Runner.Core.Suites;
using Runner.Core.TestOutputParsers;
using SystemWrapper.IO;
using Xunit;

namespace Tests.TestRunnerGui
{
    /// <summary>
    /// Runs a project whose tests are shell scripts printing Unity output: one passes, one fails
    /// and ignores, one hangs past the 1 s timeout, one crashes before its counts.
    /// </summary>
    public class TestRunnerRunTests : IDisposable
    {
        /// <summary>
        /// Shared settings for the runs that use only the ghost platform.
        /// </summary>
        private static readonly TestExecutionSettings OnGhost = new TestExecutionSettings { RunOnGhost = true };

        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly ProjectInfo project;
        private readonly TestSuite suite;
        private readonly TestSuiteRunner runner = new TestSuiteRunner(new TestRunner(new UnityTestOutputParser()));

        public TestRunnerRunTests()
        {
            // {variant} and {test} are filled per test, so test_pass on Debug runs "sh
            // bin/Debug/test_pass.sh".
            Write("p.xml", "<Project Name='P' SourceDirectory='src' Timeout='1' GhostCommand='sh bin/{variant}/{test}.sh' SimulatorCommand='sh bin/sim/{test}'>" +
                "<Targets><Target Name='core'/></Targets><Variants><Variant>Debug</Variant></Variants><Platforms><Platform>x86</Platform></Platforms></Project>");
            Test("test_pass", "echo test_pass.c:3:test_One:PASS; echo test_pass.c:4:test_Two:PASS; echo; echo 2 Tests 0 Failures 0 Ignored; echo OK", "test_One", "test_Two");
            Test("test_fail", "echo 'test_fail.c:7:test_Bad:FAIL: Expected 1 Was 2'; echo test_fail.c:9:test_Skip:IGNORE; echo 2 Tests 1 Failures 1 Ignored; exit 1", "test_Bad", "test_Skip");
            Test("test_hang", "echo test_hang.c:3:test_Slow:PASS; sleep 10", "test_Slow", "test_Never");
            Test("test_crash", "echo Segmentation fault; exit 139", "test_Crash");
            // Only test_pass has a simulator script, and it fails test_Two, which the platform
            // test relies on.
            Write("bin/sim/test_pass", "echo test_pass.c:3:test_One:PASS; echo test_pass.c:4:test_Two:FAIL:sim only; echo 2 Tests 1 Failures 0 Ignored");
            suite = Engine.Load(Path.Combine(folder, "p.xml"), out project);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private void Write(string path, string text)
        {
            path = Path.Combine(folder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private void Test(string name, string script, params string[] cases)
        {
            // Each case becomes an empty C function on its own line, such as "void test_One(void)
            // { }". test_hang lists test_Never so that a case the script never prints can still be
            // reported.
            Write("src/core/" + name + ".c", string.Join("\n", cases.Select(c => "void " + c + "(void) { }")));
            Write("bin/Debug/" + name + ".sh", script);
        }

        [Fact]
        public void RunsTheSuiteAndTotalsIt()
        {
            var events = new List<string>();
            var log = new List<string>();
            runner.SuiteExecutionStarted += (s, e) => events.Add("started");
            runner.TestExecutionCompleted += (s, e) => events.Add(e.Test.Name + " " + e.Report.CompositeStatus + " " + e.Status);
            runner.SuiteExecutionCompleted += (s, e) => events.Add("completed");
            runner.ToolLogEvent += (s, e) => log.Add(e.ToolName + ": " + e.Data);

            TestSuiteReport report = runner.RunSuite(suite, OnGhost);

            // test_pass ends with CompositeStatus Passed. test_crash, which never prints its count
            // line, is Inconclusive, and test_hang is Timedout.
            Assert.Equal(new[] { "started", "test_crash Inconclusive Inconclusive", "test_fail Failed Failed", "test_hang Timedout Failed", "test_pass Passed Failed", "completed" }, events);
            // Of the 4 runs, 1 failed (test_fail), 1 timed out (test_hang) and 1 is inconclusive
            // (test_crash).
            Assert.Equal((4, 1, 1, 1), (report.TotalRuns, report.TotalFailed, report.TotalTimedout, report.TotalInconclusive));
            Assert.Contains("ghost: Segmentation fault", log);
            // Reports follow the event order, so index 1 is test_fail and index 2 is test_hang.
            TestCaseReport bad = report.Reports[1].GetCases(TestCaseStatus.Failed, "ghost").Single();
            Assert.Equal(("test_fail.c", 7, "test_Bad", "Expected 1 Was 2"), (bad.FileName, bad.LineNumber, bad.TestFunction, bad.Message));
            Assert.Equal(TestCaseStatus.Ignored, report.Reports[1].GetCompositeTestCaseStatus("test_Skip"));
            Assert.Equal(TestCaseStatus.Passed, report.Reports[2].GetCompositeTestCaseStatus("test_Slow"));
            // test_Slow printed PASS before the timeout, while test_Never never printed and is
            // marked Timedout.
            Assert.Equal(TestCaseStatus.Timedout, report.Reports[2].GetCompositeTestCaseStatus("test_Never"));
        }

        [Fact]
        public void EachPlatformTagsItsCasesAndTheWorstCounts()
        {
            // Filtering to test_pass.c leaves the single Debug x86 test, which then runs on both
            // platforms.
            TestSuite pass = Engine.Filter(project, suite, new FilterCriteria { Glob = "test_pass.c" });
            TestReport report = runner.RunSuite(pass, new TestExecutionSettings { RunOnGhost = true, RunOnSimulator = true }).Reports.Single();

            Assert.Equal(2, report.GetCases(TestCaseStatus.Passed, "ghost").Length);
            Assert.Equal("sim only", report.GetCases(TestCaseStatus.Failed, "simulator").Single().Message);
            // An empty platform name collects cases across platforms: 2 ghost passes plus the
            // simulator's test_One make 3. test_Two's composite status takes the worse, simulator
            // result.
            Assert.Equal(3, report.GetCases(TestCaseStatus.Passed, string.Empty).Length);
            Assert.Equal(TestCaseStatus.Failed, report.GetCompositeTestCaseStatus("test_Two"));
            Assert.Equal(CompositeTestStatus.Failed, report.CompositeStatus);
        }

        [Fact]
        public void AMissingExecutableMakesTheTestInconclusive()
        {
            var log = new List<string>();
            runner.ToolLogEvent += (s, e) => log.Add(e.Data);
            // Without "sh", the command names the file directly, and test_fail has no simulator
            // file. The suite below is built fresh from the edited project.
            project.SimulatorCommand = "bin/sim/{test}";
            TestSuite fail = Engine.Filter(project, Engine.NewProjectManager().CreateMasterSuite(project), new FilterCriteria { Glob = "test_fail.c" });

            TestSuiteReport report = runner.RunSuite(fail, new TestExecutionSettings { RunOnSimulator = true });

            Assert.Equal(1, report.TotalInconclusive);
            // The missing path is reported resolved against the project folder.
            Assert.Equal(Path.Combine(folder, "bin/sim/test_fail") + " not found.", log.Single());
        }

        [Fact]
        public void StopEndsTheRunAfterTheRunningTest()
        {
            bool stop = false;
            int completed = 0, cancelled = 0;
            // On every event this sets Cancelled to the current stop flag.
            EventHandler<SuiteStatusEventArgs> cancellable = (s, e) => e.Cancelled = stop;
            runner.SuiteExecutionStarted += cancellable;
            runner.TestExecutionStarted += cancellable;
            runner.TestExecutionCompleted += cancellable;
            // Subscribed after the cancellable handler, so the first TestExecutionStarted still
            // sees stop as false and that test runs. Its TestExecutionCompleted then sees true and
            // ends the run.
            runner.TestExecutionStarted += (s, e) => stop = true;
            runner.TestExecutionCompleted += (s, e) => completed++;
            runner.SuiteExecutionCancelled += (s, e) => cancelled++;

            // A cancelled run returns no report.
            Assert.Null(runner.RunSuite(suite, OnGhost));
            Assert.Equal((1, 1), (completed, cancelled));
        }

        [Fact]
        public void WritesTheNUnitReportOnlyWhenAsked()
        {
            TestSuiteReport report = runner.RunSuite(suite, OnGhost);
            string file = Path.Combine(folder, "results.xml");
            var generator = new XMLReportFileGenerator(new SuiteReportToXMLFormatter(new ProjectStructureGenerator()), new FileWrap());

            // Without CreateXMLReport nothing is written, even though a file name is given.
            generator.CreateXMLFile(report, new TestExecutionSettings { XMLReportFileName = file }, suite);
            Assert.False(File.Exists(file));

            generator.CreateXMLFile(report, new TestExecutionSettings { CreateXMLReport = true, XMLReportFileName = file }, suite);
            XElement results = XDocument.Load(file).Root;
            Assert.Equal("4 1 1 1", string.Join(" ", new[] { "total", "failures", "errors", "inconclusive" }.Select(a => (string)results.Attribute(a))));
            Assert.Equal("Failure", (string)results.Element("test-suite").Attribute("result"));
            XElement fixture = results.Descendants("test-suite").Single(e => (string)e.Attribute("name") == "test_fail");
            Assert.Equal("TestFixture", (string)fixture.Attribute("type"));
            XElement bad = fixture.Descendants("test-case").First();
            // A case name joins project, variant, platform, target, test and case with dots,
            // followed by the platform in parentheses.
            Assert.Equal("P.Debug.x86.core.test_fail.test_Bad (ghost)", (string)bad.Attribute("name"));
            Assert.Equal("Expected 1 Was 2", (string)bad.Element("failure").Element("message"));
        }

        [Fact]
        public void ParsesDrivePathsAndColonsInMessages()
        {
            bool complete;
            // The drive letter's colon stays in FileName and the message keeps its own colon.
            // "noise" is skipped and leading spaces are tolerated, and the count line plus the
            // final FAIL make the output complete.
            TestCaseReport[] cases = new UnityTestOutputParser().Parse(new[] { @"C:\src\test_a.c:12:test_X:FAIL: Expected 'a:b'", "noise", "  test_a.c:20:test_Y:IGNORE", "2 Tests 1 Failures 1 Ignored", "FAIL" }, out complete);

            Assert.True(complete);
            Assert.Equal((@"C:\src\test_a.c", 12, "test_X", TestCaseStatus.Failed, "Expected 'a:b'"), (cases[0].FileName, cases[0].LineNumber, cases[0].TestFunction, cases[0].Status, cases[0].Message));
            Assert.Equal(TestCaseStatus.Ignored, cases[1].Status);
        }

        [Fact]
        public void CountsThatDisagreeWithTheLinesLeaveTheOutputIncomplete()
        {
            bool complete;
            // The count line claims 2 tests, but only 1 result line comes before it.
            new UnityTestOutputParser().Parse(new[] { "test_a.c:1:test_A:PASS", "2 Tests 0 Failures 0 Ignored" }, out complete);
            Assert.False(complete);
        }
    }
}
