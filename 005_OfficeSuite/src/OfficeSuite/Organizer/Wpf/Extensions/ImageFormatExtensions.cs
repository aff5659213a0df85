using System.Drawing.Imaging;

namespace OfficeSuite.Organizer.Wpf.Extensions;

/// <summary>
/// Extension methods for working with image formats.
/// </summary>
public static class ImageFormatExtensions
{

    /// <summary>
    /// Gets the mime type associated with the specified <see cref="ImageFormat"/>.
    /// </summary>
    /// <param name="imageFormat">The image format from which the MIME type is derived.</param>
    /// <returns>The MIME type string corresponding to the given image format, or an empty string if not found.</returns>
    public static string GetMimeType(this ImageFormat imageFormat)
    {
        var mimeType = string.Empty;
        // Only encoders are searched, so a format that can be decoded but has no encoder (such as
        // an icon or metafile format) yields an empty string rather than a MIME type.
        var codec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(codec => codec.FormatID == imageFormat.Guid);

        if (codec is not null)
        {
            mimeType = codec.MimeType;
        }

        return mimeType;
    }

}
