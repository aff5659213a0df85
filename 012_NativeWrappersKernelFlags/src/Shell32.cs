using System.Runtime.InteropServices;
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
    }
}
