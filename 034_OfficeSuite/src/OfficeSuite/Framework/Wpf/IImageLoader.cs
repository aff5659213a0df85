using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// Loads an image by its resource name.
    /// </summary>
    public interface IImageLoader
    {
        BitmapImage LoadImage(string resourceName);
    }
}
