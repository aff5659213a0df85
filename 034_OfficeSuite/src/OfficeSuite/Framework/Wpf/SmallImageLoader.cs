/*
 * Loads images at the Small scale factor, whatever the system DPI is.
 */
namespace OfficeSuite.Framework.Wpf
{
    public class SmallImageLoader : BaseImageLoader
    {
        public override System.Windows.Media.Imaging.BitmapImage LoadImage(string resourceName) => LoadImageInternal(resourceName, DpiScaleFactor.Small);
    }
}
