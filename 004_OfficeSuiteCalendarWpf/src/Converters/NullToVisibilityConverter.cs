/*
 * Collapses an element when the bound value is null or its string form is empty or whitespace. For
 * example, "  " collapses, while 0 becomes "0" and stays visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using OfficeSuite.Calendar.Core.Extensions;

namespace OfficeSuite.Calendar.Wpf.Converters
{
    internal class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) 
                return Visibility.Collapsed;
            return string.IsNullOrWhiteSpace(value.ToString()) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
