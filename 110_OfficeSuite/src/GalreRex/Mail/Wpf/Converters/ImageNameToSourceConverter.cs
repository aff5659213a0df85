/*
 * Loads an image for a bound name through the ImageLoader property, first appending PostFix to the
 * name when PostFix is non-empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GalreRex.Framework.Wpf;
using OfficeSuite.Framework.Wpf;

namespace GalreRex.Mail.Wpf.Converters
{
    public class ImageNameToSourceConverter : IValueConverter
    {
        public IImageLoader ImageLoader { get; set; }

        public string PostFix { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string imageName = value as string;
            if (!string.IsNullOrEmpty(PostFix))
            {
                // E.g. name "inbox" with PostFix "_16" asks the loader for "inbox_16"; a
                // non-string value becomes null, so only "_16" is passed.
                imageName += PostFix;
            }
            // Without a loader the result is null.
            if (ImageLoader != null)
            {
                return ImageLoader.LoadImage(imageName);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
