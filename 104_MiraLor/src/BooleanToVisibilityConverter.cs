using System;
using System.Globalization;
using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// true to Visible, anything else to Collapsed (the values that VisibilityAggregateMultiConverter combines);
    /// the equality, inequality and contains converters derive from it and hand it their test's result.
    /// </summary>
    public class BooleanToVisibilityConverter : Utils.ValueConverters.BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isVisible && isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
