// Stand-in for Prism.Services.Dialogs.ButtonResult (Prism library): None when a dialog is closed without a result.
namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None,
        OK
    }
}
