using System.IO;

namespace MiraLor.Utils
{
    /// <summary>
    /// Questions about files on disk.
    /// </summary>
    public static class FilesHelper
    {
        /// <summary>
        /// Whether another process holds the file so that it cannot be opened for writing. With
        /// allowReadSharing, a process that only reads the file does not count.
        /// </summary>
        public static bool IsLocked(string filePath, bool allowReadSharing)
        {
            if (!File.Exists(filePath))
                return false;

            try
            {
                using (new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, allowReadSharing ? FileShare.Read : FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
