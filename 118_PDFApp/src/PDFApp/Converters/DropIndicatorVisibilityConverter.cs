/*
 * Shows the drop indicator only when its two bound page indexes are equal. Otherwise, or while
 * either input is unset, it returns Hidden, which keeps the element's layout space reserved.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Windows;

namespace PDFApp.Converters
{
    public class DropIndicatorVisibilityConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
            {
                int page1 = (int)values[0];
                int page2 = (int)values[1];

                return page1 == page2 ? Visibility.Visible : Visibility.Hidden;
            }
            else
                return Visibility.Hidden;
        }
    }
}
