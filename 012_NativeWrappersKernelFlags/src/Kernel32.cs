using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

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
    }
}
