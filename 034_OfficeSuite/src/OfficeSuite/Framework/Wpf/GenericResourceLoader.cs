using QuareFen.Wpf;
using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// A bridge from UWE resources to common framework code.
    /// </summary>
    public class GenericResourceLoader : IResourceLoader
    {
        private IImageLoader ImageLoader { get; set; }

        /// <summary>
        /// Passes resourceName through unchanged to ImageLoader.
        /// </summary>
        public BitmapImage LoadImage(string resourceName)
        {
            return ImageLoader.LoadImage(resourceName);
        }
    }
}
