/*
 * Declares message boxes with growing sets of options and a folder picker, using its own result,
 * button and icon enums rather than a UI framework's.
 */
namespace Runner
{
    public interface IWindowsDialogService
    {
        MessageBoxResult Show(string message);

        MessageBoxResult Show(string message, string caption);

        MessageBoxResult Show(string message, string caption, MessageBoxButton button);

        MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// Takes a dialog title and a starting folder and returns a string.
        /// </summary>
        string OpenFolderDialog(string title, string initialDirectory);
    }

    public enum MessageBoxResult
    {
        No,
        OK,
        Cancel,
        None,
        Yes
    }

    public enum MessageBoxButton
    {
        YesNo,
        YesNoCancel,
        OK,
        OKCancel
    }

    public enum MessageBoxImage
    {
        Error,
        Stop,
        Information,
        Exclamation
    }
}
