using System.Collections.Generic;
using System.Linq;
using DalrotroCore.TestFixtures;
using Runner.Core.TestOutputParsers;

namespace Runner.Core.Suites
{
    /// <summary>
    /// One test's results on every platform it ran on.
    /// </summary>
    public class TestReport
    {
        public TestFixture Test { get; set; }
        public List<TestCaseReport> Cases { get; } = new List<TestCaseReport>();
        public CompositeTestStatus CompositeStatus { get; set; }

        /// <summary>
        /// The cases with the status on the tagged platform, or on any for an empty tag.
        /// </summary>
        public TestCaseReport[] GetCases(TestCaseStatus status, string tag)
        {
            return Cases.Where(c => c.Status == status && (string.IsNullOrEmpty(tag) || c.Tag == tag)).ToArray();
        }

        /// <summary>
        /// The case's worst status on any platform; Unknown when it did not report.
        /// </summary>
        public TestCaseStatus GetCompositeTestCaseStatus(string caseName)
        {
            return Cases.Where(c => c.TestFunction == caseName).Select(c => c.Status).DefaultIfEmpty(TestCaseStatus.Unknown).Max();
        }
    }
}
