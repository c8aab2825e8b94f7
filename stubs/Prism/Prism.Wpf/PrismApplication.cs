// Stand-in for Prism.DryIoc.PrismApplication (Prism library): at start-up it registers the
// dialog service and the app's types, then shows the shell window.
using System.Windows;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        private readonly ContainerExtension container = new();

        public IContainerProvider Container => container;

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            container.RegisterInstance<IDialogService>(new DialogService(container));
            RegisterTypes(container);
            MainWindow = CreateShell();
            MainWindow.Show();
        }
    }
}
