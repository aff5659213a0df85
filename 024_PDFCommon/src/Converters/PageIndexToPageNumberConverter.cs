using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters
{
    /// <summary>
    /// Converts a zero-based page index to the one-based page number that is shown, and back; a
    /// value that is not an int passes unchanged.
    /// </summary>
    public class PageIndexToPageNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is int index ? index + 1 : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is int number ? number - 1 : value;
    }
}
