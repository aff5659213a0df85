using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiraLor
{
    /// <summary>
    /// Reads an image of the application's resources by its key, and writes a bitmap to a PNG file.
    /// </summary>
    public static class ResourceImageExtensions
    {
        /// <summary>
        /// The image under the key (merged dictionaries included), or null when there is none.
        /// </summary>
        public static ImageSource Image(this ResourceDictionary resources, string key)
        {
            return resources[key] as ImageSource;
        }

        /// <summary>
        /// Writes the bitmap as PNG, replacing a file of the same path.
        /// </summary>
        public static void SaveAsPicture(this BitmapSource bitmap, string filePath)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            using (var stream = File.Create(filePath))
            {
                encoder.Save(stream);
            }
        }
    }
}
