/*
 * Maps an int to padding: a positive value gives Thickness(-4, 0, 0, 0). Zero, negative values and
 * non-int values, including null, give Thickness(0, 8, 0, 0).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class RichTextBoxPaddingConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is int intValue)
        {
            if (intValue > 0)
            {
                return new Thickness(-4, 0, 0, 0);
            }
        }

        return new Thickness(0, 8, 0, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
