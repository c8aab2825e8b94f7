/*
 * Declares what the GUI needs from the runner core: loading a project file, then reading the
 * loaded project, its master suite and working directory, and getting or setting the selected
 * scope. It can narrow a suite by filter criteria and start or stop an asynchronous run. Progress,
 * tool activity and failures come back through events, not return values, so views subscribe to
 * them rather than poll.
 */
using System;
using DalrotroCore.TestFixtures;
using Runner.Core;
using Runner.Core.PlatformRunners;
using Runner.Core.ProjectManagement;
using Runner.Core.Suites;

namespace Runner.GUI
{
    public interface ICoreServices
    {
        ProjectInfo LoadedProject { get; set; }
        TestSuite MasterSuite { get; set; }
        ProjectStructure LoadedProjectStructure { get; }
        string WorkingDirectory { get; }
        string LoadedProjectFile { get; }
        string SelectedScope { get; set; }
        event EventHandler<EventArgs> ProjectLoadedEvent;
        event EventHandler<EventArgs> SelectedScopeChangedEvent;
        event EventHandler<SuiteExceptionEventArgs> SuiteExceptionEvent;
        event EventHandler<SuiteStatusEventArgs> SuiteExecutionStartedEvent;
        event EventHandler<SuiteStatusEventArgs> SuiteExecutionCompletedEvent;
        event EventHandler<SuiteStatusEventArgs> SuiteExecutionCancelledEvent;
        event EventHandler<SuiteStatusEventArgs> TestExecutionStartedEvent;
        event EventHandler<SuiteStatusEventArgs> TestExecutionCompletedEvent;
        event EventHandler<ToolLogEventArgs> ToolLoadedEvent;
        event EventHandler<ToolLogEventArgs> ToolUnloadedEvent;
        event EventHandler<ToolLogEventArgs> ToolTestFilePreRunEvent;
        event EventHandler<ToolLogEventArgs> ToolTestFilePostRunEvent;
        event EventHandler<ToolLogEventArgs> ToolLogEvent;
        void LoadProject(string projectFile);
        TestSuite FilterSuite(TestSuite masterSuite, FilterCriteria criteria);
        /// <summary>
        /// The method returns void, so callers learn of start, completion, cancellation or
        /// exceptions only from the suite events.
        /// </summary>
        void RunAsync(TestSuite suite, TestExecutionSettings settings);
        void StopAsyncRun();
    }
}
