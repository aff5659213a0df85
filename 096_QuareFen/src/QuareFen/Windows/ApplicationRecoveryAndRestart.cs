/*
 * Declares kernel32 entry points for Windows application restart and recovery. The public method
 * passes a command line and restart flags straight to RegisterApplicationRestart and returns its
 * status unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace QuareFen.Windows;

public class ApplicationRecoveryAndRestart : IApplicationRecoveryAndRestart
{
    private delegate int RecoveryDelegate (IntPtr parameterData);
    /// <summary>
    /// CharSet.Unicode marshals commandLine as UTF-16, matching the wide-character form of the API.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern uint RegisterApplicationRestart(string commandLine, IApplicationRecoveryAndRestart.RestartFlags dwFlags);

    [DllImport("kernel32.dll")]
    private static extern int RegisterApplicationRecoveryCallback(Func<IntPtr, int> recoveryCallback, IntPtr parameter, uint pingInterval, uint flags);

    [DllImport("kernel32.dll")]
    private static extern int ApplicationRecoveryInProgress(out bool canceled);

    [DllImport("kernel32.dll")]
    private static extern void ApplicationRecoveryFinished(bool success);

    [DllImport("kernel32.dll")]
    private static extern int UnregisterApplicationRecoveryCallback();

    [DllImport("kernel32.dll")]
    private static extern int UnregisterApplicationRestart();

    /// <summary>
    /// The returned value is the HRESULT as an unsigned number, where zero (S_OK) means the
    /// registration succeeded.
    /// </summary>
    public uint RegisterApplicationRestartMode(string commandLine, IApplicationRecoveryAndRestart.RestartFlags dwFlags)
    {
        return RegisterApplicationRestart(commandLine, dwFlags);
    }
}
