/*
 * Holds a single file path in the bindable Text property, filled either from a file-open dialog on
 * the button or by dropping files onto the text box. Either route overwrites Text, while a
 * cancelled dialog or a drop that carries no file list leaves it as it was.
 */
using System.Windows;
using System.Windows.Controls;

namespace Runner
{
    /// <summary>
    /// OpenFileTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class OpenFileTextBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(OpenFileTextBox), new FrameworkPropertyMetadata(string.Empty));
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public OpenFileTextBox()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();

            if (dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                this.Text = dlg.FileName;
            }
        }

        private void TextBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            // Marking the preview event handled keeps the text box's own drag handling from
            // resetting the effect, so file drops are accepted rather than refused.
            e.Handled = true;
        }

        private void TextBox_Drop(object sender, DragEventArgs e)
        {
            string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (paths == null)
            {
                return;
            }

            // Only the first dropped path is kept; any further paths in the same drop are
            // discarded.
            this.Text = paths[0];
        }
    }
}
