// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (Windows API Code Pack, not served by any package
// registry): only the members SyveDex uses, shown with the Windows Forms folder and file dialogs.
using WinForms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonOpenFileDialog
    {
        public string InitialDirectory { get; set; }
        public bool IsFolderPicker { get; set; }

        /// <summary>The chosen folder (IsFolderPicker) or file after ShowDialog returned Ok.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new WinForms.FolderBrowserDialog { SelectedPath = InitialDirectory ?? "" })
                {
                    if (dialog.ShowDialog() != WinForms.DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                }
            }
            else
            {
                using (var dialog = new WinForms.OpenFileDialog { InitialDirectory = InitialDirectory ?? "" })
                {
                    if (dialog.ShowDialog() != WinForms.DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.FileName;
                }
            }
            return CommonFileDialogResult.Ok;
        }
    }
}
