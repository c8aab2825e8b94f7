/*
 * Serves as the code-behind of the main window. It takes the view models and core services
 * declared as window resources, restores saved options and column widths at start and saves them
 * at close. It forwards button, key and tree-selection input to the view models and core services.
 * Boot services and the report filter are wired once the content has first rendered.
 */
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
            // These casts expect the resources declared in the window's markup under these keys.
            _projectVM = (ProjectViewModel)Resources["ProjectVM"];
            _runnerVM = (RunnerViewModel)Resources["RunVM"];
            _reportVM = (ReportViewModel)Resources["ReportVM"];
            _coreServices = (ICoreServices)Resources["CoreServices"];

            _reportVM.ShowGhostReports = Settings.Default.ShowGhostReports;
            _reportVM.ShowSimulatorReports = Settings.Default.ShowSimulatorReports;
            _runnerVM.RunOnGhost = Settings.Default.RunOnGhost;
            _runnerVM.RunOnSimulator = Settings.Default.RunOnSimulator;

            // The widths are restored as GridLength values, so star and pixel sizes both survive a
            // restart.
            MainGrid.ColumnDefinitions[0].Width = Settings.Default.GridC0;
            MainGrid.ColumnDefinitions[1].Width = Settings.Default.GridC1;
            MainGrid.ColumnDefinitions[2].Width = Settings.Default.GridC2;

            // The commands are static, so these gestures belong to command objects shared by the
            // whole process.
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
            // Only TreeNode items set the scope, and the core services raise their change event
            // only when the level differs.
            TreeNode node = e.NewValue as TreeNode;
            if( node != null )
                _coreServices.SelectedScope = node.NodeLevel;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Every option restored in the constructor is written back here and persisted with one
            // Save call.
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
            // This is deferred to the first render, so boot work starts with the window already
            // shown.
            BootServices bootServices = Resources["BootServices"] as BootServices;
            bootServices.RunBootServices();

            CollectionViewSource cvs = (CollectionViewSource)Resources["testReportsCVS"];
            // The view model decides which reports pass the filter, and the callback lets it make
            // the view run the filter again.
            cvs.Filter += new FilterEventHandler(_reportVM.FilterReports);
            _reportVM.RefreshViewCallback = ()=> { cvs.View.Refresh(); };            
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape quits only when Preferences.Exit_On_Escape has been turned on.
            if (Preferences.Exit_On_Escape && e.Key == Key.Escape)
                Application.Current.Shutdown(0);
        }

        private void Window_Exit(object sender, ExecutedRoutedEventArgs args)
        {
            Application.Current.Shutdown(0);
        }

        private void Window_RunTests(object sender, ExecutedRoutedEventArgs args)
        {
            // Unlike the Run button, the shortcut checks that a run is possible and that none is
            // in progress before it starts one.
            if (_runnerVM.CanRun && !_runnerVM.IsRunning)
                _runnerVM.Run();
        }

        private void Btn_FilterTests_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
