/*
 * Holds a file path in a bindable Text property and lets a button fill it from a save-file dialog,
 * leaving it unchanged if the dialog is cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Runner
{
    public partial class SaveFileTextBox : UserControl
    {
        /// <summary>
        /// Registered without two-way flags, so a binding that should receive the picked path back
        /// must set its mode to TwoWay.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(SaveFileTextBox),
            new FrameworkPropertyMetadata(string.Empty));

        public SaveFileTextBox()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new CommonSaveFileDialog();
            saveFileDialog.Filters.Add(new CommonFileDialogFilter(string.Empty, "*.*"));
            // Keeps the file name exactly as typed instead of adding an extension.
            saveFileDialog.AlwaysAppendDefaultExtension = false;

            if (saveFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
                Text = saveFileDialog.FileName;
        }
    }
}
