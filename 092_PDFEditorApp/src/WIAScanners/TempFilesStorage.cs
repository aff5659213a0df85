/*
 * Manages one shared scratch folder under the system temp path. GetOrCreateDirectory returns its
 * path and creates the folder if it is missing, and Delete removes the folder with all of its
 * contents.
 */
using QuareFen.Logging;
using PDFCommon.Utils;
using System;
using System.IO;

namespace PDFEditorApp.WIAScanners
{
    public class TempFilesStorage
    {
        static readonly string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PDFTempFilesStorage");

        /// <summary>
        /// Attributes of the top-level files are reset to Normal so read-only files do not block
        /// the recursive delete; any failure is only logged at debug level, and the folder may
        /// remain.
        /// </summary>
        public static void Delete()
        {
            if (Directory.Exists(folder))
            {
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(folder);
                    foreach (FileInfo fi in dir.GetFiles())
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }

                    dir.Delete(true);
                }
                catch (Exception ex)
                {
                    Log.WriteDebug("Delete_SCANNED_FILE_from_tmp", ex.Message);
                }
            }
        }

        public static string GetOrCreateDirectory()
        {
            if (Directory.Exists(folder) == false)
            {
                Directory.CreateDirectory(folder);
            }
           
            return folder;
        }
    }
}
