/*
 * Adds a file path, empty by default, and an image format to RtfImageInfo.
 */
using System.Drawing.Imaging;
using System.IO;

namespace OfficeSuite.Organizer.Import.Pst.RtfToHtml;

internal class ImageInfo : RtfImageInfo
{
    public string Path { get; internal set; } = string.Empty;
    public ImageFormat ImageFormat { get; internal set; }
}
