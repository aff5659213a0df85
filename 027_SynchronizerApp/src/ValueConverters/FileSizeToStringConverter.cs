/*
 * Shows a long byte count as readable text via BytesToString with a zero second argument,
 * optionally wrapped in parentheses. Non-long input returns Binding.DoNothing, so the target keeps
 * its value.
 */
using System;
using System.Globalization;

using MiraLor.Utils.ValueConverters;
using SynchronizerApp.Conversations;

namespace SynchronizerApp.ValueConverters;

public class FileSizeToStringConverter : BaseValueConverter
{
    public bool SurroundWithBrackets { get; set; }
    
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is long size)
        {
            string result = BytesToString.Convert(size, 0);
            if (SurroundWithBrackets)
            {
                result = $"({result})";
            }

            return result;
        }

        return System.Windows.Data.Binding.DoNothing;
    }
}
