using System;
using System.Collections.Generic;
using System.Linq;
using DalrotroCore.TestFixtures;
using Runner.Core.PlatformRunners;
using Runner.Core.TestOutputParsers;

namespace Runner.Core.Suites
{
    public class TestRunner
    {
        private readonly UnityTestOutputParser _parser;

        public TestRunner(UnityTestOutputParser parser)
        {
            _parser = parser;
        }

        /// <summary>
        /// Runs the test on the platform, logs its output and adds its cases, tagged with the
        /// platform, to the report. A timed-out test's cases that did not report are timed out; an
        /// output without its closing counts makes the test inconclusive. The report's status is
        /// raised to the worst seen.
        /// </summary>
        public void Run(TestFixture test, string platform, RunnerStore runners, TestReport report, Action<string> log)
        {
            var output = new List<string>();
            bool finished = runners.Run(platform, test, output);
            output.ForEach(log);
            bool complete;
            List<TestCaseReport> cases = _parser.Parse(output, out complete).ToList();
            if (!finished)
                cases.AddRange(test.Cases.Where(name => !cases.Exists(c => c.TestFunction == name)).ToList()
                    .Select(name => new TestCaseReport { FileName = test.TestFullName, TestFunction = name, Status = TestCaseStatus.Timedout, Message = "Timed out." }));
            cases.ForEach(c => c.Tag = platform);
            report.Cases.AddRange(cases);
            CompositeTestStatus status = !finished ? CompositeTestStatus.Timedout : complete ? CompositeTestStatus.Passed : CompositeTestStatus.Inconclusive;
            report.CompositeStatus = cases.Select(c => Enum.Parse<CompositeTestStatus>(c.Status.ToString()))
                .Append(status).Append(report.CompositeStatus).Max();
        }
    }
}
