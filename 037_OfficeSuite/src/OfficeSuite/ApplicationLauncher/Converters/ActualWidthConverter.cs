/*
 * Passes only positive double widths to the binding target; zero, negative, NaN or non-double
 * values return Binding.DoNothing, so the target keeps its last value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using QuareFen.Wpf.Converters;

namespace OfficeSuite.ApplicationLauncher.Converters
{
    public class ActualWidthConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double width && width > 0)
            {
                return width;
            }

            return Binding.DoNothing;
        }
    }
}
