/*
 * Loads the medium-size system icon for the bound file path and returns it as an image source. A
 * null, empty or whitespace path returns Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Windows.Data;
using MiraLor;
using MiraLor.Utils;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    public class FileToIconConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var filePath = (string)value;
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                var icon = SystemIconsProvider.GetFileIcon(filePath,
                    SystemIconsProvider.IconSize.Medium, false);

                return icon.ToImageSource();
            }

            return Binding.DoNothing;
        }
    }
}
