using System.Diagnostics;

namespace NativeWrappers.Shell
{
    /// <summary>
    /// Opens the file explorer on the folder that holds a file or folder, with that item selected.
    /// </summary>
    public static class ShowSelectedInExplorer
    {
        public static void FileOrFolder(string path, bool isFolder)
        {
            // A folder is shown selected in its parent, as a file is; the explorer's /select
            // switch does both.
            Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{path}\"") { UseShellExecute = true });
        }
    }
}
