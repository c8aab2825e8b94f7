// Stand-in for Prism.Services.Dialogs.IDialogResult (Prism library).
namespace Prism.Services.Dialogs
{
    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }
}
