using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NetSparkle
{
    /// <summary>
    /// Activates a window (if running)
    /// </summary>
    public class WindowActivator
    {
        /// <summary>
        /// Win32 show command that restores a minimized window.
        /// </summary>
        private const int ShowWindowRestoreCommand = 9;

        [DllImport("user32.dll")]
        private  static extern bool SetForegroundWindow(IntPtr windowHandle);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr windowHandle, int showCommand);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr windowHandle);

        /// <summary>
        /// Brings the window up, either from minimized state or if hidden behind other windows
        /// </summary>
        /// <param name="processId">process of the window that should be brought up</param>
        public bool BringWindowToFront(int processId)
        {
            Process process;
            try
            {
                process = Process.GetProcessById(processId);
            }
            catch (ArgumentException)
            {
                return false;
            }

            if (process != null)
            {
                var handle = process.MainWindowHandle;
                if (IsIconic(handle))
                {
                    // Restore is requested only for a minimized window, so a window that is merely
                    // behind others keeps its size and position. The call is asynchronous and may
                    // not have finished before the foreground request runs.
                    ShowWindowAsync(handle, ShowWindowRestoreCommand);
                }

                SetForegroundWindow(handle);

                // Returns true without checking whether the native calls succeeded, and also when
                // the process has no main window.
                return true;
            }

            return false;
        }
    }
}
