using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace OfficeSuite.Interop
{
    /// <summary>
    /// Shows saved files to the user in Windows Explorer.
    /// </summary>
    public static class WindowsExplorer
    {
        /// <summary>
        /// Opens the folder with the first of the given files selected, or the folder alone when
        /// no file is given.
        /// </summary>
        public static void OpenFolderAndSelectFiles(string folderPath, IEnumerable<string> files)
        {
            var file = files?.FirstOrDefault();
            var arguments = file is null ? $"\"{folderPath}\"" : $"/select,\"{Path.Combine(folderPath, file)}\"";
            Process.Start("explorer.exe", arguments);
        }
    }
}
