using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using NativeWrappers.Framework.ErrorCodes;

namespace NativeWrappers
{
    /// <summary>
    /// Functions of the Windows kernel library, kernel32.dll.
    /// </summary>
    public static class Kernel32
    {
        /// <summary>
        /// Opens a file or, with the backup-semantics flag, a directory; an invalid handle and the
        /// last Win32 error tell of a failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, FileShare shareMode, IntPtr securityAttributes,
            uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// Asks Windows to restart the process with the given command line after an update or a reboot.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern HRESULT RegisterApplicationRestart(string commandLine, int flags);

        [DllImport("kernel32.dll")]
        public static extern HRESULT UnregisterApplicationRestart();

        /// <summary>
        /// The command line and options that the process registered for its restart; with no buffer, only its size.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern HRESULT GetApplicationRestartSettings(IntPtr process, string commandLine, ref int size,
            out MiraLor.ApplicationRestart.RestartOptions options);
    }
}
