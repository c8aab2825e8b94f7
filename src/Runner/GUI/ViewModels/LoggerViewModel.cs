/*
 * Keeps a running text log of tool activity reported by the core services, exposed as the bindable
 * Log string. Assigning CoreServicesDep attaches the handlers. Project loads and suite starts
 * reset the log, while tool events append lines indented by depth: load and unload at no indent,
 * per-test-file events at four spaces and tool output at eight.
 */
using System;
using System.ComponentModel;
using Runner.Core.PlatformRunners;
using Runner.Core.Suites;

namespace Runner.GUI.ViewModels {
    public class LoggerViewModel : INotifyPropertyChanged {
        #region Fields
        private ICoreServices _coreServices;
        private string _log;
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Properties
        /// <summary>
        /// Handlers are attached only when a non-null service is assigned.
        /// </summary>
        public ICoreServices CoreServicesDep {
            get {
                return _coreServices;
            }
            set {
                _coreServices = value;
                if (value != null) {
                    _coreServices.ProjectLoadedEvent += OnNewProjectLoadEvent;
                    _coreServices.SuiteExecutionStartedEvent += OnSuiteExecutionStartedEvent;
                    _coreServices.ToolLoadedEvent += OnToolLoadingUnLoadingEvents;
                    _coreServices.ToolUnloadedEvent += OnToolLoadingUnLoadingEvents;
                    _coreServices.ToolTestFilePreRunEvent += OnToolTestFilePrePostEvents;
                    _coreServices.ToolTestFilePostRunEvent += OnToolTestFilePrePostEvents;
                    _coreServices.ToolLogEvent += OnToolLogEvent;
                }
            }
        }
        public string Log {
            get {
                return _log;
            }
            // PropertyChanged fires only when the text actually changes, so clearing an already
            // empty log raises no notification.
            set {
                if (_log != value) {
                    _log = value; OnPropertyChangedEvent("Log");
                }
            }
        }
        #endregion
        #region Event handlers
        private void OnNewProjectLoadEvent(object sender, EventArgs args) {
            Log = string.Empty;
        }
        private void OnSuiteExecutionStartedEvent(object sender, SuiteStatusEventArgs args) {
            Log = string.Empty;
        }
        private void OnToolLoadingUnLoadingEvents(object sender, ToolLogEventArgs args) {
            // Each append starts with a line break, so the log begins with an empty line. For
            // example, a load event from tool "sim" with data "ok" followed by a log event "x"
            // gives an empty line, then "sim: ok", then eight spaces and "x".
            Log += Environment.NewLine + args.ToolName + ": " + args.Data;
        }
        private void OnToolTestFilePrePostEvents(object sender, ToolLogEventArgs args) {
            Log += Environment.NewLine + "    " + args.ToolName + ": " + args.Data;
        }
        private void OnToolLogEvent(object sender, ToolLogEventArgs args) {
            Log += Environment.NewLine + "        " + args.Data;
        }
        #endregion
        #region Helpers
        protected void OnPropertyChangedEvent(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
