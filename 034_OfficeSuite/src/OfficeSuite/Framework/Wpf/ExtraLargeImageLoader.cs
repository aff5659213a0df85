/*
 * Loads images at the ExtraLarge scale factor, whatever the system DPI is.
 */
namespace OfficeSuite.Framework.Wpf
{
    public class ExtraLargeImageLoader : BaseImageLoader
    {
        public override System.Windows.Media.Imaging.BitmapImage LoadImage(string resourceName) => LoadImageInternal(resourceName, DpiScaleFactor.ExtraLarge);
    }
}
