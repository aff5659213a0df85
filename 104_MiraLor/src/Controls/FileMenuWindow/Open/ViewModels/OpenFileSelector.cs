/*
 * Wraps the standard open-file dialog for picking one or several files under a given filter. The
 * dialog starts in a given folder, or in the folder of the last picked file, when a store is
 * supplied. Every successful pick writes back to the store's last-used path. All public methods
 * funnel into TryGetFileNamesCore, which returns false with null output on cancel.
 */
using System.IO;
using Microsoft.Win32;

namespace MiraLor.FileDialogs
{
    internal class OpenFileSelector
    {
        /// <summary>
        /// May be null; every use checks for that, and then nothing is remembered.
        /// </summary>
        private readonly FileDialogStore store;

        public OpenFileSelector(FileDialogStore store)
        {
            this.store = store;
        }

        /// <summary>
        /// Opens in the folder of the store's last used file, and keeps the chosen file there.
        /// </summary>
        public bool TryGetFileName(string filter, out string fileName)
        {
            string lastUsed = store?.LastUsedFilePath;
            // An empty value, or one that is already a directory, is used as-is; otherwise the
            // file's folder is taken. For example, "C:\Docs\a.txt" gives "C:\Docs". A null store
            // yields null here, and the dialog then opens at its default location.
            string initialDirectory = string.IsNullOrEmpty(lastUsed) || Directory.Exists(lastUsed) ? lastUsed : Path.GetDirectoryName(lastUsed);
            bool result = TryGetFileNamesCore(filter, initialDirectory, false, out string[] fileNames);
            // Index 0 is read only on success, when the dialog has returned at least one name.
            fileName = result ? fileNames[0] : null;
            return result;
        }

        public bool TryGetFileNameFromInitialDirectory(string filter, string initialDirectory, out string fileName)
        {
            bool result = TryGetFileNamesCore(filter, initialDirectory, false, out string[] fileNames);
            fileName = result ? fileNames[0] : null;
            return result;
        }

        /// <summary>
        /// Multiselect is on here, so the array may hold several paths.
        /// </summary>
        public bool TryGetFileNamesFromInitialDirectory(string filter, string initialDirectory, out string[] fileNames)
        {
            return TryGetFileNamesCore(filter, initialDirectory, true, out fileNames);
        }

        private bool TryGetFileNamesCore(string filter, string initialDirectory, bool multiselect, out string[] fileNames)
        {
            var dialog = new OpenFileDialog { Filter = filter, Multiselect = multiselect };
            // A missing or nonexistent folder is skipped instead of being handed to the dialog.
            if (Directory.Exists(initialDirectory))
            {
                dialog.InitialDirectory = initialDirectory;
            }

            // ShowDialog returns a nullable bool; both false and null count as cancel.
            if (dialog.ShowDialog() == true)
            {
                fileNames = dialog.FileNames;
                if (store != null)
                {
                    // FileName is the first selected file, so with several selected only the first
                    // is remembered.
                    store.LastUsedFilePath = dialog.FileName;
                }

                return true;
            }

            fileNames = null;
            return false;
        }
    }
}
