using System;
using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.Windows;

namespace MiraLor.Utils
{
    /// <summary>
    /// Brings forward the window of the running instance that has a file open, as the recovery files
    /// record it, so that the file is not opened a second time.
    /// </summary>
    public static class WindowActivator
    {
        /// <returns>True when an instance has the file open and its window was brought forward.</returns>
        public static bool TryActivateOpenedFile(FileKey fileKey, IRecoveryFilesManager recoveryFilesManager)
        {
            if (!recoveryFilesManager.Contains(fileKey))
                return false;

            try
            {
                return WindowsUtils.BringMainWindowToFront(recoveryFilesManager.GetProcessId(fileKey));
            }
            catch (ArgumentException)
            {
                // The instance that had it open has ended.
                return false;
            }
        }
    }
}
