/*
 * Turns a Rect into a margin that places an element at the rect's right edge, shifted down by
 * OffsetTop.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Wpf.Controls;

internal class MoreItemsTextBlockMarginConverter : IValueConverter
{
    public double OffsetTop { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Rect rect)
        {
            // Rect(10, 20, 30, 5) with OffsetTop 2 gives Thickness(40, 22, 0, 0).
            return new Thickness(rect.X + rect.Width, rect.Y + OffsetTop, 0, 0);
        }

        // A value that is not a Rect leaves the target unchanged.
        return Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
