/*
 * Multi-binding converter that returns true when its first two bound values are the same
 * MainLayoutType, and false otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Windows.MainWindow;
using Prism.Commands;
using Telerik.Windows.Controls.Input;
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Organizer.App.Converters
{
    public class ApplicationLayoutTypeEqualityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If either value is not a MainLayoutType, such as an unset value, the result is false.
            if (values != null && values.Take(2).Any(v => !(v is MainLayoutType)))
                return false;
            // Extra values after the second are ignored. A null array gives null here, so the
            // result is false.
            var layouts = values?.Take(2).Cast<MainLayoutType>();
            // One value compares with itself and gives true. An empty array also gives true,
            // because All over no items is true.
            return layouts?.All(v => v == layouts.First()) ?? false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; any two-way use of this converter throws.
            throw new Exception("Can't convert back");
        }
    }
}
