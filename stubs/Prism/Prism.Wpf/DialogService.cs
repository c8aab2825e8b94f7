// Stand-in for Prism.Services.Dialogs.DialogService (Prism library): shows a registered dialog
// view in a modal window titled by its view model.
using System;
using System.Windows;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    public class DialogService : IDialogService
    {
        private readonly ContainerExtension container;

        public DialogService(ContainerExtension container)
        {
            this.container = container;
        }

        public void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult>? callback)
        {
            var (viewType, viewModelType) = container.Dialogs[name];
            var view = (FrameworkElement)container.Resolve(viewType);
            var viewModel = (IDialogAware)container.Resolve(viewModelType);
            view.DataContext = viewModel;
            var window = new Window
            {
                Content = view,
                Title = viewModel.Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            IDialogResult result = new DialogResult(ButtonResult.None);
            viewModel.RequestClose += r =>
            {
                result = r;
                window.Close();
            };
            window.Closing += (sender, e) => e.Cancel = !viewModel.CanCloseDialog();
            // A null parameters reaches the view model as null here, whereas Prism passes an empty
            // DialogParameters instead.
            viewModel.OnDialogOpened(parameters!);
            window.ShowDialog();
            viewModel.OnDialogClosed();
            callback?.Invoke(result);
        }
    }
}
