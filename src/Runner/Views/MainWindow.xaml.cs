/*
 * Code-behind for the main window: it keeps a text box scrolled to its newest text and closes the
 * window from a menu click handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Runner.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            textBox.ScrollToEnd();
        }

        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
