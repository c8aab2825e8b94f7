// Stand-in for Prism.Services.Dialogs.IDialogAware (Prism library): a dialog's view model.
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }
}
