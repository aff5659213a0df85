using NativeWrappers;
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SynchronizerApp.Media
{
    /// <summary>
    /// Gets shell icons by path or attributes through SHGetFileInfo.
    /// </summary>
    public class SystemIconLoader
    {
        /// <summary>
        /// Get an icon from file or folder
        /// </summary>
        /// <param name="name">full path of the file or folder</param>
        /// <param name="size">size of the icon</param>
        /// <param name="linkOverlay">should the icon have a link overlay</param>
        /// <param name="isDirectory">is the given path a directory</param>
        public ImageSource? Load(string name, IconSize size, bool linkOverlay, bool isDirectory)
        {
            var shinfo = new Shell32.SHFILEINFO();

            // With USEFILEATTRIBUTES the path need not exist; the icon comes from the name and the
            // attributes passed.
            Shell32.SHGFI flags = Shell32.SHGFI.SHGFI_ICON | Shell32.SHGFI.SHGFI_USEFILEATTRIBUTES;

            if (linkOverlay)
            {
                flags |= Shell32.SHGFI.SHGFI_LINKOVERLAY;
            }

            var fileAttribute = Shell32.SHGFI.SHGFI_NORMAL;

            if (isDirectory)
            {
                fileAttribute |= Shell32.SHGFI.SHGFI_DIRECTORY;
            }

            // Only Small maps to the small shell icon; every other size gets the large one.
            if (size == IconSize.Small)
            {
                flags |= Shell32.SHGFI.SHGFI_SMALLICON;
            }
            else
            {
                flags |= Shell32.SHGFI.SHGFI_LARGEICON;
            }

            // The return value is ignored; success is judged by hIcon below.
            _ = Shell32.SHGetFileInfo(name, (uint)fileAttribute, ref shinfo,
                (uint)Marshal.SizeOf(shinfo), flags);

            try
            {
                if (shinfo.hIcon != nint.Zero)
                {
                    // The bitmap is a copy, so the handle can be destroyed in the finally block.
                    return Imaging.CreateBitmapSourceFromHIcon(shinfo.hIcon, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
            }
            finally
            {
                // Cleanup
                _ = Shell32.DestroyIcon(shinfo.hIcon);
            }

            // Returned when the shell gave no icon.
            return null;
        }
    }
}
