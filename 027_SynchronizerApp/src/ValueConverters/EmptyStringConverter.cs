/*
 * Replaces null or empty text with the settable Default. Non-string values also get Default
 * because the as cast yields null; other strings pass through unchanged.
 */
using System;
using System.Globalization;

using MiraLor.Utils.ValueConverters;

namespace SynchronizerApp.ValueConverters;

public class EmptyStringConverter : BaseValueConverter
{
    public string Default { get; set; }
    
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (string.IsNullOrEmpty(value as string))
        {
            return Default;
        }

        return value;
    }
}
