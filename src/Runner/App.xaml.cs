using System;
using System.IO;
using System.Windows;
using Prism.DryIoc;
using Prism.Ioc;
using Runner.ViewModels;
using Runner.Views;

namespace Runner
{
    /// <summary>
    /// Registers the services and the preferences dialog, then opens the main window.
    /// Preferences are kept in %APPDATA%\Runner\preferences.json.
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override Window CreateShell()
        {
            var window = Container.Resolve<MainWindow>();
            window.DataContext = Container.Resolve<MainWindowViewModel>();
            window.Title = Container.Resolve<ILanguageService>().GetString("ApplicationName");
            return window;
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ILoggerService, LoggerService>();
            containerRegistry.RegisterInstance<IPreferencesService>(new PreferencesService(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Runner", "preferences.json")));
            containerRegistry.RegisterSingleton<ILanguageService, LanguageService>();
            containerRegistry.RegisterSingleton<IWindowsDialogService, WindowsDialogService>();
            containerRegistry.RegisterSingleton<IProcessRunnerService, ProcessRunnerService>();
            containerRegistry.RegisterDialog<PreferencesDialog, PreferencesDialogViewModel>("PreferencesDialog");
        }
    }
}
