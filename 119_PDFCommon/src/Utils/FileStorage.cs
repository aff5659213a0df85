/*
 * Manages a per-subclass folder under the user's temp directory. Subclasses name the folder
 * through Folder, GetOrCreateDirectory returns its full path and creates it when absent, and
 * Delete removes it together with its contents.
 */
using QuareFen.Logging;
using System;
using System.IO;

namespace PDFCommon.Utils
{
    public abstract class FileStorage
    {

        private readonly String tempPath = Path.GetTempPath();

        public abstract String Folder { get; }

        public void Delete()
        {
            // Combine the base folder with our specific folder....
            string specificFolder = Path.Combine(tempPath, Folder);

            // Check if folder exists and if so, be prepared to handle errors
            if (Directory.Exists(specificFolder))
            {
                try
                {
                    DirectoryInfo fileStorage = new DirectoryInfo(specificFolder);

                    // Clears attributes such as read-only, which would make the recursive delete
                    // fail; only top-level files are reset, so files in subfolders keep theirs.
                    foreach (var file in fileStorage.GetFiles())
                    {
                        file.Attributes = FileAttributes.Normal;
                    }

                    fileStorage.Delete(true);
                }
                catch (Exception ex)
                {
                    // Failures are logged at debug level and not rethrown, so a locked file simply
                    // leaves the folder in place.
                    Log.WriteDebug(nameof(FileStorage), "Delete temp files from {0} - faild with ex: {1}", Folder, ex.Message);
                }
            }
        }

        public string GetOrCreateDirectory()
        {
            String specificFolder = Path.Combine(tempPath, Folder);
            if (!Directory.Exists(specificFolder))
            {
                Directory.CreateDirectory(specificFolder);
            }
            return specificFolder;
        }
    }
}
