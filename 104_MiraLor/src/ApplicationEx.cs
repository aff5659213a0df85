using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MiraLor.Utils.Products;

namespace MiraLor
{
    /// <summary>
    /// What the running application is called where its settings and data are kept.
    /// </summary>
    public static class ApplicationEx
    {
        /// <summary>
        /// The registry name of the product that <see cref="ProductIdentifier"/> names.
        /// </summary>
        public static string AppRegistryName => new ProductIdentifier().Identify().RegistryName;

        /// <summary>
        /// The folder of the application's own data files under the application data directory (LocalAppData's).
        /// </summary>
        public static string ConfigurationUserDataPath => new FileSystemInteractions.LocalAppData(AppRegistryName).ConfigurationUserDataPath;

        /// <summary>
        /// The image of the file at the path, read when it is first shown (a template's preview).
        /// </summary>
        public static ImageSource GetImageSourceOnDemand(string filePath)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(filePath, UriKind.RelativeOrAbsolute);
            image.CacheOption = BitmapCacheOption.OnDemand;
            image.CreateOptions = BitmapCreateOptions.DelayCreation;
            image.EndInit();
            return image;
        }
    }
}
