/*
 * Maps a count to visibility: zero shows the element and any nonzero value collapses it.
 * Converting back is not supported and returns null.
 */
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Framework.Wpf.Converters;

public class IntToVisibilityInvertedConverter : IValueConverter
{
    public virtual object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // An int is unboxed directly and anything else is unboxed as long. A boxed long works, but
        // null or any other boxed type throws here.
        var number = value is int i ? i : (long)value;

        return number == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    public virtual object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
