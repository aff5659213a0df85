using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiraLor.Wpf.Utils
{
    /// <summary>
    /// The PDF windows' own cursors: the .cur files shipped in the library (Resources/Cursors,
    /// embedded as OfficeSuite.Cursors.NAME), and cursors drawn from a visual such as a stamp preview.
    /// </summary>
    public static class CursorUtils
    {
        /// <summary>Loads the named cursor into cursor the first time; later calls hand back the same one.</summary>
        public static Cursor EnsureCursor(ref Cursor cursor, string name)
        {
            if (cursor == null)
            {
                using (var stream = typeof(CursorUtils).Assembly.GetManifestResourceStream("OfficeSuite.Cursors." + name))
                    cursor = new Cursor(stream ?? throw new FileNotFoundException("No cursor resource " + name, name));
            }

            return cursor;
        }

        /// <summary>
        /// The element drawn at size (device pixels) as a cursor whose hot spot is its centre: the
        /// image goes into a .cur file (one PNG image), which WPF reads from a stream.
        /// </summary>
        public static Cursor CreateCursor(FrameworkElement element, Size size)
        {
            int width = System.Math.Max(1, System.Math.Min(256, (int)System.Math.Ceiling(size.Width)));
            int height = System.Math.Max(1, System.Math.Min(256, (int)System.Math.Ceiling(size.Height)));

            element.Measure(new Size(width, height));
            element.Arrange(new Rect(0, 0, width, height));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);

            var png = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(png);

            var cur = new MemoryStream();
            var writer = new BinaryWriter(cur);
            writer.Write((short)0);                      // reserved
            writer.Write((short)2);                      // type: cursor
            writer.Write((short)1);                      // one image
            writer.Write((byte)(width == 256 ? 0 : width));
            writer.Write((byte)(height == 256 ? 0 : height));
            writer.Write((byte)0);                       // no palette
            writer.Write((byte)0);
            writer.Write((short)(width / 2));            // hot spot
            writer.Write((short)(height / 2));
            writer.Write((int)png.Length);
            writer.Write(22);                            // the image follows the 6 + 16 byte header
            png.WriteTo(cur);
            writer.Flush();
            cur.Position = 0;
            return new Cursor(cur);
        }
    }
}
