/*
 * Loads images at the Medium scale factor, whatever the system DPI is.
 */
namespace OfficeSuite.Framework.Wpf
{
    public class MediumImageLoader : BaseImageLoader
    {
        public override System.Windows.Media.Imaging.BitmapImage LoadImage(string resourceName) => LoadImageInternal(resourceName, DpiScaleFactor.Medium);
    }
}
