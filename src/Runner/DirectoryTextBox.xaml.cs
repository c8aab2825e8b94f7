/*
 * Holds a folder path in the bindable Text property and lets the user replace it through a folder
 * picker. The picker opens in the current folder when Text names one that exists, and any result
 * other than Ok leaves Text unchanged.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Runner
{
    /// <summary>
    /// DirectoryTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class DirectoryTextBox : UserControl
    {
        /// <summary>
        /// Registered without BindsTwoWayByDefault, so a binding must be declared TwoWay for picked
        /// paths to reach its source.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(DirectoryTextBox), new FrameworkPropertyMetadata(string.Empty));
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public DirectoryTextBox()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
            dlg.IsFolderPicker = true;

            if (this.Text != string.Empty && Directory.Exists(this.Text))
            {
                dlg.InitialDirectory = this.Text;
            }

            if (dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                this.Text = dlg.FileName;
            }
        }
    }
}
