/*
 * Drives the main window: it lists scripts from the process runner service, filters them by name,
 * runs or aborts the selected one and collects its output. The view model passes itself as the
 * runner's callback, so Progress appends lines to StandardOutput while Finished and Aborted only
 * log. Scripts is either the service's own collection or a filtered copy of it, and a
 * double-clicked tree entry becomes Script as a deep copy. The constructor refreshes the list
 * once, after all services are assigned.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using DeepCopy;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Runner.ViewModels
{
    public class MainWindowViewModel : BindableBase, IRunnerCallback<ProcessRunnerProgress, ProcessRunnerResult>
    {
        private string filterText = string.Empty;
        private ObservableCollection<Script> scripts = new();
        private Script? script;
        private string standardOutput = string.Empty;
        private readonly IDialogService dialogService;
        public IWindowsDialogService WindowsDialogService => windowsDialogService;
        private readonly ILoggerService logger;
        private readonly ILanguageService languageService;
        private readonly IWindowsDialogService windowsDialogService;
        /// <summary>
        /// Exposed both as this public field and through the ProcessRunnerService property.
        /// </summary>
        public readonly IProcessRunnerService processRunnerService;
        public IProcessRunnerService ProcessRunnerService => processRunnerService;

        public string FilterText
        {
            get { return filterText; }
            // An empty filter shares the service's collection itself; any other text builds a new
            // snapshot, so scripts added later show only after the filter changes or a refresh.
            // Matching is a case-insensitive substring test on Name, so "bak" keeps a script named
            // "Nightly Backup".
            set
            {
                SetProperty(ref filterText, value);
                if (value == string.Empty)
                    Scripts = processRunnerService.Scripts;
                else
                {
                    var query = processRunnerService.Scripts.Where(s => s.Name.Contains(value, StringComparison.OrdinalIgnoreCase));
                    Scripts = new ObservableCollection<Script>(query);
                }
            }
        }

        public ObservableCollection<Script> Scripts
        {
            get { return scripts; }
            set { SetProperty(ref scripts, value); }
        }

        public Script? Script
        { 
            get { return script; } 
            set { SetProperty(ref script, value); }
        }

        /// <summary>
        /// Each read of a command property returns a new DelegateCommand instance.
        /// </summary>
        public DelegateCommand RunCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    logger.Debug("Run");
                    // Output is cleared before the null check, so pressing Run with no selection
                    // still empties the previous output.
                    StandardOutput = string.Empty;
                    if (Script == null)
                    {
                        logger.Debug("Script == null, then return");
                        return;
                    }
                    // Passes this view model as the callback; Progress appends each output line
                    // to StandardOutput.
                    processRunnerService.Run(Script, this);
                });
            }
        }

        public DelegateCommand AbortCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    logger.Debug("Abort");
                    processRunnerService.Abort();
                });
            }
        }

        public DelegateCommand LoadedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    logger.Debug("Loaded");
                });
            }
        }

        public DelegateCommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    logger.Debug("Refresh");
                    processRunnerService.RefreshScripts();
                    Scripts = processRunnerService.Scripts;
                });
            }
        }

        public DelegateCommand AboutCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    #pragma warning disable CS8602
                    var versionText = $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
                    windowsDialogService.Show(languageService.GetString("Version", versionText), languageService.GetString("ApplicationName"), MessageBoxButton.OK, MessageBoxImage.Information);
                });
            }
        }

        public DelegateCommand SelectScriptCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    logger.Debug("SelectScript");
                });
            }
        }

        public DelegateCommand ShowPreferencesDialogCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Opens the dialog registered as "PreferencesDialog" with no parameters and no
                    // close callback; saving happens inside that dialog's view model on OK.
                    dialogService.ShowDialog("PreferencesDialog", null, null);
                });
            }
        }

        public DelegateCommand<object> TreeViewMouseDoubleClick
        {
            get
            {
                return new DelegateCommand<object>((value) =>
                {
                    // Only a Script parameter is used; any other value from the tree is logged and
                    // ignored.
                    var script = value as Script;
                    if (script != null)
                    {
                        // Copied so edits made through Script do not change the entry held in the
                        // list.
                        Script = DeepCopier.Copy(script);
                    }
                    else
                        logger.Debug("value is not Script");
                });
            }
        }

        public MainWindowViewModel(IDialogService dialogService, ILoggerService logger, ILanguageService languageService, IWindowsDialogService windowsDialogService, IProcessRunnerService processRunnerService)
        {
            this.dialogService = dialogService;
            this.logger = logger;
            this.languageService = languageService;
            this.windowsDialogService = windowsDialogService;
            this.processRunnerService = processRunnerService;
            // Runs last because the refresh uses logger and processRunnerService, which must
            // already be set; it fills Scripts for the first view.
            RefreshCommand.Execute();
        }

        public string StandardOutput
        {
            get { return standardOutput; }
            set { SetProperty(ref standardOutput, value); }
        }

        public void Progress(ProcessRunnerProgress progress)
        {
            logger.Debug(progress.StandardOutput);
            // Each progress report adds one line plus a newline; the text grows until the next Run
            // clears it.
            StandardOutput += progress.StandardOutput + Environment.NewLine;
        }

        public void Finished(ProcessRunnerResult result)
        {
            // Only logs the exit code; no property of this view model changes.
            logger.Debug($"Finished with status code: {result.ExitCode}");
        }

        public void Aborted()
        {
            // Like Finished, only logs; output collected so far stays in StandardOutput.
            logger.Debug("Aborted");
        }
    }
}
