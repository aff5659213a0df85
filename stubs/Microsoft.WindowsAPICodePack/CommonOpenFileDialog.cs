// Stand-in for the Windows API Code Pack's CommonOpenFileDialog (not served): only the members the suite calls,
// handing on to WinForms' FolderBrowserDialog (folder picker) or OpenFileDialog, owned by the given window.
using System;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public string Title { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool IsFolderPicker { get; set; }

        public string DefaultDirectory { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog(Window ownerWindow)
        {
            var owner = new Owner(ownerWindow != null ? new WindowInteropHelper(ownerWindow).Handle : IntPtr.Zero);
            Forms.DialogResult result;
            if (IsFolderPicker)
            {
                using var dialog = new Forms.FolderBrowserDialog { Description = Title, SelectedPath = DefaultDirectory ?? string.Empty };
                result = dialog.ShowDialog(owner);
                FileName = dialog.SelectedPath;
            }
            else
            {
                using var dialog = new Forms.OpenFileDialog { Title = Title, InitialDirectory = DefaultDirectory ?? string.Empty, CheckPathExists = EnsurePathExists };
                result = dialog.ShowDialog(owner);
                FileName = dialog.FileName;
            }

            return result == Forms.DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        // The real dialog is disposable; the WinForms dialogs here are released in ShowDialog.
        public void Dispose()
        {
        }

        private sealed class Owner : Forms.IWin32Window
        {
            public Owner(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
