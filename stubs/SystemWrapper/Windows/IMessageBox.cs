// Stand-in for SystemInterface's IMessageBox: the message box call the test runner makes.
using System.Windows;

namespace SystemInterface.Windows
{
    public interface IMessageBox
    {
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }
}
