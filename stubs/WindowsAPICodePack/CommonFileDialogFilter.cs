// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter (Windows API Code Pack).
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonFileDialogFilter
    {
        private readonly string displayName;
        private readonly string extensionList;

        public CommonFileDialogFilter(string rawDisplayName, string extensionList)
        {
            displayName = rawDisplayName;
            this.extensionList = extensionList;
        }

        /// <summary>
        /// The "name (patterns)|patterns" pair that Microsoft.Win32's Filter takes.
        /// </summary>
        internal string Win32Filter => $"{displayName} ({extensionList})|{extensionList}";
    }
}
