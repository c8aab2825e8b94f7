using System;
using System.Collections.Generic;
using System.Linq;
using Runner.Core.TestOutputParsers;

namespace Runner.Core.Suites
{
    /// <summary>
    /// Totals count tests, each once, by its composite status.
    /// </summary>
    public class TestSuiteReport
    {
        public List<TestReport> Reports { get; } = new List<TestReport>();
        public TimeSpan TimeConsumed { get; set; }
        /// <summary>
        /// This counts tests, not cases or platforms: a test run on both platforms counts once.
        /// </summary>
        public int TotalRuns { get { return Reports.Count; } }
        public int TotalFailed { get { return Count(CompositeTestStatus.Failed); } }
        /// <summary>
        /// Written as NUnit's errors count in the XML report.
        /// </summary>
        public int TotalTimedout { get { return Count(CompositeTestStatus.Timedout); } }
        public int TotalInconclusive { get { return Count(CompositeTestStatus.Inconclusive); } }

        private int Count(CompositeTestStatus status)
        {
            return Reports.Count(r => r.CompositeStatus == status);
        }
    }
}
