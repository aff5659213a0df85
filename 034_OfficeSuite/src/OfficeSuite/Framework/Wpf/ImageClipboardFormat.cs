/*
 * Image formats for clipboard content, with None for no image.
 */
namespace OfficeSuite.Framework.Wpf;

public enum ImageClipboardFormat
{
    None,
    Bitmap,
    Png,
}
