// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (Windows API Code Pack):
// hands on to the framework's Microsoft.Win32 folder and file dialogs.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public string? Title { get; set; }
        public string? InitialDirectory { get; set; }
        public IEnumerable<string> FileNames { get; private set; } = [];
        public string FileName => FileNames.First();

        public CommonFileDialogResult ShowDialog()
        {
            CommonItemDialog dialog = IsFolderPicker ? new OpenFolderDialog { Multiselect = Multiselect } : new OpenFileDialog { Multiselect = Multiselect };
            dialog.Title = Title;
            dialog.InitialDirectory = InitialDirectory;
            if (dialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileNames = dialog is OpenFolderDialog folderDialog ? folderDialog.FolderNames : ((OpenFileDialog)dialog).FileNames;
            return CommonFileDialogResult.Ok;
        }
    }
}
