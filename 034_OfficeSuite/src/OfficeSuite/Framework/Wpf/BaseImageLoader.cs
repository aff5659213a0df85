using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// Loads images from ImagesPath inside the resource assembly ResourceAssemblyName; derived
    /// loaders choose the scale.
    /// </summary>
    public abstract class BaseImageLoader : IImageLoader
    {
        public string ImagesPath { get; set; }

        public string ResourceAssemblyName { get; set; }

        public abstract BitmapImage LoadImage(string resourceName);

        protected BitmapImage LoadImageInternal(string resourceName, DpiScaleFactor scaleFactor)
        {
            return new BitmapImage(new ResourceImage(ImagesPath).CreateImageUri(resourceName, ResourceAssemblyName, scaleFactor));
        }
    }
}
