using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// Loads resources and converts them to WPF entities.
    /// </summary>
    [TypeConverter(typeof(ResourceLoaderTypeConverter))]
    public interface IResourceLoader
    {
        /// <summary>
        /// Loads an image from a resource stream with the specified name.
        /// </summary>
        /// <param name="fileName">The name of the resource file.</param>
        /// <returns>An image.</returns>
        BitmapImage LoadImage(string fileName);
    }
}
