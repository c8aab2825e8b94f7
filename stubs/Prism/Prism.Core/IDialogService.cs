// Stand-in for Prism.Services.Dialogs.IDialogService (Prism library).
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        /// <summary>
        /// Shows the dialog registered under name modally, then hands its result to callback.
        /// </summary>
        void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult>? callback);
    }
}
