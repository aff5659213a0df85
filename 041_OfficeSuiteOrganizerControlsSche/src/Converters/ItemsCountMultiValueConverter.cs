using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Controls.ScheduleView.Converters;

/// <summary>
/// The sum of the item counts bound to it; a value that is no count adds nothing.
/// </summary>
internal class ItemsCountMultiValueConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        return values.OfType<int>().Sum();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
