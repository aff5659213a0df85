/*
 * Loads images at the scale factor that fits the current system DPI, checked again on each load.
 */
namespace OfficeSuite.Framework.Wpf
{
    public class DpiAwareImageLoader : BaseImageLoader
    {
        public override System.Windows.Media.Imaging.BitmapImage LoadImage(string resourceName) => LoadImageInternal(resourceName, DisplaySettings.ScaleFactor);
    }
}
