/*
 * Converts a boolean to an italic or normal font style for bindings, and back again.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Spreadsheet.ValueConverters
{
    public class BooleanToFontStyleConverter : DependencyObject, IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Value must be a boxed bool; null or another type throws on the cast.
            return (bool)value ? FontStyles.Italic : FontStyles.Normal;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if ((FontStyle)value == FontStyles.Italic) {
                return true;
            }
            return false;
        }
    }
}
