/*
 * Connects the runner window to the core test services. It holds the run options, the target,
 * variant, platform and glob filters, and the progress figures, and raises PropertyChanged for
 * each so bindings refresh. Assigning CoreServiceDep hooks this object's handlers onto the core's
 * suite, test, project and scope events. Assigning BootServicesDep routes command-line switches
 * into the same setters and run methods. Run and RunAll start an asynchronous core run, and the
 * core's events then drive IsRunning, CurrentTestCount, Summary and ExceptionMessage.
 * CoreServiceDep must be set before CanRun, Run, RunAll, Stop, the project lists or a
 * scope-clearing selection setter is used, because they dereference it directly.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;
using Runner.Core;
using Runner.Core.Suites;

namespace Runner.GUI.ViewModels
{
    ///<summary>
    ///The View Model for Running the Test Suites.
    ///</summary>
    public class RunnerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only through CoreServiceDep, whose setter also subscribes the handlers of this class
        /// to the service's events.
        /// </summary>
        private ICoreServices       _core;
        /// <summary>
        /// While true, the four selection setters change their value without clearing the core's
        /// SelectedScope; callers set it, assign, then set it back to false.
        /// </summary>
        private bool                _dont_delete_scope;
        private IBootServices       _bootServices;
        private bool                _runOnGhost;
        private bool                _runOnSimulator;
        private bool                _generateXMLReport;
        /// <summary>
        /// Starts as results.xml from the constructor; the xml_report switch replaces it with the
        /// switch value.
        /// </summary>
        private string              _XMLReportFilename;
        protected string            _summary;
        protected int               _totalTestsCount;
        protected string            _currentTestNamespace;
        protected string            _exceptionMessage;
        protected string            _currentTestName;
        protected SuiteStatus       _currentSuiteStatus;
        protected int               _currentTestCount;
        private bool                _isRunning;



        /********************************** Events **********************************/
        #region PropertyChanged
        ///<summary>
        ///PropertyChanged Notifier.
        ///</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        /****************************************************************************/




        /************************** Service Declarations ****************************/
        #region ServiceDeclaration
        ///<summary>
        ///Core Services dependency.
        ///</summary>
        public ICoreServices CoreServiceDep
        {
            get
            {
                return _core;
            }

            set
            {
                _core = value;
                // A null value is stored but subscribes nothing, so no run or project events reach
                // this view model until a real service is assigned.
                if (_core != null)
                {
                    _core.SuiteExecutionCompletedEvent  += OnSuiteExecutionCompletedEventHandler;
                    _core.SuiteExecutionCancelledEvent  += OnSuiteExecutionCancelledEventHandler;
                    _core.TestExecutionStartedEvent     += OnTestExecutionStartedEventHandler;
                    _core.TestExecutionCompletedEvent   += OnTestExecutionCompletedEventHandler;
                    _core.ProjectLoadedEvent            += OnProjectLoadedEventHandler;
                    _core.SuiteExceptionEvent           += OnSuiteExceptionEventHandler;
                    // When the core's scope changes, the explicit filters are emptied so that Run
                    // falls back to that scope, which it uses only when target, variant and
                    // platform are all empty.
                    _core.SelectedScopeChangedEvent     += (object o, EventArgs e) => 
                        {
                            // A null EventArgs leaves the filters as they are.
                            if (e != null)
                            {
                                // The flag stops the four setters below from writing an empty
                                // SelectedScope back to the core, which would discard the scope
                                // that raised this event.
                                _dont_delete_scope = true;
                                SelectedTarget     = string.Empty;
                                SelectedVariant    = string.Empty;
                                SelectedPlatform   = string.Empty;
                                FilterGlob         = string.Empty;
                                _dont_delete_scope = false;
                            }
                        };
                }
            }
        }
        
        
        ///<summary>
        ///BootServices dependency.
        ///</summary>
        public IBootServices BootServicesDep
        {
            get
            {
                return _bootServices;
            }

            set
            {
                _bootServices = value;
                if (_bootServices != null)
                {
                    // Switches arrive one per event, and each is handled by
                    // OnBootServicesEventHandler in the order the boot service raises them.
                    _bootServices.RunBootServiceEvent += OnBootServicesEventHandler; 
                }
            }
        }
        #endregion
        /****************************************************************************/




        /******************************* Properties *********************************/
        #region Properties
        ///<summary>
        ///Check if the tests need to be run on ghost.
        ///</summary>
        public bool RunOnGhost
        {
            get
            {
                return _runOnGhost;
            }
            set
            {
                _runOnGhost = value;
                OnPropertyChangedEvent("RunOnGhost");
                // CanRun is computed from this flag, so bound controls are told to read it again
                // as well.
                OnPropertyChangedEvent("CanRun");
            }
        }


        ///<summary>
        ///Check if the tests need to be run on simulator.
        ///</summary>
        public bool RunOnSimulator
        {
            get
            {
                return _runOnSimulator;
            }
            set
            {
                _runOnSimulator = value;
                OnPropertyChangedEvent("RunOnSimulator");
                // Same reason as RunOnGhost: CanRun also depends on this option.
                OnPropertyChangedEvent("CanRun");
            }
        }


        ///<summary>
        ///Check if the XML needs to be generated from the test results.
        ///</summary>
        public bool GenerateXMLReport
        {
            get
            {
                return _generateXMLReport;
            }
            set
            {
                _generateXMLReport = value;
                OnPropertyChangedEvent("GenerateXMLReport");
            }
        }


        ///<summary>
        ///If GenerateXMLReport is true, specify the filename of the result XML file.
        ///</summary>
        public string XMLReportFilename
        {
            get
            {
                return _XMLReportFilename;
            }
            set
            {
                _XMLReportFilename = value;
                OnPropertyChangedEvent("XMLReportFilename");
            }
        }


        ///<summary>
        ///Can Tests be run.
        ///</summary>
        public bool CanRun
        {
            get
            {
                // Result: false until the core has a master suite with a Tests collection, then
                // true when at least one of the ghost and simulator options is on. For example, a
                // loaded suite with both options off gives false.
                if (_core.MasterSuite == null)
                    return false;

                if (_core.MasterSuite.Tests == null)
                    return false;

                return RunOnGhost || RunOnSimulator;
            }
        }


        ///<summary>
        ///Run Summary.
        ///</summary>
        public string Summary
        {
            get
            {
                return _summary;
            }
            set
            {
                _summary = value;
                OnPropertyChangedEvent("Summary");
            }
        }


        ///<summary>
        ///Total Tests count.
        ///</summary>
        public int TotalTestsCount
        {
            get
            {
                return _totalTestsCount;
            }
            set
            {
                _totalTestsCount = value;
                OnPropertyChangedEvent("TotalTestsCount");
            }
        }


        ///<summary>
        ///Current Test Namespace.
        ///</summary>
        public string CurrentTestNamespace
        {
            get
            {
                return _currentTestNamespace;
            }
            set
            {
                _currentTestNamespace = value;
                OnPropertyChangedEvent("CurrentTestNamespace");
            }
        }


        ///<summary>
        ///Exception Messages.
        ///</summary>
        public string ExceptionMessage
        {
            get
            {
                return _exceptionMessage;
            }
            set
            {
                _exceptionMessage = value;
                OnPropertyChangedEvent("ExceptionMessage");
            }
        }

        ///<summary>
        ///Current Test Name.
        ///</summary>
        public string CurrentTestName
        {
            get
            {
                return _currentTestName;
            }
            set
            {
                _currentTestName = value;
                OnPropertyChangedEvent("CurrentTestName");
            }
        }


        ///<summary>
        ///Current Suite Status.
        ///</summary>
        public SuiteStatus CurrentSuiteStatus
        {
            get
            {
                return _currentSuiteStatus;
            }
            set
            {
                _currentSuiteStatus = value;
                OnPropertyChangedEvent("CurrentSuiteStatus");
            }
        }


        ///<summary>
        ///Current Test Count.
        ///</summary>
        public int CurrentTestCount
        {
            get
            {
                return _currentTestCount;
            }
            set
            {
                _currentTestCount = value;
                OnPropertyChangedEvent("CurrentTestCount");
            }
        }


        ///<summary>
        ///is running.
        ///</summary>
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                // Notifies only on an actual change, so repeated sets from the run methods and the
                // handlers raise no extra events.
                if (_isRunning != value)
                {
                    _isRunning = value;
                    OnPropertyChangedEvent("IsRunning");
                }
            }
        }

        
        ///<summary>
        ///Filter Glob.
        ///</summary>
        public string FilterGlob
        {
            get
            {
                return _glob;
            }
            set
            {
                // Only a changed value clears the core's SelectedScope, so reassigning the current
                // glob keeps the scope; null and empty count as different values in this
                // comparison.
                if( _glob != value )
                {
                    _glob = value;
                    OnPropertyChangedEvent("FilterGlob");
                    // Outside the scope-changed handler and the boot switches, editing the glob
                    // empties the core's SelectedScope.
                    if (!_dont_delete_scope)
                        CoreServiceDep.SelectedScope = string.Empty;
                }
            }
        }

        
        /// <summary>
        /// Starts empty rather than null, so assigning an empty string at first counts as no
        /// change.
        /// </summary>
        private string _glob = string.Empty;



        ///<summary>
        ///Selected Target.
        ///</summary>
        public string SelectedTarget
        {
            get
            {
                return _selected_target;
            }
            set
            {
                // Same rule as FilterGlob: a changed target clears the core's SelectedScope unless
                // _dont_delete_scope is set.
                if( _selected_target != value )
                {
                    _selected_target = value;
                    OnPropertyChangedEvent("SelectedTarget");
                    if (!_dont_delete_scope)
                        CoreServiceDep.SelectedScope = string.Empty;
                }
            }
        }

        
        private string _selected_target = string.Empty;


        
        ///<summary>
        ///Selected Variant.
        ///</summary>
        public string SelectedVariant
        {
            get
            {
                return _selected_variant;
            }
            set
            {
                // Same change check and scope clearing as SelectedTarget.
                if( _selected_variant != value )
                {
                    _selected_variant = value;
                    OnPropertyChangedEvent("SelectedVariant");
                    if (!_dont_delete_scope)
                        CoreServiceDep.SelectedScope = string.Empty;
                }
            }
        }

        
        private string _selected_variant    = string.Empty;

        
        ///<summary>
        ///Selected Platform.
        ///</summary>
        public string SelectedPlatform
        {
            get
            {
                return _selected_platform;
            }
            set
            {
                // Same change check and scope clearing as SelectedTarget.
                if( _selected_platform != value )
                {
                    _selected_platform = value;
                    OnPropertyChangedEvent("SelectedPlatform");
                    if (!_dont_delete_scope)
                        CoreServiceDep.SelectedScope = string.Empty;
                }
            }
        }

        
        private string _selected_platform   = string.Empty;


        
        ///<summary>
        ///Project Targets.
        ///</summary>
        public string[] ProjectTargets
        {
            get 
            { 
                // Read live from the core's LoadedProject on every get, which must be non-null;
                // the view re-reads it when OnProjectLoadedEventHandler raises a change for this
                // property.
                return (from target in CoreServiceDep.LoadedProject.Targets select target.Name).ToArray();
            }
        }


        
        ///<summary>
        ///Project Variants.
        ///</summary>
        public string[] ProjectVariants
        {
            get 
            { 
                // Like ProjectTargets, read from the loaded project on each get and refreshed in
                // the view when a project loads.
                return CoreServiceDep.LoadedProject.Variants;
            }
        }


        
        ///<summary>
        ///Project Platforms.
        ///</summary>
        public string[] ProjectPlatforms
        {
            get 
            { 
                return CoreServiceDep.LoadedProject.Platforms;
            }
        }
        #endregion
        /****************************************************************************/





        /******************************* Constructors *******************************/
        #region Constructors
        ///<summary>
        ///Constructor.
        ///</summary>
        public RunnerViewModel()
        {
            // Each setter raises PropertyChanged, but nothing can have subscribed yet, so these
            // lines only set the starting values.
            CurrentTestName          = string.Empty;
            CurrentTestNamespace     = string.Empty;
            Summary                  = string.Empty;
            // TotalTestsCount holds int.MaxValue until Run or RunAll sets it to the suite's test
            // count, and a project load puts it back.
            TotalTestsCount          = int.MaxValue;
            // The ghost option is on by default, so CanRun becomes true as soon as a suite with
            // tests is loaded.
            RunOnGhost               = true;
            GenerateXMLReport        = false;
            XMLReportFilename        = "results.xml";
            _dont_delete_scope       = false;
        }
        #endregion
        /****************************************************************************/




        /**************************** Interface Functions ***************************/
        #region InterfaceFunctions
        ///<summary>
        ///Runs the test cases in the core master suite.
        ///</summary>
        public void Run()
        {
            // Clears the previous run's summary, count and error, and marks the run as started,
            // before any core call is made.
            Summary             = string.Empty;
            CurrentTestCount    = 0;
            IsRunning           = true;
            ExceptionMessage    = string.Empty;

            var criteria = new FilterCriteria();
            // The core's SelectedScope is used only when no target, variant or platform is chosen.
            // Choosing any one of them switches to all three explicit names, empty ones included:
            // target T with the others empty sends TargetName T, VariantName empty and
            // PlatformName empty.
            if( string.IsNullOrEmpty(SelectedTarget) && 
                string.IsNullOrEmpty(SelectedVariant) && 
                string.IsNullOrEmpty(SelectedPlatform) )
            {
                criteria.FullyResolvedScope = _core.SelectedScope;
            }
            else
            {
                criteria.TargetName         = SelectedTarget;
                criteria.VariantName        = SelectedVariant;
                criteria.PlatformName       = SelectedPlatform;
            }
            
            // A null or whitespace-only scope is turned into the empty string; for example, a
            // scope of two spaces becomes empty before filtering.
            if( string.IsNullOrEmpty(criteria.FullyResolvedScope) || 
                string.IsNullOrWhiteSpace(criteria.FullyResolvedScope) )
            {
                criteria.FullyResolvedScope = string.Empty;
            }
            
            // The glob applies in both branches above.
            criteria.Glob       = FilterGlob;

            TestSuite suite    = _core.FilterSuite(_core.MasterSuite, criteria);
            // The total comes from the filtered suite, so progress counts against the tests that
            // will actually run.
            TotalTestsCount     = suite.Tests.Length;

            TestExecutionSettings settings = CreateTestExecutionSettings();

            // Returns while the run continues. Completion, cancellation and exceptions arrive
            // later through the handlers below, which are the code that clears IsRunning.
            _core.RunAsync(suite, settings);
        }


        ///<summary>
        ///Runs all the test cases in the core master suite.
        ///</summary>
        public void RunAll()
        {
            // Chained assignment: Summary is set to empty first, and ExceptionMessage then takes
            // the same empty value.
            ExceptionMessage    = Summary = string.Empty;
            CurrentTestCount    = 0;
            IsRunning           = true;
            // Unlike Run, no criteria are built: the whole master suite runs regardless of target,
            // variant, platform, glob or scope.
            TestSuite suite     = _core.MasterSuite;
            TotalTestsCount     = suite.Tests.Length;

            TestExecutionSettings settings = CreateTestExecutionSettings();

            _core.RunAsync(suite, settings);
        }


        ///<summary>
        ///Creates the test execution settings.
        ///</summary>
        private TestExecutionSettings CreateTestExecutionSettings()
        {
            // Copies the four option values when a run starts; changing the properties afterwards
            // does not alter the settings object already passed to the core.
            TestExecutionSettings settings          = new TestExecutionSettings();
            settings.RunOnGhost         = this.RunOnGhost;
            settings.RunOnSimulator     = this.RunOnSimulator;
            settings.CreateXMLReport    = this.GenerateXMLReport;
            settings.XMLReportFileName  = this.XMLReportFilename;
            return settings;
        }
        

        ///<summary>
        ///Stops the files that are currently being run.
        ///</summary>
        public void Stop()
        {
            // Only forwards the request; IsRunning is cleared by the cancelled, completed or
            // exception handlers, not here.
            _core.StopAsyncRun();
        } 
        #endregion
        /****************************************************************************/




        /****************************** Event Handlers ******************************/
        #region EventHandlers
        ///<summary>
        ///EventHandler: Event indicating that the test suite execution has been completed.
        ///</summary>
        public void OnSuiteExecutionCompletedEventHandler(object sender, SuiteStatusEventArgs eventArgs)
        {
            IsRunning = false;
            TestSuiteReport report = eventArgs.SuiteReport;
            // For a report with 10 runs, 2 failures, 0 timeouts and 1 inconclusive, this builds
            // "Run 10    Failures 2    Timedout 0    Inconclusive 1    Time " followed by
            // TimeConsumed's string form.
            Summary = "Run " + report.TotalRuns.ToString() + 
                        "    Failures " + report.TotalFailed.ToString() + 
                        "    Timedout " + report.TotalTimedout.ToString() +
                        "    Inconclusive " + report.TotalInconclusive.ToString() +
                        "    Time " + report.TimeConsumed.ToString();
        }


        ///<summary>
        ///EventHandler: Event indicating that the test execution has been started.
        ///</summary>
        public void OnTestExecutionStartedEventHandler(object sender, SuiteStatusEventArgs eventArgs)
        {
            // Raised per test, so these two show the test now in progress.
            CurrentTestNamespace    =   eventArgs.Test.NameSpace;
            CurrentTestName         =   eventArgs.Test.TestFullName;    
        }


        ///<summary>
        ///EventHandler: Event indicating that the user has cancelled the running of the test suite.
        ///</summary>
        public void OnSuiteExecutionCancelledEventHandler(object sender, SuiteStatusEventArgs eventArgs)
        {
            IsRunning = false;
            // Replaces any summary with a fixed text; the progress count is left where the run
            // stopped.
            Summary   = "Cancelled.";
        }


        ///<summary>
        ///EventHandler: Event indicating that the test execution has been completed.
        ///</summary>
        public void OnTestExecutionCompletedEventHandler(object sender, SuiteStatusEventArgs eventArgs)
        {
            // Counts finished tests, one per event, so with TotalTestsCount it shows progress such
            // as 3 of 10. CurrentSuiteStatus holds only the latest test's status, which
            // SuiteStatusToColorConvertor turns into a brush.
            CurrentTestCount    += 1;
            CurrentSuiteStatus   = eventArgs.Status;
        }


        ///<summary>
        ///EventHandler: Event indicating that the test suite has encountered an exception.
        ///</summary>
        public void OnSuiteExceptionEventHandler(object sender, SuiteExceptionEventArgs eventArgs)
        {
            // An exception ends the run in the view: the message is shown and the summary is
            // emptied.
            IsRunning         = false;
            ExceptionMessage  = eventArgs.ErrorMessage;
            Summary           = string.Empty;
        }

        
        ///<summary>
        ///EventHandler: Fired from Core when project is loaded.
        ///</summary>
        public void OnProjectLoadedEventHandler(object sender, EventArgs args)
        {
            // Restores the same starting figures the constructor sets, ready for the new project.
            CurrentTestCount    = 0;
            TotalTestsCount     = int.MaxValue;
            CurrentTestNamespace = Summary = CurrentTestName = ExceptionMessage = string.Empty;
            // CanRun and the three project lists have no setters, so they are announced here to
            // make bindings read the new project's values, along with the current selections and
            // glob.
            OnPropertyChangedEvent("CanRun");
            OnPropertyChangedEvent("ProjectTargets");
            OnPropertyChangedEvent("ProjectVariants");
            OnPropertyChangedEvent("ProjectPlatforms");
            OnPropertyChangedEvent("SelectedTarget");
            OnPropertyChangedEvent("SelectedVariant");
            OnPropertyChangedEvent("SelectedPlatform");
            OnPropertyChangedEvent("FilterGlob");
        }


        ///<summary>
        ///EventHandler: Event indicating that Boot Service has set the value for a switch.
        ///</summary>
        protected void OnBootServicesEventHandler(object sender, BootServiceEventArgs e)
        {
            // Each event carries one switch key and its value; keys are matched exactly, including
            // case.
            switch (e.Key)
            {
                // arg0 is accepted and ignored.
                case "arg0":
                    break;
                case "run_on_ghost":
                    bool tempRunOnGhost = false;
                    // TryParse accepts true or false in any letter case; any other text leaves
                    // false, so a value such as yes turns the option off.
                    bool.TryParse(e.Value, out tempRunOnGhost);
                    RunOnGhost = tempRunOnGhost;
                    break;
                case "run_on_simulator":
                    bool tempRunOnSimulator = false;
                    bool.TryParse(e.Value, out tempRunOnSimulator);
                    RunOnSimulator = tempRunOnSimulator;
                    break;
                case "xml_report":
                    // Giving this switch is enough to enable the report, and its value becomes the
                    // file name, even when empty.
                    GenerateXMLReport = true;
                    XMLReportFilename = e.Value;
                    break;
                case "run_selected" :
                    // Run and RunAll start at once with whatever options and filters earlier
                    // switches set, so those switches must be raised before run or run_selected.
                    Run();
                    break;
                case "run":
                    RunAll();
                    break;
                case "glob":
                    // Values from the command line must not clear the core's scope, so the flag is
                    // raised around the assignment and lowered after it.
                    _dont_delete_scope = true;
                    FilterGlob         = e.Value;
                    _dont_delete_scope = false;
                    break;
                case "target":
                    _dont_delete_scope = true;
                    SelectedTarget     = e.Value;
                    _dont_delete_scope = false;
                    break;
                case "variant":
                    _dont_delete_scope = true;
                    SelectedVariant    = e.Value;
                    _dont_delete_scope = false;
                    break;
                case "platform":
                    _dont_delete_scope = true;
                    SelectedPlatform   = e.Value;
                    _dont_delete_scope = false;
                    break;
                default:
                    // An unknown key does not stop later switches; its message replaces any
                    // earlier ExceptionMessage.
                    ExceptionMessage   = "Switch '" + e.Key + "' not recoganized.";
                    break;
            }

        }
        #endregion
        /****************************************************************************/




        /******************************** Helpers ***********************************/
        #region Helpers
        ///<summary>
        ///Property Change event handler
        /// This function calls the event handler to notify that the property changed.
        ///</summary>
        protected void OnPropertyChangedEvent(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        /****************************************************************************/
    }

    /********************************* Converters ***********************************/
    #region Converters
    [ValueConversion(typeof(String), typeof(bool))]
    public class SuiteStatusToColorConvertor : IValueConverter
    {
        /// <summary>
        /// Shared instance that bindings can reference instead of creating a converter.
        /// </summary>
        public static SuiteStatusToColorConvertor Instance = new SuiteStatusToColorConvertor();
        public object Convert(object value, Type targetType,
         object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a SuiteStatus; null or another type makes this cast throw.
            SuiteStatus status = (SuiteStatus)value;
            switch (status)
            {
                // Each status maps to a fixed brush; Unknown and any value not listed fall back to
                // black.
                case SuiteStatus.Ignored:
                    return System.Windows.Media.Brushes.Gold;
                case SuiteStatus.Unknown:
                    return System.Windows.Media.Brushes.Black;
                case SuiteStatus.Passed:
                    return System.Windows.Media.Brushes.DarkGreen;
                case SuiteStatus.Failed:
                    return System.Windows.Media.Brushes.Red;
                case SuiteStatus.Timedout:
                    return System.Windows.Media.Brushes.BlueViolet;
                case SuiteStatus.Inconclusive:
                    return System.Windows.Media.Brushes.DarkOrange;
                default:
                    return System.Windows.Media.Brushes.Black;
            }
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a binding that writes back through this converter gets
            // NotSupportedException.
            throw new NotSupportedException("Cannot convert back");
        }
    }
    #endregion
    /********************************************************************************/
}
