/*
 * Turns test results from the core services into a filterable list of report rows.
 * TestReportViewModel copies a TestCaseReport and adds a backslash-separated scope path.
 * ReportViewModel clears its Reports collection on project load and suite start, and appends
 * failed, timed-out and ignored cases each time a test completes. FilterReports decides row
 * visibility from the selected scope or, when none is selected, from the ghost and simulator
 * flags; RefreshViewCallback lets the view rerun that filter. Two converters map a tag to an icon
 * and a report group to a colour by status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Runner.Core.TestOutputParsers;
using Runner.Core.Suites;

namespace Runner.GUI.ViewModels {
    public class TestReportViewModel : TestCaseReport {
        public string Scope {
            get;
            set;
        }
        /// <summary>
        /// Display form of the scope, e.g. "Suite\Module\f" becomes "Suite &gt; Module &gt; f"; a
        /// null scope gives an empty string.
        /// </summary>
        public string ScopeModified {
            get {
                if (Scope == null) {
                    return string.Empty;
                }
                return Scope.Replace("\\", " > ");
            }
        }

        /// <summary>
        /// Copies each field of the source report onto this row; the source itself is not kept.
        /// </summary>
        public TestReportViewModel(TestCaseReport report) {
            FileName = report.FileName;
            LineNumber = report.LineNumber;
            Message = report.Message;
            Status = report.Status;
            Tag = report.Tag;
            TestFunction = report.TestFunction;
        }
        public TestReportViewModel(TestCaseReport report, string scope)
            : this(report) {
            Scope = scope;
        }
        /// <summary>
        /// Each row's scope is the given scope plus the case's test function, so namespace "A\B"
        /// and function "f" give "A\B\f"; rows keep the input order.
        /// </summary>
        public static List<TestReportViewModel> GenerateReportsFromCases(TestCaseReport[] caseReports, string scope) {
            var list = new List<TestReportViewModel>();
            foreach (var caseReport in caseReports) {
                list.Add(new TestReportViewModel(caseReport, scope + "\\" + caseReport.TestFunction));
            }
            return list;
        }
    }
    public class ReportViewModel : INotifyPropertyChanged {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Fields
        private ICoreServices _coreServices;
        /// <summary>
        /// Set by the view and invoked when either visibility flag or the selected scope changes,
        /// so the filter is reapplied; when null, those changes only raise PropertyChanged.
        /// </summary>
        public InvalidateViewCallback RefreshViewCallback;
        private bool _showGhostReports;
        private bool _showSimulatorReports;
        #endregion
        #region Dependencies
        public ICoreServices CoreServiceDep {
            get {
                return _coreServices;
            }
            set {
                _coreServices = value;
                if (value != null) {
                    // Handlers are attached only for a non-null service; FilterReports_ also reads
                    // SelectedScope from it, so it must be assigned before filtering.
                    _coreServices.ProjectLoadedEvent += new EventHandler<EventArgs>(OnProjectLoadedEvent);
                    _coreServices.SuiteExecutionStartedEvent += OnSuiteExecutionStartedEventHandler;
                    _coreServices.TestExecutionCompletedEvent += OnTestExecutionCompletedEventHandler;
                    _coreServices.SelectedScopeChangedEvent += OnSelectedScopeChangedEvent;
                }
            }
        }
        #endregion
        #region Fast observable collection for reports
        public FastObservableCollection<TestReportViewModel> Reports {
            get;
            set;
        }
        #endregion
        #region Extra properties for when the reports are to be grouped
        public ReportViewModel() {
            Reports = new FastObservableCollection<TestReportViewModel>();
        }
        public CollectionViewSource ReportsViewSource {
            get;
            set;
        }
        #endregion
        #region View Model Data
        public bool ShowGhostReports {
            get {
                return _showGhostReports;
            }
            set {
                _showGhostReports = value;
                InvalidateView(); OnPropertyChangedEvent("ShowGhostReports");
            }
        }
        public bool ShowSimulatorReports {
            get {
                return _showSimulatorReports;
            }
            set {
                _showSimulatorReports = value;
                InvalidateView(); OnPropertyChangedEvent("ShowSimulatorReports");
            }
        }
        #endregion
        #region Event handlers
        protected void OnProjectLoadedEvent(object sender, EventArgs args) {
            Reports.Clear();
        }
        protected void OnSuiteExecutionStartedEventHandler(object sender, SuiteStatusEventArgs args) {
            Reports.Clear();
        }
        /// <summary>
        /// Cases with other statuses are not added. The three groups are appended in the order
        /// failed, timed out, ignored, and nothing is cleared here, so rows accumulate across
        /// completed tests until the next suite start or project load.
        /// </summary>
        protected void OnTestExecutionCompletedEventHandler(object sender, SuiteStatusEventArgs args) {
            var failed_reports = pull_test_case_reports(args, TestCaseStatus.Failed);
            var timedout_reports = pull_test_case_reports(args, TestCaseStatus.Timedout);
            var ignored_reports = pull_test_case_reports(args, TestCaseStatus.Ignored);
            Reports.AddItems(failed_reports);
            Reports.AddItems(timedout_reports);
            Reports.AddItems(ignored_reports);
        }
        private List<TestReportViewModel> pull_test_case_reports(SuiteStatusEventArgs args, TestCaseStatus test_case_status_to_pull_out) {
            var report_array = args.Report.GetCases(test_case_status_to_pull_out, string.Empty);
            // The test's namespace becomes the scope prefix of every row built from this report.
            return TestReportViewModel.GenerateReportsFromCases(report_array, args.Test.NameSpace);
        }
        protected void OnSelectedScopeChangedEvent(object sender, EventArgs args) {
            InvalidateView();
        }
        #endregion
        #region Delegate and callback
        public delegate void InvalidateViewCallback();
        private void InvalidateView() {
            if (RefreshViewCallback != null) {
                RefreshViewCallback();
            }
        }
        #endregion
        #region Helpers
        protected void OnPropertyChangedEvent(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region Filter report
        /// <summary>
        /// Filter hook for the CollectionViewSource; the decision lives in FilterReports_ so it can
        /// be called without event args.
        /// </summary>
        public void FilterReports(object sender, FilterEventArgs e) {
            e.Accepted = FilterReports_(e.Item);
        }
        /// <summary>
        /// Non-row items are rejected. A non-empty selected scope overrides the tag flags: a row is
        /// shown only if its scope segments begin with all selected segments. With selection "A\B",
        /// row "A\B\f" is shown, "A\C\f" fails at the second segment, and "A\f" is too short... no,
        /// it fails at the second segment too, while "A" alone is rejected for having fewer
        /// segments.
        /// </summary>
        public bool FilterReports_(object item) {
            var reportModel = item as TestReportViewModel;
            if (reportModel == null) {
                return false;
            }
            if (!string.IsNullOrEmpty(_coreServices.SelectedScope)) {
                // Splitting on '\' and dropping empty entries ignores leading, trailing or doubled
                // separators, and comparing whole segments keeps "A\Bx" from matching "A\B".
                var reportScopes = reportModel.Scope.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                var selectedScopes = _coreServices.SelectedScope.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                if (reportScopes.Length < selectedScopes.Length) {
                    return false;
                }
                for (int ii = 0; ii < selectedScopes.Length; ii++) {
                    if (reportScopes[ii] != selectedScopes[ii]) {
                        return false;
                    }
                }
                return true;
            } else if (reportModel.Tag == "ghost" && ShowGhostReports) {
                return true;
            } else if (reportModel.Tag == "simulator" && ShowSimulatorReports) {
                return true;
            }
            // Reached only with no selected scope when the tag matches no enabled flag, e.g. a
            // ghost row while ShowGhostReports is off.
            return false;
        }
        #endregion
    }

    [ValueConversion(typeof(string), typeof(bool))]
    public class ReportTagToImageConvertor : System.Windows.Data.IValueConverter {
        /// <summary>
        /// Shared instance for bindings; the two icons are created once for the type and reused for
        /// every row.
        /// </summary>
        public static ReportTagToImageConvertor Instance = new ReportTagToImageConvertor();
        private static string _basePath = "pack://application:,,,/Views/";
        private static BitmapImage _ghostIcon = new BitmapImage(new Uri(_basePath + "Images/32x32/terminal.png"));
        private static BitmapImage _simulatorIcon = new BitmapImage(new Uri(_basePath + "Images/32x32/application_xp_terminal.png"));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Tags other than "ghost" and "simulator", including null, yield no image.
            switch ((string)value) {
                case "ghost": {
                        return _ghostIcon;
                    }
                case "simulator": {
                        return _simulatorIcon;
                    }
                default: {
                        return null;
                    }
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException("Cannot convert back");
        }
    }
    /// <summary>
    /// Colours a group of rows by reading the status of the group's first item only.
    /// </summary>
    public class CollectionViewGroupToColorConvertor : System.Windows.Data.IValueConverter {
        public static CollectionViewGroupToColorConvertor Instance = new CollectionViewGroupToColorConvertor();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var cvg = value as CollectionViewGroup;
            if (cvg == null) {
                return null;
            }
            if (cvg.Items == null) {
                return null;
            }
            var tReport = (TestReportViewModel)cvg.Items[0];
            // Any status other than the three listed falls back to white.
            switch (tReport.Status) {
                case TestCaseStatus.Ignored: {
                        return Brushes.Goldenrod;
                    }
                case TestCaseStatus.Failed: {
                        return Brushes.Brown;
                    }
                case TestCaseStatus.Timedout: {
                        return Brushes.Purple;
                    }
                default: {
                        return Brushes.White;
                    }
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
