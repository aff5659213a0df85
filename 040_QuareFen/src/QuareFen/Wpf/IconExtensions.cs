using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuareFen.Wpf
{
    public static class IconExtensions
    {
        /// <summary>The icon as a WPF image, at the size that the icon was loaded with.</summary>
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            BitmapSource image = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            image.Freeze();
            return image;
        }
    }
}
