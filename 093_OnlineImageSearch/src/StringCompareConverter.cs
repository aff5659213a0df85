/*
 * Returns true when the value equals the converter parameter or both are null. Converting back
 * returns the parameter when true, and otherwise leaves the source unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OnlineImageSearch;

public class StringCompareConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (value == null && parameter == null)
               || value != null && value.Equals(parameter);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        bool check = (bool)value;
        return check ? parameter : Binding.DoNothing;
    }
}
