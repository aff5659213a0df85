using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;

namespace OfficeSuite.Framework.Wpf;

public class ImageUtils
{     
    public static Task<ImageStreamResult> GetImageStreamAsync(string imagePath)
    {
        // Runs on the thread pool, so reading and decoding the file stay off the calling thread.
        return Task.Run(() =>
        {
            // A missing or undecodable file throws inside the task, which then faults.
            using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
            using (var image = Image.FromStream(fileStream))
            {
                var memoryStream = new MemoryStream();
                ImageFormat format;

                // Access RawFormat from the Image object, not the stream
                if (image.RawFormat.Guid == ImageFormat.Gif.Guid ||
                    image.RawFormat.Guid == ImageFormat.Jpeg.Guid ||
                    image.RawFormat.Guid == ImageFormat.Png.Guid)
                {
                    // GIF, JPEG and PNG keep their original file bytes without re-encoding.
                    format = image.RawFormat;
                    // Image.FromStream has already read the file, so the stream must be rewound
                    // before copying.
                    fileStream.Position = 0; // Reset the stream position before copying
                    fileStream.CopyTo(memoryStream);
                }
                else
                {
                    // Any other format is re-encoded as PNG.
                    format = ImageFormat.Png;
                    image.Save(memoryStream, format); // Save the image from the Image object
                }

                // Rewound so the caller reads from the start. The caller owns and disposes the
                // stream.
                memoryStream.Position = 0;
                return new ImageStreamResult(memoryStream, format);
            }
        });
    }

}

/// <summary>
/// Represents the result of the GetImageStreamAsync method, including the image stream and its format.
/// </summary>
public class ImageStreamResult
{
    public ImageStreamResult(MemoryStream stream, ImageFormat format)
    {
        Stream = stream;
        Format = format;
    }

    public MemoryStream Stream { get; }
    public ImageFormat Format { get; }
}
