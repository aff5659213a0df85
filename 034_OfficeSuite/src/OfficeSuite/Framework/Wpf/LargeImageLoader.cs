/*
 * Loads images at the Large scale factor, whatever the system DPI is.
 */
namespace OfficeSuite.Framework.Wpf
{
    public class LargeImageLoader : BaseImageLoader
    {
        public override System.Windows.Media.Imaging.BitmapImage LoadImage(string resourceName) => LoadImageInternal(resourceName, DpiScaleFactor.Large);
    }
}
