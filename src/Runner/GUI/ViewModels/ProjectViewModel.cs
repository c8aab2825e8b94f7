/*
 * Holds the project file path and loads that project through the core services. The path comes
 * either from the view, through the ProjectFilePath binding followed by Load, or from the boot
 * services, whose "arg0" event sets the path and loads at once. CanLoad has no stored state and is
 * recomputed from the path on every read.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

namespace Runner.GUI.ViewModels {
    public class ProjectViewModel : INotifyPropertyChanged {
        #region Fields
        private ICoreServices _coreServices;
        private IBootServices _bootServices;
        private string _projectFilePath;
        #endregion
        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Dependencies
        public ICoreServices CoreServicesDep {
            get {
                return _coreServices;
            }
            set {
                _coreServices = value;
            }
        }
        public IBootServices BootServicesDep {
            get {
                return _bootServices;
            }
            set {
                _bootServices = value;
                if (_bootServices != null) {
                    _bootServices.RunBootServiceEvent += BootService;
                }
            }
        }
        /// <summary>
        /// Only the "arg0" key is handled; other boot keys are ignored. Load runs straight away
        /// without consulting CanLoad.
        /// </summary>
        protected void BootService(object sender, BootServiceEventArgs e) {
            if (e.Key == "arg0") {
                ProjectFilePath = e.Value;
                Load();
            }
        }
        #endregion
        #region Properties
        public bool CanLoad {
            get {
                if (string.IsNullOrEmpty(ProjectFilePath) || string.IsNullOrWhiteSpace(ProjectFilePath)) {
                    return false;
                } else {
                    return File.Exists(ProjectFilePath);
                }
            }
        }
        public string ProjectFilePath {
            get {
                return _projectFilePath;
            }
            set {
                _projectFilePath = value;
                OnPropertyChangedEvent("ProjectFilePath");
                // CanLoad depends only on the path, so its change is announced here every time the
                // path is set, keeping bindings to it current.
                OnPropertyChangedEvent("CanLoad");
            }
        }
        #endregion
        #region Methods
        public void Load() {
            // CoreServicesDep must be assigned first; the path is passed as is, even when CanLoad
            // is false.
            _coreServices.LoadProject(ProjectFilePath);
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
