using System;
using DalrotroCore.TestFixtures;

namespace Runner.Core.Suites
{
    public class SuiteStatusEventArgs : EventArgs
    {
        /// <summary>
        /// A handler sets it to stop the run.
        /// </summary>
        public bool Cancelled { get; set; }
        public TestFixture Test { get; set; }
        public TestReport Report { get; set; }
        public TestSuiteReport SuiteReport { get; set; }
        public SuiteStatus Status { get; set; }
    }
}
