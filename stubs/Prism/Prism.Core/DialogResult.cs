// Stand-in for Prism.Services.Dialogs.DialogResult (Prism library).
namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Holds only the button result; Prism's DialogResult also holds dialog parameters.
    /// </summary>
    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public ButtonResult Result { get; }
    }
}
