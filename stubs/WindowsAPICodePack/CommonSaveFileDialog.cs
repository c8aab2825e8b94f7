// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog (Windows API Code Pack):
// hands on to the framework's Microsoft.Win32.SaveFileDialog.
using System.Collections.Generic;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonSaveFileDialog
    {
        public List<CommonFileDialogFilter> Filters { get; } = [];
        public bool AlwaysAppendDefaultExtension { get; set; }
        public string FileName { get; private set; } = string.Empty;

        public CommonFileDialogResult ShowDialog()
        {
            var dialog = new SaveFileDialog
            {
                Filter = string.Join("|", Filters.ConvertAll(f => f.Win32Filter)),
                AddExtension = AlwaysAppendDefaultExtension,
            };
            if (dialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = dialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
