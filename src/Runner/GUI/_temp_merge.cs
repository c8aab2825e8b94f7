using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
namespace Runner.GUI
{
    public static class Preferences
    {
        public static bool Exit_On_Escape { get; set; }

        static Preferences()
        {
            Exit_On_Escape=false;
        }
    }
}
namespace Runner.GUI
{
    public class App : System.Windows.Application
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("Views\\MainWindow.xaml", System.UriKind.Relative);
        }
        
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            Runner.GUI.App app = new Runner.GUI.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
namespace Runner.GUI
{
    public class BootServiceEventArgs : EventArgs
    {
        public string Key { get; private set; }
        public string Value { get; private set; }

        public BootServiceEventArgs(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
namespace Runner.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DalrotroCore;
    using Runner.GUI.ViewModels;
    internal class BootServices : IBootServices
    {

        public event EventHandler<BootServiceEventArgs> RunBootServiceEvent;

        public ViewModels.ICLSwitchesViewModel SwitchesVMDep { get; set; }

        public void RunBootServices()
        {
            try
            {
                KeyValidator.Validate();

                List<String> cmdLineArgs = new List<string>();
                cmdLineArgs.AddRange(Environment.GetCommandLineArgs());

                //discard first arg
                cmdLineArgs.RemoveAt(0);

                Switches switches = new Switches();
                Dictionary<string, string[]> args = switches.DiscoverSwitches(cmdLineArgs.ToArray());

                SwitchesVMDep.CheckDiscoveredSwitches(args);

                if (!SwitchesVMDep.ErrorInSwitches)
                {
                    foreach (KeyValuePair<string, string[]> kp in args)
                        OnRunBootServiceEvent(new BootServiceEventArgs(kp.Key, kp.Value[0]));
                }
            }
            catch( InvalidDalrotroException e )
            {
                SwitchesVMDep.ShowExceptionMessage(e);
                Environment.Exit(-1);
            }
            catch (Exception e)
            {
                SwitchesVMDep.ShowExceptionMessage(e);
            }

        }

        private void OnRunBootServiceEvent(BootServiceEventArgs args)
        {
            if (RunBootServiceEvent != null)
                RunBootServiceEvent(null, args);
        }
    }
}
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
        private TestExecutionSettings _settings;

        public ProjectInfo LoadedProject { get; set; }
        public TestSuite MasterSuite { get; set; }
        public ProjectStructure LoadedProjectStructure { get; private set; }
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
                XmlSerializerWrapper xs = new XmlSerializerWrapper();
                xs.NewXMLSerializer(typeof(ProjectInfo), new Type[] { typeof(TargetInfo) });

                RunnerStore runnerStore = new RunnerStore(new ProcessSpawner(), new FileWrap());

                _ProjectManager = new ProjectManager(new FileWrap(),
                                                     xs, runnerStore, new FileDiscovery(new SystemWrapper.IO.DirectoryWrap()));
                
