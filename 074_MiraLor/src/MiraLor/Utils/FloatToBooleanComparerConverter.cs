using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils;

/// <summary>
/// Checks a preset value: true when the bound number (a float) equals the preset in the converter parameter, within
/// a thousandth. Checking a preset does not write back; its command sets the value.
/// </summary>
public class FloatToBooleanComparerConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is float number && parameter is float preset && Math.Abs(number - preset) < 0.001f;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
