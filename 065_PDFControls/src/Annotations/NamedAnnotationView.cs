/*
 * Markup view for annotations drawn from a named icon set: subclasses give the category and icon
 * name, and GetIcon renders one.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDF.Controls.Annotations
{
    public abstract class NamedAnnotationView : MarkupAnnotationView
    {
        public abstract string IconName { get; set; }

        public abstract string IconCategory { get; }

        public BitmapSource GetIcon(string name, Color color, int maxWidth, int maxHeight)
        {
            // The document renders the icon tinted with the colour's RGB, dropping alpha. A zero
            // pixel pointer gives null; otherwise the pixels are read as BGRA with a stride of
            // width × 4.
            var bitmap = PagePresentationView.Page.Document.GetAnnotationIcon(IconCategory, name, new PDF.Rgb(color.R, color.G, color.B), maxWidth, maxHeight);
            if (bitmap.Pixels != System.IntPtr.Zero)
            {
                var dpi = DisplayUtils.Dpi;
                return BitmapSource.Create(bitmap.Width, bitmap.Height, dpi, dpi, PixelFormats.Bgra32, null, bitmap.Pixels, bitmap.Height * bitmap.Width * 4, bitmap.Width * 4);
            }
            else
            {
                return null;
            }
        }
    }
}
