/*
 * Runs a suite test by test on each chosen platform and reports progress only through events. Each
 * event is raised synchronously, so a handler's answer is known before the run goes on. A cancel
 * comes back through the Cancelled flag of SuiteStatusEventArgs, which is checked after the
 * suite-started, test-started and test-completed events. Tool loaded and unloaded events bracket
 * the test loop. One TestReport per test collects the results of all platforms before it joins the
 * suite report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DalrotroCore.TestFixtures;
using Runner.Core.PlatformRunners;

namespace Runner.Core.Suites
{
    public class TestSuiteRunner
    {
        private readonly TestRunner _testRunner;
        /// <summary>
        /// The creator's thread (the GUI's), where the events are raised while a run goes on in the
        /// background.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public event EventHandler<SuiteStatusEventArgs> SuiteExecutionStarted;
        public event EventHandler<SuiteStatusEventArgs> SuiteExecutionCompleted;
        public event EventHandler<SuiteStatusEventArgs> SuiteExecutionCancelled;
        public event EventHandler<SuiteStatusEventArgs> TestExecutionStarted;
        public event EventHandler<SuiteStatusEventArgs> TestExecutionCompleted;
        public event EventHandler<ToolLogEventArgs> ToolLoadedEvent;
        public event EventHandler<ToolLogEventArgs> ToolUnloadedEvent;
        public event EventHandler<ToolLogEventArgs> ToolTestFilePreRunEvent;
        public event EventHandler<ToolLogEventArgs> ToolTestFilePostRunEvent;
        public event EventHandler<ToolLogEventArgs> ToolLogEvent;

        public TestSuiteRunner(TestRunner testRunner)
        {
            _testRunner = testRunner;
        }

        /// <summary>
        /// Runs each test on the chosen platforms. A handler of the suite-started, test-started or
        /// test-completed event may cancel: the run then stops there and returns null.
        /// </summary>
        public TestSuiteReport RunSuite(TestSuite suite, TestExecutionSettings settings)
        {
            Stopwatch watch = Stopwatch.StartNew();
            var report = new TestSuiteReport();
            SuiteStatus status = SuiteStatus.Unknown;
            // Ghost comes before simulator, which sets the order of every per-platform event and
            // run; with neither chosen, tests still pass through the loop and empty reports are
            // added.
            var platforms = new List<string>();
            if (settings.RunOnGhost)
                platforms.Add(RunnerStore.Ghost);
            if (settings.RunOnSimulator)
                platforms.Add(RunnerStore.Simulator);

            // This is raised before the try block, so a cancel here returns without any tool
            // loaded or unloaded events.
            if (Raise(SuiteExecutionStarted, new SuiteStatusEventArgs { SuiteReport = report, Status = status }))
                return Cancel(report, status);
            foreach (string platform in platforms)
                Raise(ToolLoadedEvent, new ToolLogEventArgs(platform, "Loaded: " + suite.Runners.GetCommand(platform)));
            try
            {
                foreach (TestFixture test in suite.Tests)
                {
                    if (Raise(TestExecutionStarted, new SuiteStatusEventArgs { Test = test, SuiteReport = report, Status = status }))
                        return Cancel(report, status);
                    // There is one report per test, and every platform's run writes into this same
                    // object.
                    var testReport = new TestReport { Test = test };
                    foreach (string platform in platforms)
                    {
                        Raise(ToolTestFilePreRunEvent, new ToolLogEventArgs(platform, "Running " + test.TestFullName));
                        // Each output line of the tool is passed on as a ToolLogEvent for that
                        // platform, waiting on the creator's thread like every other event.
                        _testRunner.Run(test, platform, suite.Runners, testReport, line => Raise(ToolLogEvent, new ToolLogEventArgs(platform, line)));
                        Raise(ToolTestFilePostRunEvent, new ToolLogEventArgs(platform, "Finished " + test.TestFullName));
                    }
                    report.Reports.Add(testReport);
                    // The suite status only rises: it keeps the larger numeric value of itself and
                    // the test's composite status, so a later test never lowers what an earlier
                    // one raised.
                    status = (SuiteStatus)Math.Max((int)status, (int)testReport.CompositeStatus);
                    if (Raise(TestExecutionCompleted, new SuiteStatusEventArgs { Test = test, Report = testReport, SuiteReport = report, Status = status }))
                        return Cancel(report, status);
                }
            }
            finally
            {
                // This runs on a normal end, on an exception from a test run and after a cancel
                // inside the loop, where the cancelled event has already been raised.
                foreach (string platform in platforms)
                    Raise(ToolUnloadedEvent, new ToolLogEventArgs(platform, "Unloaded"));
            }
            // Timing and the completed event are reached only when no handler cancelled.
            report.TimeConsumed = watch.Elapsed;
            Raise(SuiteExecutionCompleted, new SuiteStatusEventArgs { SuiteReport = report, Status = status });
            return report;
        }

        private TestSuiteReport Cancel(TestSuiteReport report, SuiteStatus status)
        {
            Raise(SuiteExecutionCancelled, new SuiteStatusEventArgs { SuiteReport = report, Status = status });
            // Null is how callers tell a cancelled run from a finished one.
            return null;
        }

        /// <summary>
        /// Raises the event on the creator's thread and waits for it; tells whether a handler
        /// cancelled.
        /// </summary>
        private bool Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                if (_context == null)
                    handler(this, args);
                else
                    _context.Send(_ => handler(this, args), null);
            }
            // This is read after all handlers ran; only SuiteStatusEventArgs can carry a cancel,
            // so tool log events always return false.
            var status = args as SuiteStatusEventArgs;
            return status != null && status.Cancelled;
        }
    }
}
