/*
 * Shows an element only when its two bound page numbers are equal, and returns Collapsed while
 * either binding is still unset.
 */
using System;
using System.Windows;

namespace PDFApp.Converters
{
    using MiraLor.Utils.ValueConverters;

    public class CurrenPageToVisibilityConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue & values[1] != DependencyProperty.UnsetValue)
            {
                // Both values must be boxed ints; any other type makes the cast throw.
                int page1 = (int)values[0];
                int page2 = (int)values[1];

                return page1 == page2 ? Visibility.Visible : Visibility.Collapsed;
            }
            else
                return Visibility.Collapsed;
        }
    }
}
