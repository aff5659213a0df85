/*
 * Declares the Win32 and OLE entry points and constants for shell file drag and drop: reading
 * names from an HDROP, releasing storage media, and registering or revoking a window's drop
 * target.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Runtime.InteropServices.ComTypes;

namespace OfficeSuite.Mail.Ole32
{
    public class NativeMethods
    {
        /// <summary>
        /// Standard clipboard format number for a list of dropped files.
        /// </summary>
        public const int CF_HDROP = 15;

        public const int S_OK = 0;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int DragQueryFile(HandleRef hDrop, int iFile, [Out] StringBuilder lpszFile, int cch);

        [DllImport("ole32.dll")]
        internal static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("user32.dll")]
        public static extern IntPtr GetFocus();

        [DllImport("ole32.dll")]
        public static extern int RevokeDragDrop(IntPtr hwnd);

        [DllImport("ole32.dll")]
        public static extern int RegisterDragDrop(IntPtr hwnd, IDropTarget pDropTarget);
    }
}
