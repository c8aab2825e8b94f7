/*
 * Collects many file paths as newline-separated lines in the bindable Text property. The button
 * appends the dialog's selection, while a drop either appends or replaces depending on Additional.
 * With Recursive set, dropped folders are expanded through ExpandToFiles into every file beneath
 * them. Every batch written ends with a newline, so a later batch starts on a fresh line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Runner
{
    /// <summary>
    /// OpenFilesTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class OpenFilesTextBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(OpenFilesTextBox), new FrameworkPropertyMetadata(string.Empty));
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// When true, dropped folders are replaced by the files they contain; when false, folder
        /// paths are written exactly as dropped.
        /// </summary>
        public static readonly DependencyProperty RecursiveProperty = DependencyProperty.Register(nameof(Recursive), typeof(bool), typeof(OpenFilesTextBox), new FrameworkPropertyMetadata(false));
        public bool Recursive
        {
            get => (bool)GetValue(RecursiveProperty);
            set => SetValue(RecursiveProperty, value);
        }

        /// <summary>
        /// Chooses append versus overwrite for drops only; the button always appends.
        /// </summary>
        public static readonly DependencyProperty AdditionalProperty = DependencyProperty.Register(nameof(Additional), typeof(bool), typeof(OpenFilesTextBox), new FrameworkPropertyMetadata(false));
        public bool Additional
        {
            get => (bool)GetValue(AdditionalProperty);
            set => SetValue(AdditionalProperty, value);
        }

        public OpenFilesTextBox()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
            dlg.Multiselect = true;

            if (dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // Appends even to existing text, and the trailing newline keeps the next batch on
                // its own line: picking a and b adds a, newline, b, newline.
                this.Text += string.Join(System.Environment.NewLine, dlg.FileNames) + System.Environment.NewLine;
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
            e.Handled = true;
        }

        private void TextBox_Drop(object sender, DragEventArgs e)
        {
            string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (paths == null)
            {
                return;
            }

            // For example, with Recursive set, dropping folder A that holds f.txt and a subfolder
            // B with g.txt writes A\f.txt and then A\B\g.txt, each followed by a newline.
            var pathLines = this.Recursive ? string.Join(System.Environment.NewLine, ExpandToFiles(paths).ToArray()) + Environment.NewLine : string.Join(Environment.NewLine, paths) + Environment.NewLine;
            
            if(this.Additional)
            {
                this.Text += pathLines;
            }
            else
            {
                this.Text = pathLines;
            }

        }

        /// <summary>
        /// Walks depth first, so a folder's direct files come before the files of its subfolders,
        /// and each subfolder recurses through this same method. Paths that are neither an existing
        /// file nor an existing folder are skipped, and an empty folder contributes nothing.
        /// </summary>
        List<string> ExpandToFiles(string[] paths)
        {
            var list = new List<string>();
            foreach (var path in paths)
            {
                if (File.Exists(path))
                {
                    list.Add(path);
                }
                else if (Directory.Exists(path))
                {
                    var files = Directory.GetFiles(path, "*", SearchOption.TopDirectoryOnly);
                    list.AddRange(ExpandToFiles(files));
                    var dirs = Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
                    list.AddRange(ExpandToFiles(dirs));
                }
            }
            return list;
        }
    }
}
