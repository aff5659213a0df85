using System;
using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.Windows;

namespace MiraLor.Utils
{
    /// <summary>
    /// Tells whether an instance has a file open, and brings forward the window of the running instance that has a file open, as the recovery files
    /// record it, so that the file is not opened a second time.
    /// </summary>
    public static class WindowActivator
    {
        /// <summary>
        /// A file that the recovery files hold is open in the instance whose process they name, unless it
        /// is only kept for recovery.
        /// </summary>
        public static bool IsFileAlreadyOpened(FileKey fileKey, IRecoveryFilesManager recoveryFilesManager, out int processId)
        {
            FileState? state = recoveryFilesManager.GetState(fileKey);
            if (state == null || state == FileState.Recover)
            {
                processId = 0;
                return false;
            }

            processId = recoveryFilesManager.GetProcessId(fileKey);
            return true;
        }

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
