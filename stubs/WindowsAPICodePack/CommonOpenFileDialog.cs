// Stand-in for the Windows API Code Pack's folder dialog (Microsoft.WindowsAPICodePack.Dialogs),
// which no registry serves here and which needs the Windows shell's COM dialogs that Mono has not.
// Only the members filedialog calls: it shows Windows Forms' FolderBrowserDialog and hands back
// the one folder the user chose. IsFolderPicker, Multiselect and RestoreDirectory change nothing.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public string InitialDirectory { get; set; }
        public bool RestoreDirectory { get; set; }
        public IEnumerable<string> FileNames { get; private set; } = new string[0];

        public CommonFileDialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title;
                dialog.SelectedPath = InitialDirectory;
                if (dialog.ShowDialog() != DialogResult.OK) { return CommonFileDialogResult.Cancel; }
                FileNames = new[] { dialog.SelectedPath };
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
