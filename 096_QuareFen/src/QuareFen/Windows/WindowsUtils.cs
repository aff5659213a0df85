/*
 * Brings a process's main window to the foreground, restoring it first if it is minimized.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace QuareFen.Windows;

public class WindowsUtils
{
    const int ShowWindowRestoreCommand = 0x00000009;
    
    [DllImport("user32.dll")]
    public static extern bool IsIconic(IntPtr windowHandle);

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr windowHandle);

    [DllImport("user32.dll")]
    static extern bool ShowWindowAsync(IntPtr windowHandle, int showCommand);
    
    /// <summary>
    /// Process.GetProcessById throws ArgumentException when no process has that id, so this
    /// overload throws instead of returning false.
    /// </summary>
    public static bool BringMainWindowToFront(int processId) => BringMainWindowToFront(Process.GetProcessById(processId));
    public static bool BringMainWindowToFront(Process process) => BringWindowToFrontCore(process);
    
    private static bool BringWindowToFrontCore(Process process)
    {
        // MainWindowHandle is zero when the process has no main window, and false is returned
        // then; true only means a handle was found, not that SetForegroundWindow succeeded.
        if (process != null && process.MainWindowHandle != IntPtr.Zero)
        {
            IntPtr hWnd = process.MainWindowHandle;
            
            // prevent restoring window (showing it maximized) if already running
            if (IsIconic(hWnd))
            {
                ShowWindowAsync(hWnd, ShowWindowRestoreCommand);
            }
            
            SetForegroundWindow(hWnd);
            return true;
        }
        return false;
    }

}