                _TestSuiteRunner = new TestSuiteRunner(new TestRunner(new Core.TestOutputParsers.UnityTestOutputParser()));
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
        public TestSuite FilterSuite(TestSuite masterSuite, FilterCriteria criteria)
        {
            Runner.Core.TestFinder finder = new Runner.Core.TestFinder(new SystemWrapper.IO.FileWrap(), new DalrotroCore.FileGlobber());
            return finder.FilterTests(LoadedProject, masterSuite, criteria);
        }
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
            e.Result = this._TestSuiteRunner.RunSuite( _suite, _settings );
        }
        private void SuiteExecutionOver(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                OnSuiteExceptionEvent(new SuiteExceptionEventArgs( e.Error.Message) );
            else
            {
                // Write report.
                if (e.Result != null)
                {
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
        protected void OnSuiteRunnerCancellableEvents(object sender, SuiteStatusEventArgs args)
        {
            args.Cancelled = _RunCancelled;
        }
        public void StopAsyncRun()
        {
            _RunCancelled = true;
        }

        public string WorkingDirectory
        {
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
                if (_selectedScope != value)
                {
                    _selectedScope = value;

                    EventArgs args = new EventArgs();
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

namespace Runner.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    public class MergedProgram
    {
        private static Dictionary<string, Assembly> _libs = new Dictionary<string, Assembly>();

        [STAThread()]
        public static void Main()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnResolveAssembly);
            App.Main();
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = new AssemblyName(args.Name);

            string path = assemblyName.Name + ".dll";
            if (assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture) == false) path = String.Format(@"{0}\{1}", assemblyName.CultureInfo, path);

            if (HasAssemblyAlreadyBeenLoaded(path)) return GetAssemblyFromDictionary(path);

            using (Stream stream = executingAssembly.GetManifestResourceStream(path))
            {
                if (stream == null) return null;

                byte[] assemblyRawBytes = ReadRawAssemblyBytes(stream);
                Assembly assembly = Assembly.Load(assemblyRawBytes);

                StoreAssemblyInstanceInDictionaryForFutureReference(path, assembly);

                return assembly;
            }
        }

        private static byte[] ReadRawAssemblyBytes(Stream stream)
        {
            byte[] assemblyRawBytes = new byte[stream.Length];
            stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
            return assemblyRawBytes;
        }

        private static void StoreAssemblyInstanceInDictionaryForFutureReference(String path, Assembly assembly)
        {
            _libs[path] = assembly;
        }

        private static Assembly GetAssemblyFromDictionary(String path)
        {
            return _libs[path];
        }

        private static bool HasAssemblyAlreadyBeenLoaded(String path)
        {
            return _libs.ContainsKey(path);
        }
    }
}
namespace Runner.GUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Runner.GUI.Properties;
    using Runner.GUI.ViewModels;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private RunnerViewModel _runnerVM;
        private ProjectViewModel _projectVM;
        private ReportViewModel _reportVM;
        private ICoreServices _coreServices;

        public static RoutedCommand ExitCommand = new RoutedCommand();
        public static RoutedCommand RunCommand = new RoutedCommand();

        public MainWindow()
        {
            InitializeComponent();
            _projectVM = (ProjectViewModel)Resources["ProjectVM"];
            _runnerVM = (RunnerViewModel)Resources["RunVM"];
            _reportVM = (ReportViewModel)Resources["ReportVM"];
            _coreServices = (ICoreServices)Resources["CoreServices"];

            _reportVM.ShowGhostReports = Settings.Default.ShowGhostReports;
            _reportVM.ShowSimulatorReports = Settings.Default.ShowSimulatorReports;
            _runnerVM.RunOnGhost = Settings.Default.RunOnGhost;
            _runnerVM.RunOnSimulator = Settings.Default.RunOnSimulator;

            MainGrid.ColumnDefinitions[0].Width = Settings.Default.GridC0;
            MainGrid.ColumnDefinitions[1].Width = Settings.Default.GridC1;
            MainGrid.ColumnDefinitions[2].Width = Settings.Default.GridC2;

            ExitCommand.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control));
            RunCommand.InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control));
        }

        private void Run_Click(object sender, RoutedEventArgs e)
        {
            _runnerVM.Run();                        
        }
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            _runnerVM.Stop();
        }

        private void Btn_LoadProject_Click(object sender, RoutedEventArgs e)
        {
            _projectVM.Load();
        }

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeNode node = e.NewValue as TreeNode;
            if( node != null )
                _coreServices.SelectedScope = node.NodeLevel;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            TreeViewModel treeVM = (TreeViewModel)Resources["TreeVM"];
            treeVM.SaveVisualState();

            Settings.Default.RunOnGhost = _runnerVM.RunOnGhost;
            Settings.Default.RunOnSimulator = _runnerVM.RunOnSimulator;
            Settings.Default.ShowGhostReports = _reportVM.ShowGhostReports;
            Settings.Default.ShowSimulatorReports = _reportVM.ShowSimulatorReports;
            Settings.Default.GridC0 = MainGrid.ColumnDefinitions[0].Width;
            Settings.Default.GridC1 = MainGrid.ColumnDefinitions[1].Width;
            Settings.Default.GridC2 = MainGrid.ColumnDefinitions[2].Width;
            Settings.Default.Save();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            BootServices bootServices = Resources["BootServices"] as BootServices;
            bootServices.RunBootServices();

            CollectionViewSource cvs = (CollectionViewSource)Resources["testReportsCVS"];
            cvs.Filter += new FilterEventHandler(_reportVM.FilterReports);
            _reportVM.RefreshViewCallback = ()=> { cvs.View.Refresh(); };            
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (Preferences.Exit_On_Escape && e.Key == Key.Escape)
                Application.Current.Shutdown(0);
        }

        private void Window_Exit(object sender, ExecutedRoutedEventArgs args)
        {
            Application.Current.Shutdown(0);
        }

        private void Window_RunTests(object sender, ExecutedRoutedEventArgs args)
        {
            if (_runnerVM.CanRun && !_runnerVM.IsRunning)
                _runnerVM.Run();
        }

        private void Btn_FilterTests_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
