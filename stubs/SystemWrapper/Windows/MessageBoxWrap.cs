// Stand-in for SystemWrapper's MessageBoxWrap: hands on to WPF's MessageBox.
using System.Windows;
using SystemInterface.Windows;

namespace SystemWrapper.Windows
{
    public class MessageBoxWrap : IMessageBox
    {
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
