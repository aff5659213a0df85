/*
 * Turns a file name into a small system file icon as an image source.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;

namespace PDFCommon.Converters
{
    public class FileToIconConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value makes this cast throw. A null, empty or whitespace name returns
            // Binding.DoNothing, so the target keeps its value.
            var fileName = (string)value;

            if (string.IsNullOrWhiteSpace(fileName))
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            return MiraLor.ImageConversions.ToImageSource(
                MiraLor.Utils.SystemIconsProvider.GetFileIcon(fileName, MiraLor.Utils.SystemIconsProvider.IconSize.Small));
        }
    }
}
