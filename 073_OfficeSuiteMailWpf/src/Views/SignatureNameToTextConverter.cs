/*
 * One-way converter that shows the localized empty-value text in place of an empty ("") signature
 * name. Null and non-string values pass through unchanged, and ConvertBack never updates the
 * source.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Localization.Resources;

namespace OfficeSuite.Mail.Wpf.Views;

internal class SignatureNameToTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string text && string.IsNullOrEmpty(text))
        {
            value = OfficeStrings.OSM_EmptyValue;
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
