using System;
using System.Runtime.InteropServices;
using System.Text;
using NativeWrappers.Shell.Structs;

namespace NativeWrappers
{
    /// <summary>
    /// Functions of the Windows shell library, shell32.dll.
    /// </summary>
    public static class Shell32
    {
        /// <summary>
        /// Reads or writes a folder's desktop.ini settings; flags 1 reads, 2 or 3 write.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetSetFolderCustomSettings(ref LPSHFOLDERCUSTOMSETTINGS pfcs, string pszPath, uint dwReadWrite);

        /// <summary>
        /// The icon of the file, or of the program that opens it; the caller frees it with DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ExtractAssociatedIconW(IntPtr hInst, StringBuilder pszIconPath, ref uint piIcon);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
