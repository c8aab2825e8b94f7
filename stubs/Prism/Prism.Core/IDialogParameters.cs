// Stand-in for Prism.Services.Dialogs.IDialogParameters (Prism library); no member is called.
namespace Prism.Services.Dialogs
{
    public interface IDialogParameters
    {
    }
}
