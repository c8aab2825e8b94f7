/*
 * Backs the preferences dialog: it edits a deep copy of the service's preferences and hands that
 * copy to Commit only when OK is pressed, then asks the dialog host to close with an OK result.
 * Closing any other way drops the copy, leaving the service's preferences untouched.
 */
using System;
using DeepCopy;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Runner.ViewModels
{
    public class PreferencesDialogViewModel : BindableBase, IDialogAware
    {
        private readonly ILoggerService logger;
        private readonly IPreferencesService preferencesService;
        private readonly ILanguageService languageService;
        private Preferences preferences;

        public IPreferencesService PreferencesService => preferencesService;

        public Preferences Preferences
        {
            get { return preferences; }
            set { SetProperty(ref preferences, value); }
        }

        public DelegateCommand OKCommand { get; }

        public PreferencesDialogViewModel(ILoggerService logger, ILanguageService languageService, IPreferencesService preferencesService)
        {
            this.logger = logger;
            this.languageService = languageService;
            this.preferencesService = preferencesService;
            // Taken once at construction, so the dialog shows the values current when this view
            // model was created.
            preferences = DeepCopier.Copy(preferencesService.Preferences);
            OKCommand = new DelegateCommand(() =>
            {
                this.preferencesService.Commit(this.Preferences);
                RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
            });
        }

        public string Title => languageService.GetString("Preferences");

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Closing is never blocked.
        /// </summary>
        public bool CanCloseDialog() => true; 

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) { }
    }
}
