using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Spreadsheet
{
    internal static partial class SheetsResources
    {
        /// <summary>
        /// Lays the image out at the given size and renders it into a bitmap of that size times the scale, at the
        /// matching DPI, so the icon stays sharp on a scaled screen.
        /// </summary>
        static BitmapSource ConvertImageToBitmapImage(Image img, int width, int height, double scale)
        {
            img.Width = width;
            img.Height = height;
            img.Measure(new Size(width, height));
            img.Arrange(new Rect(0, 0, width, height));
            img.UpdateLayout();

            var bitmap = new RenderTargetBitmap(
                (int)Math.Ceiling(width * scale),
                (int)Math.Ceiling(height * scale),
                96 * scale,
                96 * scale,
                PixelFormats.Pbgra32);
            bitmap.Render(img);
            return bitmap;
        }
    }
}
