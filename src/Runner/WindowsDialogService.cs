/*
 * Adapts the application's own message box and folder dialog requests to WPF's MessageBox and the
 * Windows API Code Pack folder picker. Each Show overload converts the application's button and
 * icon values to WPF's, shows the box, then converts WPF's result back, so callers never handle
 * WPF types. Values with no mapping fall back to a default instead of throwing.
 */
using Newtonsoft.Json.Linq;

namespace Runner
{
    public class WindowsDialogService : IWindowsDialogService
    {
        public MessageBoxResult Show(string message)
        {
            // The shorter overloads leave buttons and icon to WPF's defaults, which is a single OK
            // button with no icon.
            return convertMessageBoxResult(System.Windows.MessageBox.Show(message));
        }

        public MessageBoxResult Show(string message, string caption)
        {
            return convertMessageBoxResult(System.Windows.MessageBox.Show(message, caption));
        }

        public MessageBoxResult Show(string message, string caption, MessageBoxButton button)
        {
            return convertMessageBoxResult(System.Windows.MessageBox.Show(message, caption, convertMessageBoxButton(button)));
        }

        public MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Button and icon are converted separately, so an unmapped icon still keeps the
            // requested buttons.
            return convertMessageBoxResult(System.Windows.MessageBox.Show(message, caption, convertMessageBoxButton(button), convertMessageBoxIcon(icon)));
        }

        /// <summary>
        /// Returns the chosen folder's full path, or null when the user cancels or closes the
        /// picker.
        /// </summary>
        public string? OpenFolderDialog(string title, string initialDirectory)
        {
            var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog()
            {
                IsFolderPicker = true,
                Title = title,
                InitialDirectory = initialDirectory,
            };

            // ShowDialog blocks until the picker closes, and any result other than Ok counts as no
            // choice.
            if (dialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                return dialog.FileName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Any button value other than the four listed falls back to a single OK button.
        /// </summary>
        private System.Windows.MessageBoxButton convertMessageBoxButton(MessageBoxButton button)
        {
            if (button == MessageBoxButton.OK)
            {
                return System.Windows.MessageBoxButton.OK;
            }
            else if (button == MessageBoxButton.OKCancel)
            {
                return System.Windows.MessageBoxButton.OKCancel;
            }
            else if (button == MessageBoxButton.YesNo)
            {
                return System.Windows.MessageBoxButton.YesNo;
            }
            else if (button == MessageBoxButton.YesNoCancel)
            {
                return System.Windows.MessageBoxButton.YesNoCancel;
            }
            else
            {
                return System.Windows.MessageBoxButton.OK;
            }
        }

        /// <summary>
        /// Only Stop, Information and Exclamation are mapped one to one; any other icon is shown as
        /// Stop.
        /// </summary>
        private System.Windows.MessageBoxImage convertMessageBoxIcon(MessageBoxImage icon)
        {
            if (icon == MessageBoxImage.Stop)
            {
                return System.Windows.MessageBoxImage.Stop;
            }
            else if (icon == MessageBoxImage.Information)
            {
                return System.Windows.MessageBoxImage.Information;
            }
            else if (icon == MessageBoxImage.Exclamation)
            {
                return System.Windows.MessageBoxImage.Exclamation;
            }
            else
            {
                return System.Windows.MessageBoxImage.Stop;
            }
        }

        /// <summary>
        /// Yes, No, OK and Cancel map to the same names; any other WPF result, including None,
        /// becomes None.
        /// </summary>
        private MessageBoxResult convertMessageBoxResult(System.Windows.MessageBoxResult result)
        {
            if (result == System.Windows.MessageBoxResult.No)
            {
                return MessageBoxResult.No;
            }
            else if (result == System.Windows.MessageBoxResult.OK)
            {
                return MessageBoxResult.OK;
            }
            else if (result == System.Windows.MessageBoxResult.Cancel)
            {
                return MessageBoxResult.Cancel;
            }
            else if (result == System.Windows.MessageBoxResult.Yes)
            {
                return MessageBoxResult.Yes;
            }
            else
            {
                return MessageBoxResult.None;
            }
        }
    }
}
