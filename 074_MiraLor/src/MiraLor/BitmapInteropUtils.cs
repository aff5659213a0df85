// As this file is legacy code, it has been added to Legacy suppression file, with the exceptions for naming suppresion.
// This way, there will be no problem with generating SWIG code, and we, the developers, still get the opportunity to be aware of broader code quality issues in this file.

#pragma warning disable SA1300

using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DocumentLibrary;
using MiraLor.Utils;
using QuareFen.Wpf.Utils;

namespace MiraLor
{
    /// <summary>
    /// Turns a native bitmap into a WPF image source, so preview images can be shown in the
    /// dialogs.
    /// </summary>
    internal static class BitmapInteropUtils
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr Destination, IntPtr Source, uint Length);
        /// <summary>
        /// Returns null for a zero-sized bitmap. The cache is reused only when its pixel size
        /// matches; otherwise a new bitmap is allocated.
        /// </summary>
        internal static ImageSource DrawSkBitmapWrapper(SkBitmapWrapper bitmap, ImageSource cache = null)
        {
            if (bitmap.width() == 0 || bitmap.height() == 0)
            {
                return null;
            }
            double DPI = UIHelper.GetCurrentDPI();
            var wb = cache as WriteableBitmap;
            var result = wb != null && wb.PixelWidth == bitmap.width() && wb.PixelHeight == bitmap.height() ? wb : new WriteableBitmap(bitmap.width(), bitmap.height(), DPI, DPI, PixelFormats.Pbgra32, null);
            // The back buffer may be written only while locked, and the dirty rect must be added
            // before unlocking so WPF redraws the whole image.
            result.Lock();
            // Byte count is four per Pbgra32 pixel, e.g. 100x1 copies 400 bytes.
            CopyMemory(result.BackBuffer, bitmap.getPixels(), (uint)(bitmap.width() * bitmap.height() * 4));
            result.AddDirtyRect(new System.Windows.Int32Rect(0, 0, result.PixelWidth, result.PixelHeight));
            result.Unlock();
            return result;
        }

        /// <summary>
        /// The extension form of DrawSkBitmapWrapper, as the chart galleries call it.
        /// </summary>
        internal static ImageSource ToImageSource(this SkBitmapWrapper bitmap, ImageSource cache = null)
        {
            return DrawSkBitmapWrapper(bitmap, cache);
        }

        /// <summary>
        /// The effect galleries' form: no image where there is no bitmap (no effects editor for the selection).
        /// </summary>
        internal static ImageSource DrawWrappedBitmap(this SkBitmapWrapper bitmap)
        {
            return bitmap == null ? null : DrawSkBitmapWrapper(bitmap);
        }
    }
}
