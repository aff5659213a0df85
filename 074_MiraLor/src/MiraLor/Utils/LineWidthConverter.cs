using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils;

/// <summary>
/// Checks a preset line width: true when the bound width (a decimal, null for mixed widths) equals the preset in the
/// converter parameter (a float). Checking a preset does not write back; its command sets the width.
/// </summary>
public class LineWidthConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is decimal width && parameter is float preset && width == (decimal)preset;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
