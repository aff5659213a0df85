/*
 * Manages a single scratch folder for attachment files under the user's temp directory: callers
 * get its path, which creates it on demand, and can wipe it with everything inside.
 */
#nullable enable

using System;
using System.IO;
using QuareFen.Logging;

namespace PDFApp.Attachments
{
    public static class AttachmentsStorage
    {
        private static readonly string folder = Path.Combine(Path.GetTempPath(), "PDFAttachments");
        
        public static void Delete()
        {
            if (System.IO.Directory.Exists(folder))
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(folder);
                    foreach (FileInfo file in info.GetFiles())
                    {
                        // Clears attributes such as read-only on the folder's own files, which
                        // would otherwise make the recursive delete throw.
                        file.Attributes = FileAttributes.Normal;
                    }

                    info.Delete(true);
                }
                catch (Exception e)
                {
                    // Failures are only logged, so a locked file leaves the folder in place and no
                    // error reaches the caller.
                    Log.WriteDebug("Delete_ATTACHED_FILE_from_tmp", e.Message);
                }
            }
        }
        
        /// <summary>
        /// Returns the same fixed path on every call and creates the folder only when it is absent.
        /// </summary>
        public static string GetOrCreateDirectory()
        {
            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }

            return folder;
        }
    }
}
