using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace QuareFen.Wpf.Imaging
{
    public enum ImageType
    {
        Xaml,
        PngImageType
    }

    /// <summary>Whether an image stands in the suite's shared image assembly or in another one.</summary>
    public enum ImageLocation
    {
        Internal,
        External
    }

    /// <summary>The name of an image and where its file stands.</summary>
    public class ImageMoniker
    {
        public ImageMoniker(string name, string source)
            : this(name, source, ImageType.Xaml, ImageLocation.Internal)
        {
        }

        public ImageMoniker(string name, string source, ImageType imageType, ImageLocation imageLocation)
        {
            Name = name;
            Source = new Uri(source, UriKind.RelativeOrAbsolute);
            ImageType = imageType;
            ImageLocation = imageLocation;
        }

        public string Name { get; }

        public Uri Source { get; }

        public ImageType ImageType { get; }

        public ImageLocation ImageLocation { get; }
    }

    /// <summary>The images of a theme, each an ImageMoniker under its name.</summary>
    public class ImageResourceDictionary : ResourceDictionary
    {
    }

    /// <summary>
    /// Makes the images that the monikers name: an application gives the bitmap for a moniker, or,
    /// when it has none, an image found another way.
    /// </summary>
    public abstract class ImageLibrary
    {
        protected abstract BitmapSource LoadBitmapImage(ImageMoniker imageMoniker);

        protected virtual object LoadImageFallback(string monikerKey, FrameworkElement frameworkElement)
        {
            return null;
        }
    }
}
