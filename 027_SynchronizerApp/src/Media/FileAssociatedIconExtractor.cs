/*
 * Gets the shell icon associated with a file and converts it to a WPF image, returning null when
 * the shell supplies no icon handle.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using NativeWrappers;

namespace SynchronizerApp.Media
{
    public class FileAssociatedIconExtractor : IFileAssociatedIconExtractor
    {
        public ImageSource Extract(string filePath)
        {
            uint exe_index = 0u;

            // The native call takes a writable buffer and may write a path back into it, so it
            // gets a 260-character StringBuilder instead of a plain string.
            StringBuilder builder = new StringBuilder(260);
            builder.Append(filePath);

            IntPtr hicon = Shell32.ExtractAssociatedIconW(IntPtr.Zero, builder, ref exe_index);

            if (hicon != IntPtr.Zero)
            {
                try
                {
                    return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hicon, Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // The native icon handle is released in finally, whether the conversion
                    // succeeds or throws.
                    Shell32.DestroyIcon(hicon);
                }
            }
            else
            {
                return null;
            }
        }
    }
}
