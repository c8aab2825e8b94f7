/*
 * Acts as the facade the GUI talks to: it loads a project and builds its master suite and tree
 * structure, filters suites, and runs a suite on a BackgroundWorker, writing the XML report when
 * the run ends. Its suite and tool events are not stored here but forwarded to the
 * TestSuiteRunner, so handlers attach to the runner directly. Stopping works through a flag that
 * this class's own handler copies into the runner's cancellable events, and the selected scope is
 * a property that announces its changes.
 */
namespace Runner.GUI
{
    using System;
    using System.Collections.Generic;
    using Runner.Core;
    using Runner.Core.ProjectManagement;
    using Runner.Core.PlatformRunners;
    using Runner.Core.Suites;
    using SystemWrapper.IO;
    using SystemWrapper.XML.Serialization;
    using DalrotroCore.TestFixtures;
    using System.ComponentModel;
    using DalrotroCore;
    /// <summary>
    /// Carries only the message of the exception that ended a background run.
    /// </summary>
    public class SuiteExceptionEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }

        public SuiteExceptionEventArgs(string message)
        {
            ErrorMessage = message;
        }
    }
    public class CoreServices : ICoreServices
    {
        private string _selectedScope;
        private TestSuite _suite;
        /// <summary>
        /// These are set by RunAsync and read both by the worker and by the completion handler,
        /// which needs them for the report.
        /// </summary>
        private TestExecutionSettings _settings;

        public ProjectInfo LoadedProject { get; set; }
        public TestSuite MasterSuite { get; set; }
        public ProjectStructure LoadedProjectStructure { get; private set; }
        /// <summary>
        /// Adding a handler here subscribes it on the runner itself, so the runner's Raise invokes
        /// it on the thread whose SynchronizationContext the runner captured when this class's
        /// constructor built it.
        /// </summary>
        public event EventHandler<ToolLogEventArgs> ToolLoadedEvent
        {
            add { this._TestSuiteRunner.ToolLoadedEvent += value; }
            remove { this._TestSuiteRunner.ToolLoadedEvent -= value; }
        }
        public event EventHandler<ToolLogEventArgs> ToolUnloadedEvent
        {
            add { this._TestSuiteRunner.ToolUnloadedEvent += value; }
            remove { this._TestSuiteRunner.ToolUnloadedEvent -= value; }
        }
        public event EventHandler<ToolLogEventArgs> ToolTestFilePreRunEvent
        {
            add { this._TestSuiteRunner.ToolTestFilePreRunEvent += value; }
            remove { this._TestSuiteRunner.ToolTestFilePreRunEvent -= value; }
        }
        public event EventHandler<ToolLogEventArgs> ToolTestFilePostRunEvent
        {
            add { this._TestSuiteRunner.ToolTestFilePostRunEvent += value; }
            remove { this._TestSuiteRunner.ToolTestFilePostRunEvent -= value; }
        }
        public event EventHandler<ToolLogEventArgs> ToolLogEvent
        {
            add { this._TestSuiteRunner.ToolLogEvent += value; }
            remove { this._TestSuiteRunner.ToolLogEvent -= value; }
        }
        public event EventHandler<SuiteStatusEventArgs> SuiteExecutionStartedEvent
        {
            add { this._TestSuiteRunner.SuiteExecutionStarted += value; }
            remove { this._TestSuiteRunner.SuiteExecutionStarted -= value; }
        }
        public event EventHandler<SuiteStatusEventArgs> SuiteExecutionCompletedEvent
        {
            add { this._TestSuiteRunner.SuiteExecutionCompleted += value; }
            remove { this._TestSuiteRunner.SuiteExecutionCompleted -= value; }
        }
        public event EventHandler<SuiteStatusEventArgs> SuiteExecutionCancelledEvent
        {
            add { this._TestSuiteRunner.SuiteExecutionCancelled += value; }
            remove { this._TestSuiteRunner.SuiteExecutionCancelled -= value; }
        }
        public event EventHandler<SuiteStatusEventArgs> TestExecutionStartedEvent
        {
            add { this._TestSuiteRunner.TestExecutionStarted += value; }
            remove { this._TestSuiteRunner.TestExecutionStarted -= value; }
        }
        public event EventHandler<SuiteStatusEventArgs> TestExecutionCompletedEvent
        {
            add { this._TestSuiteRunner.TestExecutionCompleted += value; }
            remove { this._TestSuiteRunner.TestExecutionCompleted -= value; }
        }

        public event EventHandler<SuiteExceptionEventArgs> SuiteExceptionEvent;
        public event EventHandler<EventArgs> ProjectLoadedEvent;
        public event EventHandler<EventArgs> SelectedScopeChangedEvent;
        
        protected TestSuiteRunner _TestSuiteRunner { get; set; }
        protected ProjectManager _ProjectManager { get; set; }

        public CoreServices()
        {
            try
            {
                // The serializer is told about TargetInfo as an extra type so that project files
                // holding targets can be read.
                XmlSerializerWrapper xs = new XmlSerializerWrapper();
                xs.NewXMLSerializer(typeof(ProjectInfo), new Type[] { typeof(TargetInfo) });

                RunnerStore runnerStore = new RunnerStore(new ProcessSpawner(), new FileWrap());

                _ProjectManager = new ProjectManager(new FileWrap(),
                                                     xs, runnerStore, new FileDiscovery(new SystemWrapper.IO.DirectoryWrap()));
                
                _TestSuiteRunner = new TestSuiteRunner(new TestRunner(new Core.TestOutputParsers.UnityTestOutputParser()));
                // This is hooked before any outside handler can subscribe, so on each of the three
                // cancellable events it runs first and sets Cancelled from the stop flag.
                _TestSuiteRunner.SuiteExecutionStarted += new EventHandler<SuiteStatusEventArgs>(OnSuiteRunnerCancellableEvents);
                _TestSuiteRunner.TestExecutionStarted += new EventHandler<SuiteStatusEventArgs>(OnSuiteRunnerCancellableEvents);
                _TestSuiteRunner.TestExecutionCompleted += new EventHandler<SuiteStatusEventArgs>(OnSuiteRunnerCancellableEvents);
                LoadedProject = new ProjectInfo();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each step feeds the next: the read project gives the master suite, which gives the
        /// structure. The loaded event is raised last, so its handlers see every property set. If
        /// Read throws, nothing is changed.
        /// </summary>
        public void LoadProject(string projectFile)
        {
            LoadedProject = _ProjectManager.Read( projectFile );
            MasterSuite = _ProjectManager.CreateMasterSuite(LoadedProject);
            LoadedProjectStructure = new ProjectStructureGenerator().Create(MasterSuite);
            LoadedProjectFile = projectFile;
            OnProjectLoadedEvent(new EventArgs());
        }
        public void OnProjectLoadedEvent( EventArgs args )
        {
            if (ProjectLoadedEvent != null)
                ProjectLoadedEvent(this, args);
        }
        /// <summary>
        /// The loaded project supplies the names of targets, variants and platforms that the
        /// criteria are checked against; an unknown name makes FilterTests throw.
        /// </summary>
        public TestSuite FilterSuite(TestSuite masterSuite, FilterCriteria criteria)
        {
            Runner.Core.TestFinder finder = new Runner.Core.TestFinder(new SystemWrapper.IO.FileWrap(), new DalrotroCore.FileGlobber());
            return finder.FilterTests(LoadedProject, masterSuite, criteria);
        }
        /// <summary>
        /// Clears the stop flag left by any earlier run, then starts a fresh worker.
        /// RunWorkerCompleted comes back on the synchronization context that is current when
        /// RunWorkerAsync is called.
        /// </summary>
        public void RunAsync(TestSuite suite, TestExecutionSettings settings)
        {
            _RunCancelled = false;
            _suite = suite;
            _settings = settings;

            BackgroundWorker bkgWorker = new BackgroundWorker();
            bkgWorker.DoWork += new DoWorkEventHandler(RunSuiteAsync);
            bkgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SuiteExecutionOver);
            bkgWorker.RunWorkerAsync();
        }
        private void RunSuiteAsync(object sender, DoWorkEventArgs e)
        {
            // A cancelled run yields a null result, which the completion handler treats as no
            // report.
            e.Result = this._TestSuiteRunner.RunSuite( _suite, _settings );
        }
        private void SuiteExecutionOver(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown by RunSuite arrives here as e.Error and is turned into a
            // SuiteExceptionEvent carrying only its message; no report is written then.
            if (e.Error != null)
                OnSuiteExceptionEvent(new SuiteExceptionEventArgs( e.Error.Message) );
            else
            {
                // Write report.
                if (e.Result != null)
                {
                    // Whether a file is written at all is left to the generator, which checks this
                    // run's settings.
                    XMLReportFileGenerator gen = new XMLReportFileGenerator( new SuiteReportToXMLFormatter( new ProjectStructureGenerator() ),
                        new FileWrap() );
                    gen.CreateXMLFile((TestSuiteReport)e.Result, _settings, _suite);
                }
            }
        }
        protected void OnSuiteExceptionEvent(SuiteExceptionEventArgs args)
        {
            if (SuiteExceptionEvent != null)
                SuiteExceptionEvent(this, args);
        }
        protected bool _RunCancelled { get; set; }
        /// <summary>
        /// A stop request takes effect only at the next suite-started, test-started or
        /// test-completed event; a test that is already running goes on to its end.
        /// </summary>
        protected void OnSuiteRunnerCancellableEvents(object sender, SuiteStatusEventArgs args)
        {
            args.Cancelled = _RunCancelled;
        }
        /// <summary>
        /// This only sets the flag; at the next checkpoint the run raises the cancelled event and
        /// returns null.
        /// </summary>
        public void StopAsyncRun()
        {
            _RunCancelled = true;
        }

        public string WorkingDirectory
        {
            // This is the process's current directory, read on each access.
            get { return Environment.CurrentDirectory; }
        }

        public string LoadedProjectFile { get; private set; }

        public string SelectedScope
        {
            get
            {
                return _selectedScope;
            }
            set
            {
                // The event fires only on a real change; setting the same value again raises
                // nothing.
                if (_selectedScope != value)
                {
                    _selectedScope = value;

                    EventArgs args = new EventArgs();
                    // An empty or null scope is signalled by passing null instead of event
                    // arguments.
                    if (String.IsNullOrEmpty(value))
                        args = null;
                    OnSelectedScopeChangedEvent(args);
                }
            }
        }

        protected void OnSelectedScopeChangedEvent(EventArgs args)
        {
            if (SelectedScopeChangedEvent != null)
                SelectedScopeChangedEvent(this, args);
        }
    }
}
